using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Ionic.Zip;
using Newtonsoft.Json;

using Prirarel.ForceDevice.Sdk;


namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// Reads signed firmware packages written by FirmwarePackageWriter; the entry name constant must
   /// match the writer's.
   /// </summary>
   public static class FirmwarePackageReader
   {
      private const string ZIP_ENTRY_MANIFEST = "manifest";

      /// <summary>
      /// Loads and parses the specified firmware package file into in-memory object that can be used (such as to upgrade a device).
      /// </summary>
      /// <param name="packageFile">Path to the firmware package file (zip) to load.</param>
      /// <param name="packagePassword">Optional password to decrypt the firmware package file.</param>
      /// <param name="verifier">Optional signature verifier that will be used to verify that the file is valid and authentic.</param>
      /// <returns>FirmwarePackage that represents the loaded firmware file.</returns>
      public static async Task<FirmwarePackage> LoadPackageFileAsync(string packageFile, string packagePassword, SignatureVerifier verifier)
      {
         // Checked up front so a missing file gives a clear message rather than a zip library
         // error.
         if (!File.Exists(packageFile))
            throw new FileNotFoundException("Firmware package file " + Path.GetFileName(packageFile) + " not found or not accessible");

         try
         {
            using (var zipFile = new ZipFile(packageFile))
            {
               // The password must be set before any entry is opened, because both signature
               // verification and the manifest read decrypt entries.
               zipFile.Password = packagePassword;

               // verify the integrity of the firmware package
               var verified = await ZipSigner.VerifySignatureAsync(zipFile, verifier);
               // Verification runs before the manifest is parsed, so nothing from an unverified
               // archive is deserialized.
               if (!verified)
                  throw new FirmwarePackageException("Invalid firmware file signature");

               var manifest = new PackageManifest();

               // read the package manifest from within the firmware package file
               var manifestEntry = zipFile.Entries.Where(f => f.FileName == ZIP_ENTRY_MANIFEST).FirstOrDefault();
               // If the archive holds no "manifest" entry, manifestEntry is null and this line
               // throws a NullReferenceException, which the ZipException handler does not catch.
               using (var reader = new StreamReader(manifestEntry.OpenReader()))
               {
                  var content = await reader.ReadToEndAsync();
                  manifest = JsonConvert.DeserializeObject<PackageManifest>(content);
               }

               // load each of the firmware parts that are included within the firmware file
               var images = new List<Byte[]>();
               // Firmware images are added in manifest order, so images[i] always belongs to
               // FirmwareFiles[i]; FirmwarePackage relies on that pairing.
               foreach (var file in manifest.FirmwareFiles)
               {
                  var entry = zipFile.Entries.Where(f => f.FileName == file.FirmwareFile).FirstOrDefault();
                  if (entry == null)
                     throw new FirmwarePackageException("Unable to locate firmware file " + file.FirmwareFile + " within package");

                  var firmwareReader = entry.OpenReader();
                  var buffer = new byte[firmwareReader.Length];
                  // A single ReadAsync may return fewer bytes than asked for, so reads repeat
                  // until the buffer, sized from the entry length, is full.
                  int total = 0;
                  while (total < buffer.Length)
                  {
                     int read = await firmwareReader.ReadAsync(buffer, total, buffer.Length - total);
                     if (read == 0)
                        throw new FirmwarePackageException("Unable to read firmware file " + file.FirmwareFile + " within package");
                     total += read;
                  }

                  images.Add(buffer);
               }

               return new FirmwarePackage(manifest, images);
            }
         }
         catch (ZipException)
         {
            // Only zip format errors are turned into this exception; key, JSON and signature
            // errors pass through unchanged.
            throw new FirmwarePackageException("Invalid firmware file format");
         }
      }
   }
}
