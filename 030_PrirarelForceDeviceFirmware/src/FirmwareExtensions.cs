using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Ionic.Zip;

using Prirarel.ForceDevice.Sdk;


namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// Byte searches used to find the marker strings in firmware images.
   /// </summary>
   internal static class ImageExtensions
   {
      /// <summary>
      /// Index of the first occurrence of pattern at or after startIndex, -1 when there is none.
      /// </summary>
      public static int FirstIndexOf(this byte[] data, byte[] pattern, int startIndex = 0)
      {
         for (var i = Math.Max(0, startIndex); i <= data.Length - pattern.Length; i++)
         {
            var j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j])
               j++;
            if (j == pattern.Length)
               return i;
         }
         return -1;
      }

      public static IEnumerable<int> FindIndexesOf(this byte[] data, byte[] pattern)
      {
         for (var index = data.FirstIndexOf(pattern); index >= 0; index = data.FirstIndexOf(pattern, index + 1))
            yield return index;
      }

      /// <summary>
      /// ASCII text from index up to the next NUL byte or the end of the data.
      /// </summary>
      public static string ToNullTerminatedASCIIString(this byte[] data, int index)
      {
         var end = Array.IndexOf(data, (byte)0, index);
         return Encoding.ASCII.GetString(data, index, (end < 0 ? data.Length : end) - index);
      }
   }

   internal static class ZipExtensions
   {
      /// <summary>
      /// The entry of that name, null when the archive has none.
      /// </summary>
      public static ZipEntry FindEntry(this ZipFile zipFile, string fileName) => zipFile[fileName];

      public static byte[] ExtractImage(this ZipEntry entry)
      {
         using (var stream = new MemoryStream())
         {
            entry.Extract(stream);
            return stream.ToArray();
         }
      }
   }

   /// <summary>
   /// Sends a file to the device with the file transfer commands: start (size and name), the data
   /// in chunks that fit a packet, then end with the CRC-32 of the whole file.
   /// </summary>
   internal static class FileTransferExtensions
   {
      /// <summary>
      /// 255 data bytes per packet less 4 bytes offset and 2 bytes length.
      /// </summary>
      private const int MAX_CHUNK_BYTES = 249;

      public static async Task TransferFileAsync(this IForceDevice forceDevice, byte[] fileData, string remoteFileName, IProgress<int> progress, CancellationToken cancelToken)
      {
         await forceDevice.FileTransferStartAsync((uint)fileData.Length, remoteFileName).ConfigureAwait(false);
         progress?.Report(0);
         for (var offset = 0; offset < fileData.Length; offset += MAX_CHUNK_BYTES)
         {
            cancelToken.ThrowIfCancellationRequested();
            var length = Math.Min(MAX_CHUNK_BYTES, fileData.Length - offset);
            await forceDevice.FileTransferDataAsync(fileData, (uint)offset, (ushort)length).ConfigureAwait(false);
            progress?.Report((int)(100L * (offset + length) / fileData.Length));
         }
         var crc = new Ionic.Crc.CRC32();
         crc.SlurpBlock(fileData, 0, fileData.Length);
         await forceDevice.FileTransferEndAsync((uint)crc.Crc32Result).ConfigureAwait(false);
         progress?.Report(100);
      }

      public static Task TransferFileAsync(this IForceDevice forceDevice, ZipEntry entry, IProgress<int> progress, CancellationToken cancelToken)
      {
         if (entry == null)
            throw new FirmwarePackageException("Firmware file is missing from the package");
         return forceDevice.TransferFileAsync(entry.ExtractImage(), entry.FileName, progress, cancelToken);
      }
   }
}
