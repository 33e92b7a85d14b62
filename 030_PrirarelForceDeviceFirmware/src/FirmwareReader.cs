using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Ionic.Zip;
using Newtonsoft.Json;

using Prirarel.ForceDevice.Sdk;


namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// Builds a FirmwarePackage from a raw image or a multi-part zip by searching the bytes for
   /// ASCII marker strings.
   /// </summary>
   public static class FirmwareReader
   {
      static readonly byte[] VERSION_STRING = Encoding.ASCII.GetBytes("VersionString:");
      static readonly byte[] SUPPORTEDHW_START_STRING = Encoding.ASCII.GetBytes("SupportedHW:");
      static readonly byte[] SUPPORTEDHW_END_STRING = Encoding.ASCII.GetBytes(":EndSupportedHW");


      /// <summary>
      /// Loads and parses the specified firmware file into in-memory object that can be used (such as to upgrade a device).
      /// </summary>
      /// <param name="filePath">Path to the firmware file (a raw binary file or a multi-part zip) to load.</param>
      /// <param name="zipPassword">Optional password to decrypt the firmware file if encrypted.</param>
      /// <returns>FirmwarePackage that represents the loaded firmware package file (which may wrap a single firmware file or multiple).</returns>
      public static Task<FirmwarePackage> LoadFirmwareFileAsync(String filePath, string zipPassword = null)
      {
         if (!File.Exists(filePath))
            throw new FileNotFoundException("Firmware file " + Path.GetFileName(filePath) + " not found or not accessible");

         // Format is chosen only by the ".zip" extension, not case-sensitive; every other
         // extension is treated as a raw binary image.
         if (filePath.ToLowerInvariant().EndsWith(".zip"))
         {
            return LoadMultiPartFirmwareFileAsync(filePath, zipPassword);
         }
         else
         {
            return LoadBinaryFirmwareFileAsync(filePath, zipPassword);
         }
      }

      /// <summary>
      /// The zip password is not used to read the file; it is only applied when the image is
      /// wrapped for Kinetic devices.
      /// </summary>
      private static async Task<FirmwarePackage> LoadBinaryFirmwareFileAsync(String filePath, string zipPassword = null)
      {
         var firmwareImage = await FileUtils.ReadFileAsync(filePath);

         // read the firmware version information out of the file that will be used to figure out what device(s) it applies to
         var manifest = ExtactFirmwareInfo(firmwareImage, out DeviceVersion deviceVersion);

         // verify the device type can be determined
         if (manifest.DeviceType == DeviceType.None)
            throw new FirmwarePackageException("Unable to identify device type from firmware image file");

         // verify a version can be determined
         if (!manifest.FirmwareVersion.IsSet)
            throw new FirmwarePackageException("Unable to determine firmware version from firmware image file");

         // verify a bluetooth version can be determined for device types that require it
         if (manifest.DeviceType != DeviceType.PRIRARELForce && manifest.DeviceType != DeviceType.PRIRARELGrip)
         {
            // Force and Grip images are exempt from the bluetooth version requirement; all other
            // types need a "BT" version string.
            if (!manifest.BluetoothVersion.IsSet)
               throw new FirmwarePackageException("Unable to determine bluetooth version from firmware image file");
         }

         // verify a bootloader version can be determined for device types that require it (Dynamo)
         if (manifest.DeviceType == DeviceType.DynaMo)
         {
            if (!manifest.BootloaderVersion.IsSet)
               throw new FirmwarePackageException("Unable to determine bootloader version from firmware image file");
         }

         // read the supported hardware version(s) of the firmware file out of the file that will be used to find a compatible device
         var hardwareVersions = ExtractAndParseSupportedHardwareStrings(firmwareImage, filePath, deviceVersion);
         if (hardwareVersions.Count == 0)
            throw new FirmwarePackageException("Unable to determine supported hardware versions from firmware image file");

         // wrap the firmware within the appropriate container for loading onto the device (if needed)
         var deviceFirmware = PrepareFirmwareImageForDevice(firmwareImage, zipPassword, manifest.DeviceType);

         // create the firmware package and return it
         var images = new List<byte[]>();
         // The same image bytes are added once per supported hardware range, so FirmwareFiles and
         // images stay parallel.
         foreach (var hardwareVersion in hardwareVersions)
         {
            manifest.FirmwareFiles.Add(hardwareVersion);
            images.Add(deviceFirmware);
         }
         return new FirmwarePackage(manifest, images);
      }

      /// <summary>
      /// Requires app.bin/app.dat and boot.bin/boot.dat. Only the .bin files are parsed; the .dat
      /// files only have to be present.
      /// </summary>
      private static async Task<FirmwarePackage> LoadMultiPartFirmwareFileAsync(String filePath, string zipPassword = null)
      {
         using (var zipFile = new ZipFile(filePath))
         {
            zipFile.Password = zipPassword;
            var appFile = zipFile.FindEntry("app.bin");
            if (appFile == null)
               throw new FirmwarePackageException("Multi-part firmware file does not contain an app.bin image");
            if (!zipFile.Entries.Any(z => z.FileName == "app.dat"))
               throw new FirmwarePackageException("Multi-part firmware file does not contain an app.dat image");

            var bootFile = zipFile.FindEntry("boot.bin");
            if (bootFile == null)
               throw new FirmwarePackageException("Multi-part firmware file does not contain an boot.bin image");
            if (!zipFile.Entries.Any(z => z.FileName == "boot.dat"))
               throw new FirmwarePackageException("Multi-part firmware file does not contain an boot.dat image");

            // read the application firmware version information 
            var appImage = appFile.ExtractImage();
            var manifest = ExtactFirmwareInfo(appImage, out DeviceVersion deviceVersion);

            // verify the device type can be determined
            if (manifest.DeviceType == DeviceType.None)
               throw new FirmwarePackageException("Unable to identify device type from firmware image file");

            // verify a version can be determined
            if (!manifest.FirmwareVersion.IsSet)
               throw new FirmwarePackageException("Unable to determine firmware version from firmware image file");

            // read the supported hardware version(s) of the firmware file out of the file that will be used to find a compatible device
            var hardwareVersions = ExtractAndParseSupportedHardwareStrings(appImage, filePath, deviceVersion);
            if (hardwareVersions.Count == 0)
               throw new FirmwarePackageException("Unable to determine supported hardware versions from firmware image file");

            // load the bootloader firmware version information 
            var bootImage = bootFile.ExtractImage();
            var bootVersion = ExtractDeviceVersion(bootImage);
            if (bootVersion == null)
               throw new FirmwarePackageException("Unable to identify device type from bootloader image file");
            if (!bootVersion.FirmwareVersion.IsSet)
               throw new FirmwarePackageException("Unable to determine bootloader version from bootloader image file");

            // This bootloader version, taken from boot.bin, overwrites any "BL" value found in
            // app.bin.
            manifest.BootloaderVersion = bootVersion.FirmwareVersion;

            // since we don't need to change the format of the whole .zip file, just add it as a package file to 
            // allow the device loader to load it as a .zip and know that the contents match the specified format
            var firmwareImage = await FileUtils.ReadFileAsync(filePath);

            // create the firmware package and return it
            var images = new List<byte[]>();
            foreach (var hardwareVersion in hardwareVersions)
            {
               manifest.FirmwareFiles.Add(hardwareVersion);
               images.Add(firmwareImage);
            }
            return new FirmwarePackage(manifest, images);
         }
      }

      /// <summary>
      /// Parses the specified firmware image and extracts version information by locating and parsing known sections.
      /// </summary>
      /// <param name="firmwareImage">Firmware to parse and extract the version information from.</param>
      /// <param name="deviceVersion">Device and version information stored within a version string within the firmware (same string used by eta-FD-200 devices).</param>
      /// <returns>PackageManifest representing the firmware version information that was extracted from the specified firmware file.</returns>
      /// <remarks>
      /// NOTE: For eTA-FD-200 devices there is two string sections that must be located and processed:
      ///       1) Section that identifies version and device type
      ///       2) Section that identifies support hardware versions
      /// </remarks>
      public static PackageManifest ExtactFirmwareInfo(byte[] firmwareImage, out DeviceVersion deviceVersion)
      {
         // locate the device type and version information from the image
         deviceVersion = ExtractDeviceVersion(firmwareImage);
         // The boot device info lookup is used only when no device version string was found.
         var deviceType = deviceVersion?.DeviceType ?? ExtractDeviceTypeFromBootDeviceInfo(firmwareImage);

         var manifest = new PackageManifest
         {
            DeviceType = deviceType,
         };

         // parse the version string into components used by the SDK
         if (deviceVersion != null)
         {
            manifest.FirmwareVersion = deviceVersion.FirmwareVersion;
            // A date that cannot be parsed becomes DateTime.MinValue rather than an error.
            manifest.FirmwareDate = (DateTime.TryParseExact(deviceVersion.FirmwareDate, "yyMMdd", null, System.Globalization.DateTimeStyles.None, out var date) ? date : DateTime.MinValue).Date;
         }

         // extract all entries from all version strings within the firmware file that matches the expect pattern (32 bytes)
         var versionStrings = ExtractAndParseVersionStrings(firmwareImage);

         // parse the version strings into data models
         if (versionStrings.TryGetValue("FW", out VersionStringEntry fw))
         {
            // Values from a "VersionString:" entry take priority over those from the device
            // version string.
            manifest.FirmwareVersion = fw.VersionNumber;
            manifest.FirmwareDate = fw.Date;
         }
         if (versionStrings.TryGetValue("BL", out VersionStringEntry bl))
         {
            manifest.BootloaderVersion = bl.VersionNumber;
         }
         if (versionStrings.TryGetValue("BT", out VersionStringEntry bt))
         {
            manifest.BluetoothVersion = bt.VersionNumber;
         }

         return manifest;
      }

      /// <summary>
      /// Locates all version strings within the specified firmware file.
      /// </summary>
      /// <param name="firmwareImage">Firmware to extract version strings from.</param>
      /// <returns>List of the raw version strings located within the firmware.</returns>
      internal static List<String> ExtractVersionStrings(byte[] firmwareImage)
      {
         var versionStringEntries = new List<String>();

         var indexes = firmwareImage.FindIndexesOf(VERSION_STRING);
         foreach (var index in indexes)
         {
            // The text starts straight after the marker, so "VersionString:FW..." yields "FW...".
            var versionString = firmwareImage.ToNullTerminatedASCIIString(index + VERSION_STRING.Length);
            versionStringEntries.Add(versionString);
         }

         return versionStringEntries;
      }

      /// <summary>
      /// Locates and extracts manufacture/device mode/version string within specified firmware file and parses it (if possible) into the SDK components.
      /// </summary>
      /// <param name="firmwareImage">Firmware to extract version strings from.</param>
      /// <returns>Device version parsed from the firmware if found; null if not.</returns>
      internal static DeviceVersion ExtractDeviceVersion(byte[] firmwareImage)
      {
         // The first key found that parses wins; the lookup's order decides ties.
         foreach (var deviceType in DeviceVersion.DeviceTypeLookup)
         {
            var index = firmwareImage.FirstIndexOf(System.Text.Encoding.ASCII.GetBytes(deviceType.Key + "-"));
            if (index < 0)
               continue;

            try
            {
               // determine where the end of the string is (either its NULL terminated or go to end of image)
               var end = firmwareImage.FirstIndexOf(new byte[] { 0 }, index);
               // With no terminator after the start, up to 50 bytes are read, or the rest of the
               // image if that is longer. Example: a start 20 bytes from the end reads 50 bytes
               // and overruns the array.
               var versionDeviceStr = System.Text.Encoding.ASCII.GetString(firmwareImage, index, (end > index ? end - index : Math.Max(50, firmwareImage.Length - index)));
               var versionString = DeviceVersion.ParseVersionString(versionDeviceStr);

               if (versionString != null)
                  return versionString;
            }
            catch (Exception)
            {
               // failed parsing this hardware string, move on to the next one
            }
         }

         return null;
      }

      /// <summary>
      /// Locates and extracts if present in the firmware image a known device type string that identifies what type of device the firmware is built for.
      /// </summary>
      /// <param name="firmwareImage">Firmware to extract the device type from.</param>
      /// <returns>The type of device specified in the firmware if a valid boot image was found; if not DeviceType.None.</returns>
      internal static DeviceType ExtractDeviceTypeFromBootDeviceInfo(byte[] firmwareImage)
      {
         foreach (var bdi in BootDeviceInfo.DeviceTypeLookup)
         {
            var index = firmwareImage.FirstIndexOf(System.Text.Encoding.ASCII.GetBytes(bdi.Key));
            if (index < 0)
               continue;

            return bdi.Value;
         }

         return DeviceType.None;
      }

      /// <summary>
      /// Locates all version strings within the specified firmware file and parses them (if possible) into version entries.
      /// </summary>
      /// <param name="firmwareImage">Firmware to extract version strings from.</param>
      /// <returns>Parsed version strings (if valid) located within firmware, keyed by their version identifier (such as FW, BL or BT).</returns>
      internal static Dictionary<string, VersionStringEntry> ExtractAndParseVersionStrings(byte[] firmwareImage)
      {
         var versionStringEntries = new Dictionary<string, VersionStringEntry>();

         foreach(var versionString in ExtractVersionStrings(firmwareImage))
         {
            var entry = VersionStringEntry.Parse(versionString);
            if (entry?.VersionNumber.IsSet == true)
            {
               // When the same id appears more than once, the last occurrence wins.
               versionStringEntries[entry.VersionNumber.Id] = entry;
            }
         }

         return versionStringEntries;
      }

      /// <summary>
      /// Locates all supported hardware strings within the specified firmware file and parses them (if possible) into array of strings.
      /// </summary>
      /// <param name="firmwareImage">Firmware to extract supported hardware strings from.</param>
      /// <returns>Array of parsed supported hardware strings (if valid) located within firmware (list of supported hardware versions).</returns>
      internal static List<String> ExtractSupportedHardwareStrings(byte[] firmwareImage)
      {
         var supportedHwStrings = new List<String>();

         // locate the start of the supported hardware strings (also known as the Extended Serial Number)
         var hwStart = firmwareImage.FirstIndexOf(SUPPORTEDHW_START_STRING);
         if (hwStart < 0)
            return supportedHwStrings;

         // locate the end of the supported hardware string section and in the process verify the section is a valid size (of record length)
         hwStart += SUPPORTEDHW_START_STRING.Length;
         var hwEnd = firmwareImage.FirstIndexOf(SUPPORTEDHW_END_STRING, hwStart);
         // Sections longer than 100 bytes, or with no end marker, are ignored, which yields no
         // hardware strings.
         if (hwEnd < 0 || (hwEnd - hwStart) > 100)
            return supportedHwStrings;

         // locate each of the hardware version strings between the start and end index in the image
         for (int index = hwStart; index < hwEnd;)
         {
            // Strings are NUL-separated; repeated NUL bytes yield empty strings, which are
            // skipped.
            var hwString = firmwareImage.ToNullTerminatedASCIIString(index);

            if (hwString.Length != 0)
            {
               supportedHwStrings.Add(hwString);
            }
            // The extra 1 skips the terminator. Index always advances by at least 1, so the loop
            // ends.
            index = index + hwString.Length + 1;
         }

         return supportedHwStrings;
      }

      /// <summary>
      /// Locates all supported hardware strings within the specified firmware file and parses them (if possible) into objects that identifies file and hardware versions.
      /// </summary>
      /// <param name="firmwareImage">Firmware to extract supported hardware strings from.</param>
      /// <param name="fileName">Name of the firmware file (used to build the file name of each supported hardware version).</param>
      /// <param name="deviceVersion">Device and version information stored within a version string within the firmware (same string used by eTA-FD-200 devices).</param>
      /// <returns>Array of parsed supported hardware file definitions including hardware version, file name, and device compatibility.</returns>
      internal static List<FileManifest> ExtractAndParseSupportedHardwareStrings(byte[] firmwareImage, string fileName, DeviceVersion deviceVersion)
      {
         var fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
         var fileExt = Path.GetExtension(fileName);

         // for multi-part firmware files, extract supported hardware versions and turn them into file names (within multi-part .zip archives)
         var supportedHwStrings = ExtractSupportedHardwareStrings(firmwareImage);

         // if images did not contain any supported version strings see if the device type/version implies a version
         if (deviceVersion != null && supportedHwStrings.Count == 0)
         {
            if (deviceVersion.HardwareVersion.IsSet)
            {
               supportedHwStrings.Add(deviceVersion.HardwareVersion.ToString());
            }
            else if (deviceVersion.DeviceType == DeviceType.PRIRARELGrip || deviceVersion.DeviceType == DeviceType.PRIRARELForce)
            {
               // firmware version 2.0.0.7 and later for PRIRAREL Force and Grip types do not contain version string with hardware version
               supportedHwStrings.Add("HW0Rx");
               // When neither source gives a hardware version, these two defaults are used for
               // Force and Grip.
               supportedHwStrings.Add("HW1R0");
            }
         }

         // we need to combine wildcard versions with non-wildcard hardware versions to create a sequential hardware range
         // (example HW0Rx and HW0R5 should be translated into HW0R0 through HW0R4 that would lead to HW0Rx as an additional entry)
         var hardwareVersions = new List<FileManifest>();
         FileManifest last = null;

         foreach (var hwString in supportedHwStrings)
         {
            // Strings that do not parse as a version are dropped.
            var hardwareVersion = VersionNumber.ParseFirmwareFormat(hwString);
            if (!hardwareVersion.IsSet)
               continue;

            // A wildcard becomes the range Major.0 to Major.9. Example: HW0Rx gives HW0R0 through
            // HW0R9.
            if (hardwareVersion.IsWildcard)
            {
               hardwareVersions.Add(new FileManifest
               {
                  FirmwareFile = fileName != null ? (fileNameWithoutExt + "-" + hwString + fileExt) : null,
                  HardwareVersionMin = new VersionNumber(hardwareVersion.Id, hardwareVersion.Major, 0),
                  HardwareVersionMax = new VersionNumber(hardwareVersion.Id, hardwareVersion.Major, 9),
               });
            }
            else if (last != null && hardwareVersion.Major == last.HardwareVersionMax.Major && hardwareVersion.Minor == (last.HardwareVersionMax.Minor + 1))
            {
               // A consecutive minor extends the previous range. Example: HW1R2, HW1R3 becomes one
               // entry, HW1R2 to HW1R3, keeping the first file name.
               last.HardwareVersionMax = hardwareVersion;
            }
            else
            {
               hardwareVersions.Add(new FileManifest
               {
                  FirmwareFile = fileName != null ? (fileNameWithoutExt + "-" + hwString + fileExt) : null,
                  HardwareVersionMin = hardwareVersion,
                  HardwareVersionMax = hardwareVersion
               });
            }

            // After a wildcard, last is its range ending in minor 9, so a following minor 10 of
            // the same major would extend it.
            last = hardwareVersions[hardwareVersions.Count - 1];
         }

         return hardwareVersions;
      }

      internal static VersionNumber ExtractHardwareVersionFromFileName(string filePath)
      {
         // parse the hardware version out of the file name
         var fileParts = Path.GetFileNameWithoutExtension(filePath).Split('-');
         if (fileParts.Length > 1)
         {
            // Takes the second-to-last dash-separated part and replaces its leading letters with
            // "HW". Example: "fw-X1R2-v3" gives "HW1R2".
            var hwString = Regex.Replace(fileParts[fileParts.Length - 2], @"\A[A-Za-z]*", @"HW");
            return VersionNumber.Parse(hwString);
         }
         else
         {
            return new VersionNumber();
         }
      }

      internal static byte[] PrepareFirmwareImageForDevice(byte[] firmwareImage, string zipPassword, DeviceType deviceType)
      {
         switch(deviceType)
         {
            case DeviceType.PRIRARELKinetic:
            {
               // Kinetic firmware image must be encapsulated in a password-protected zip file before uploading to device
               using (var zipFile = new ZipFile())
               {
                  zipFile.Password = zipPassword;
                  zipFile.AddEntry("FDAdapter", firmwareImage);

                  using (var stream = new MemoryStream())
                  {
                     zipFile.Save(stream);
                     // MemoryStream.ToArray still returns the contents after Close.
                     stream.Close();

                     return stream.ToArray();
                  }
               }
            }

            default:
            {
               return firmwareImage;
            }
         }
      }
   }
}
