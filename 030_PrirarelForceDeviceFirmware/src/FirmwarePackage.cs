using System;
using System.Collections.Generic;

using Prirarel.ForceDevice.Sdk;


namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// A manifest and its firmware images; FirmwareImages[i] is the image of
   /// Manifest.FirmwareFiles[i].
   /// </summary>
   public class FirmwarePackage
   {
      public PackageManifest Manifest { get; }

      public IList<byte[]> FirmwareImages { get; }

      public FirmwarePackage(PackageManifest manifest, IList<byte[]> firmwareImages)
      {
         Manifest = manifest ?? throw new ArgumentNullException(nameof(manifest));
         FirmwareImages = firmwareImages ?? throw new ArgumentNullException(nameof(firmwareImages));
      }

      /// <summary>
      /// Index of the first image whose hardware range holds the hardware version, -1 when none
      /// does. A wildcard maximum (e.g. HW2Rx) covers every minor of its major.
      /// </summary>
      public int FindCompatibleFirmwareIndex(VersionNumber hardwareVersion)
      {
         for (var i = 0; i < Manifest.FirmwareFiles.Count; i++)
         {
            var file = Manifest.FirmwareFiles[i];
            if (hardwareVersion >= file.HardwareVersionMin &&
                (hardwareVersion <= file.HardwareVersionMax || (file.HardwareVersionMax.IsWildcard && hardwareVersion.Major == file.HardwareVersionMax.Major)))
               return i;
         }
         return -1;
      }
   }

   /// <summary>
   /// A firmware file or package that cannot be read, is incomplete or fails its signature.
   /// </summary>
   public class FirmwarePackageException : Exception
   {
      public FirmwarePackageException(string message) : base(message) { }

      public FirmwarePackageException(string message, Exception innerException) : base(message, innerException) { }
   }

   /// <summary>
   /// A firmware update that cannot be applied to the device or failed on the way.
   /// </summary>
   public class FirmwareUpdateException : Exception
   {
      public FirmwareUpdateException(string message) : base(message) { }

      public FirmwareUpdateException(string message, Exception innerException) : base(message, innerException) { }
   }
}
