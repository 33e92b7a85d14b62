/*
 * Parses a space-separated bootloader identification string into device type, hardware and
 * bootloader versions, bootloader date and a hex chip id. Most fields are taken by position: word
 * 0 is the type, 1 the hardware version, 2 the bootloader version and 3 the date. The chip id is
 * instead found after the "ChipID:" token, wherever that token sits. Missing words reach
 * VersionNumber.Parse as empty strings, and an unparsable chip id leaves ChipId at 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prirarel.ForceDevice.Sdk
{
    public class BootDeviceInfo
    {
        /// <summary>
        /// Lookups use the upper-cased first word, so matching is case-insensitive; two spellings
        /// map to NordBord.
        /// </summary>
        public static readonly Dictionary<string, DeviceType> DeviceTypeLookup = new Dictionary<string, DeviceType>()
        {
            { "LORRETRA2", DeviceType.LorreTra },
            { "NORDBORD", DeviceType.NordBord },
            { "NORDBBORD", DeviceType.NordBord },
            { "GROINBAR", DeviceType.ForceFrame }
        };

        public DeviceType DeviceType { get; set; }
        public VersionNumber HardwareVersion { get; set; }
        public VersionNumber BootloaderVersion { get; set; }
        public string BootloaderDate { get; set; }
        public UInt64 ChipId { get; internal set; }
        public string ChipIdString { get; set; }

        public static BootDeviceInfo Parse(string chipIdString)
        {
            // Null and blank input are rejected with different exception types.
            if (chipIdString == null)
            {
                throw new ArgumentNullException(nameof(chipIdString));
            }

            if (String.IsNullOrWhiteSpace(chipIdString))
            {
                throw new ArgumentOutOfRangeException(nameof(chipIdString));
            }

            // Splitting on single spaces means repeated spaces produce empty words and shift the
            // positional fields.
            List<String> components = chipIdString.Split(' ').ToList();
            int num_components = components.Count();

            int indexChipID = components.FindIndex(s => s == "ChipID:");

            // Word 3 becomes the date only when it is not the "ChipID:" token, e.g. "NORDBORD 1.2
            // 3.4 ChipID: 1A2B" gives an empty date and ChipId 0x1A2B.
            BootDeviceInfo bootDeviceInfo = new BootDeviceInfo()
            {
                ChipIdString = chipIdString,
                DeviceType = (num_components > 0 && DeviceTypeLookup.TryGetValue(components[0].ToUpperInvariant(), out DeviceType deviceType) ? deviceType : DeviceType.Unknown),
                HardwareVersion = VersionNumber.Parse((num_components > 1) ? components[1] : ""),
                BootloaderVersion = VersionNumber.Parse((num_components > 2) ? components[2] : ""),
                BootloaderDate = (num_components > 3 && indexChipID != 3) ? components[3].Trim() : ""
            };

            // The word after "ChipID:" is parsed as hex with invariant culture; a missing or
            // malformed value is silently skipped.
            if (indexChipID >= 0 && (indexChipID + 1) < num_components && UInt64.TryParse(components[indexChipID + 1].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat, out var chipID))
            {
                bootDeviceInfo.ChipId = chipID;
            }

            return bootDeviceInfo;
        }
    }
}
