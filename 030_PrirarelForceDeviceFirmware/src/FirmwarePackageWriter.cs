using System;
using System.IO;
using System.Threading.Tasks;

using Ionic.Zip;
using Newtonsoft.Json;


namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// Writes the manifest and images into an AES-256 encrypted zip, then adds a signature entry
   /// computed over the other entries.
   /// </summary>
   public static class FirmwarePackageWriter
   {
      private const string ZIP_ENTRY_MANIFEST = "manifest";

      /// <summary>
      /// Saves the firmware package to a file.
      /// </summary>
      /// <param name="package">The firmware package to save to a file.</param>
      /// <param name="packageLocation">Path to the folder where the package will be saved or the full path where firmware file should be saved.</param>
      /// <param name="packagePassword">Optional password to encrypt the firmware package file.</param>
      /// <param name="signer">Optional signature generator that will be used to sign the firmware file to testify authenticity.</param>
      /// <returns>Full path of the created firmware package file.</returns>
      /// <remarks>
      /// The package of package is a zip file and contains:
      ///  - Manifest - meta data of what the package file represents.
      ///  - Firmware Files - one more binary file(s) that contain the actual firmware (one per supported hardware version).
      ///  - Digital Signture - a SHA-256 signature generated with private key to stamp the package as authentic.
      /// </remarks>
      public static async Task<String> SavePackageFileAsync(FirmwarePackage package, string packageLocation, string packagePassword, SignatureGenerator signer)
      {
         // A location that exists as a folder gets a generated file name inside it. Any other
         // non-empty path is used as the full file name. For an empty location, Path.Combine of ""
         // and the name gives just the name, which is relative to the working directory.
         string packageFile;
         if (!String.IsNullOrEmpty(packageLocation) && !Directory.Exists(packageLocation))
            packageFile = packageLocation;
         else
            packageFile = Path.Combine(packageLocation, package.Manifest.GeneratePackageFilename());

         // Existing files are never overwritten.
         if (File.Exists(packageFile))
            throw new InvalidOperationException("Package file " + packageFile + " already exists");

         // Entries are written by index, so the two lists must be the same length and in the same
         // order.
         if (package.Manifest.FirmwareFiles.Count != package.FirmwareImages.Count)
            throw new FirmwarePackageException("Mismatch between firmware file and file image count in package");

         var zipFile = new ZipFile(packageFile);
         try
         {
            // add entries to the zip archive
            // particularly these entries: (1) the manifest containing meta ops of the firmware and (2) the firmware images
            zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
            // A null password together with the Encryption setting leaves the entries unencrypted
            // in DotNetZip.
            zipFile.Password = packagePassword;
            zipFile.AddEntry(ZIP_ENTRY_MANIFEST, JsonConvert.SerializeObject(package.Manifest, Formatting.Indented));
            for (var i = 0; i < package.Manifest.FirmwareFiles.Count; i++)
            {
               zipFile.AddEntry(package.Manifest.FirmwareFiles[i].FirmwareFile, package.FirmwareImages[i]);
            }
            // The first save writes the entries so they can be read back for signing.
            // SetSignatureAsync reads each entry through OpenReader, and the signature entry it
            // adds needs a second save.
            zipFile.Save();

            // stamp/sign each of the entries within the zip archive to prove authenticity (this step must happen after saving the package)
            await ZipSigner.SetSignatureAsync(zipFile, signer);
            // This second save stores the signature entry that was added after the first save.
            zipFile.Save();

            return packageFile;
         }
         finally
         {
            zipFile?.Dispose();
         }
      }
   }
}
