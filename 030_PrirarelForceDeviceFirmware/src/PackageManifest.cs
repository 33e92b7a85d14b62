/*
 * Metadata for a firmware package; FirmwarePackageWriter stores it as the zip's JSON "manifest"
 * entry and FirmwarePackageReader reads it back, with FirmwareFiles index-matched to the package's
 * firmware images.
 */
using System;
using System.Collections.Generic;

using Prirarel.ForceDevice.Sdk;


namespace Prirarel.ForceDevice.Firmware
{
   [Serializable]
   public class PackageManifest
   {
      public int PackageVersion { get; set; } = 1;

      public DeviceType DeviceType { get; set; }
      public VersionNumber FirmwareVersion { get; set; }
      public DateTime FirmwareDate { get; set; }
      public String ReleaseNotes { get; set; }
      public VersionNumber BootloaderVersion { get; set; }
      public VersionNumber BluetoothVersion { get; set; }

      public List<FileManifest> FirmwareFiles { get; } = new List<FileManifest>();


      public String GeneratePackageFilename()
      {
         // Names the package from device type, version text and the date written as yyMMdd with no
         // separators.
         var packageFile = String.Format("{0}-{1}-{2:yyMMdd}.vfp", DeviceType, FirmwareVersion, FirmwareDate);
         return packageFile;
      }
   }
}
