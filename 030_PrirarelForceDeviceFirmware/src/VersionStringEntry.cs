using System;

using Prirarel.ForceDevice.Sdk;


namespace Prirarel.ForceDevice.Firmware
{
   [Serializable]
   class VersionStringEntry
   {
      /// <summary>
      /// Gets or sets the version number (firmware, bootloader, bluetooth, etc.) of the image within the firmware file.
      /// </summary>
      public VersionNumber VersionNumber { get; set; }

      /// <summary>
      /// Gets or sets the date of the firmware file (note not all versions contain dates).
      /// </summary>
      public DateTime Date { get; set; }

      /// <summary>
      /// Parses the specified string into a version entry if possible.
      /// </summary>
      /// <param name="versionString">Version string that was located within a firmware file/image.</param>
      /// <returns>Version entry object with string components validated (such as validate the prefix and transposed).</returns>
      public static VersionStringEntry Parse(string versionString)
      {
         // Shorter than 4 characters means no version and no date, so null is returned.
         if (versionString.Length < 4)
            return null;

         try
         {
            var entry = new VersionStringEntry
            {
               VersionNumber = VersionNumber.ParseImageFormat(versionString),
            };
            // The 6 characters at positions 4 to 9 are the date as yyMMdd. Example: "FW..250101"
            // gives 1 January 2025. Strings under 10 characters keep the default date.
            if (versionString.Length >= 10)
            {
               entry.Date = DateTime.ParseExact(versionString.Substring(4, 6), "yyMMdd", null);
            }

            return entry;
         }
         catch (Exception)
         {
            // failed parsing this entry, go onto the next one
            return null;
         }
      }
   }
}
