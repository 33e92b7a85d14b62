/*
 * Helpers that load a whole file, or the first entry of a password-protected zip archive, into a
 * byte array, returning null when there is nothing to read.
 */
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;
using System.IO;

namespace Prirarel.ForceDevice.Firmware
{
    static class FileUtils
    {
        public static async Task<byte[]> ReadFileAsync(string filePath, CancellationToken cancellationToken = default)
        {
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // An empty file yields null rather than an empty array, so callers must check for
                // null.
                if (fileStream.Length == 0)
                    return null;

                var fileData = new byte[fileStream.Length];
                await fileStream.ReadAsync(fileData, 0, (int)fileStream.Length, cancellationToken);
                return fileData;
            }
        }

        public static async Task<byte[]> ReadZipFileAsync(string filePath, string password, CancellationToken cancellationToken = default)
        {
            using (var zipFile = new ZipFile(filePath))
            {
                if (zipFile.Count == 0)
                    return null;

                // Only the first entry is read, and any further entries in the archive are
                // ignored.
                var entry = zipFile[0];
                using (var entryStream = entry.OpenReader(password))
                {
                    if (entryStream.Length == 0)
                        return null;

                    var entryData = new byte[entryStream.Length];
                    int total = 0;
                    // This loops because ReadAsync can return fewer bytes than asked. A zero-byte
                    // read ends the loop, and any unfilled tail stays zero.
                    while (total < entryData.Length)
                    {
                        int read = await entryStream.ReadAsync(entryData, total, entryData.Length - total);
                        if (read == 0) break;
                        total += read;
                    }
                    return entryData;
                }
            }
        }
    }
}
