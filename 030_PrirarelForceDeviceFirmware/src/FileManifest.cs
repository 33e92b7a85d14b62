using System;
using Prirarel.ForceDevice.Sdk;

namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// One firmware file and the inclusive hardware range it serves, from HardwareVersionMin to
   /// HardwareVersionMax.
   /// </summary>
   [Serializable]
   public class FileManifest
   {
      /// <summary>
      /// Name of the firmware file. If this file is part of a firmware package, this path should be relative to the package.
      /// </summary>
      public string FirmwareFile { get; set; }

      /// <summary>
      /// Hardware Device Version Number (HW#R#S#TA) where the firmware is compatible.
      ///    Examples: HW0R0S0T0, HW1R3SxT3, HW0RxSxTC, etc.
      /// Note inclusive of wild-card versions. Hardware versions combine the board and shell version of the device.
      /// Examples:
      ///    HW0Rx matches all board HW0R# and all shell Sx?C versions (aka, not uploaded to eTA device). 
      ///    HW2Rx matches all board HW2R# and all shell revisions (since HW revision is still HW2).
      ///    HW0R0 matches board HW0R0 and shell HW0R0SxTx revision.
      ///    HW1R5 matches board HW1R5 and shell HW1R5SxTx revision.
      /// </summary>
      public VersionNumber HardwareVersionMin { get; set; }

      /// <summary>
      /// Hardware Device Version Number (HW#R#S#TA) where the firmware is compatible.
      ///    Examples: HW0R0S0T0, HW1R3SxT3, HW0RxSxTC, etc.
      /// Note inclusive of wild-card versions. Hardware versions combine the board and shell version of the device.
      /// Examples:
      ///    HW0Rx matches all board HW0R# and all shell Sx?C versions (aka, not uploaded to eta device). 
      ///    HW2Rx matches all board HW2R# and all shell revisions (since HW revision is still HW2).
      ///    HW0R0 matches board HW0R0 and shell HW0R0SxTx revision.
      ///    HW1R5 matches board HW1R5 and shell HW1R5SxTx revision.
      /// </summary>
      public VersionNumber HardwareVersionMax { get; set; }
   }
}
