using System;


namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// Represents all known platforms that are supported within this library.
   /// </summary>
   [Obsolete("This type and enumeration has been deprecated, use DeviceType enumeration to differentiate firmware types that are compatible")]
   public enum Platform
   {
      /// <summary>
      /// LorreTra platform encompasses: FD 200, FD 400 and the Navicular Board.
      /// </summary>
      LorreTra,

      /// <summary>
      /// Kinetic platform encompasses: Kinetic Testing Assistant, Kinetic Training Assistant, Kinetic Test and
      /// Training Assistant, and Plantar Assistant.
      /// </summary>
      Kinetic,

      /// <summary>
      /// Force Frame platform encompasses all devices that use Blue-tooth signal strength as distance measure.
      /// </summary>
      ForceFrame,

      /// <summary>
      /// The Dynamometer platform.
      /// </summary>
      Dynamometer,

      /// <summary>
      /// WTS has no description; only its name is given.
      /// </summary>
      WTS,
   }
}
