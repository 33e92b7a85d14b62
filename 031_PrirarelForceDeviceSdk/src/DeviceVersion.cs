/*
 * Builds a DeviceVersion either by parsing a dash-separated version string or by copying fields
 * from a manufacturer data record. In the string path, the first segment is upper-cased and looked
 * up in two tables, one for device type and mode and one for plate type. The second, third and
 * fourth segments become the firmware date, firmware version and hardware version. Missing
 * segments fall back to empty text, and an unrecognised prefix gives DeviceType.None, Normal mode
 * and a null plate type.
 */
using System;
using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceVersion
    {
        /// <summary>
        /// Each bootloader code maps to the same device type as its normal code but with Bootloader
        /// mode. Four codes all map to LorreTra, and only the plate table tells them apart.
        /// </summary>
        public static readonly Dictionary<string, (DeviceType Type, DeviceMode Mode)> DeviceTypeLookup = new Dictionary<string, (DeviceType Type, DeviceMode Mode)>
        {
            { "NORD", (DeviceType.NordBord, DeviceMode.Normal) },
            { "GBAR", (DeviceType.ForceFrame, DeviceMode.Normal) },
            { "FDV2", (DeviceType.LorreTra, DeviceMode.Normal) },
            { "FDL2", (DeviceType.LorreTra, DeviceMode.Normal) },
            { "FD42", (DeviceType.LorreTra, DeviceMode.Normal) },
            { "FDM1", (DeviceType.LorreTra, DeviceMode.Normal) },
            { "FDWA", (DeviceType.LorreTraWireless, DeviceMode.Normal) },
            { "DYNO", (DeviceType.DynaMo, DeviceMode.Normal) },
            { "DYBL", (DeviceType.DynaMo, DeviceMode.Bootloader) },
            { "DYNL", (DeviceType.DynaMoLite, DeviceMode.Normal) },
            { "DLBL", (DeviceType.DynaMoLite, DeviceMode.Bootloader) },
            { "DYNH", (DeviceType.DynaMoHome, DeviceMode.Normal) },
            { "DHBL", (DeviceType.DynaMoHome, DeviceMode.Bootloader) },
            { "SSPL", (DeviceType.SmartSpeedPlus, DeviceMode.Normal) },
            { "SSBL", (DeviceType.SmartSpeedPlus, DeviceMode.Bootloader) },
        };

        /// <summary>
        /// Holds the same keys as DeviceTypeLookup. NORD and GBAR map to Unknown rather than being
        /// left out, so a null PrimaryPlateType means the prefix was not recognised at all.
        /// </summary>
        static readonly Dictionary<string, PlateType> PlateTypeLookup = new Dictionary<string, PlateType>
        {
            { "NORD", PlateType.Unknown },
            { "GBAR", PlateType.Unknown },
            { "FDV2", PlateType.Standard },
            { "FDL2", PlateType.Legacy },
            { "FD42", PlateType.Standard },
            { "FDM1", PlateType.FDMini },
            { "FDWA", PlateType.Wireless },
            { "DYNO", PlateType.DynaMo },
            { "DYBL", PlateType.DynaMo },
            { "DYNL", PlateType.DynaMoLite },
            { "DLBL", PlateType.DynaMoLite },
            { "DYNH", PlateType.DynaMoHome },
            { "DHBL", PlateType.DynaMoHome },
            { "SSPL", PlateType.SmartSpeedPlus },
            { "SSBL", PlateType.SmartSpeedPlus },
        };

        public string VersionString { get; private set; }
        public DeviceType DeviceType { get; private set; }
        public PlateType? PrimaryPlateType { get; private set; }
        public string FirmwareDate { get; private set; }
        public VersionNumber FirmwareVersion { get; private set; }
        public VersionNumber HardwareVersion { get; private set; }
        /// <summary>
        /// The setter is internal, unlike the other properties, so code in this assembly can change
        /// the mode after parsing.
        /// </summary>
        public DeviceMode DeviceMode { get; internal set; }

        public static DeviceVersion ParseVersionString(string versionString)
        {
            if (versionString is null)
            {
                throw new ArgumentNullException(nameof(versionString));
            }
            // A null string raises ArgumentNullException, while an empty or whitespace-only string
            // raises ArgumentOutOfRangeException instead.
            if (string.IsNullOrWhiteSpace(versionString))
            {
                throw new ArgumentOutOfRangeException(nameof(versionString));
            }

            // Example: "dybl" upper-cases to "DYBL", giving DynaMo in Bootloader mode with plate
            // type DynaMo, an empty firmware date, and both version numbers parsed from "".
            string[] parts = versionString.Split('-');
            (DeviceType deviceType, DeviceMode deviceMode) = parts.Length > 0 && DeviceTypeLookup.TryGetValue(parts[0].ToUpperInvariant(), out (DeviceType Type, DeviceMode Mode) lookupResults)
                ? lookupResults
                : (DeviceType.None, DeviceMode.Normal);

            var deviceVersion = new DeviceVersion
            {
                VersionString = versionString,
                DeviceType = deviceType,
                DeviceMode = deviceMode,
                PrimaryPlateType = parts.Length > 0 && PlateTypeLookup.TryGetValue(parts[0].ToUpperInvariant(), out PlateType plateType) ? (PlateType?)plateType : null,
                FirmwareDate = parts.Length > 1 ? parts[1] : "",
                FirmwareVersion = VersionNumber.Parse(parts.Length > 2 ? parts[2] : ""),
                HardwareVersion = VersionNumber.Parse(parts.Length > 3 ? parts[3] : ""),
            };
            return deviceVersion;
        }

        public static DeviceVersion ParseManufacturerData(IManufacturerData manufacturerData)
        {
            if (manufacturerData is null)
            {
                throw new ArgumentNullException(nameof(manufacturerData));
            }

            // Manufacturer data carries no version text or firmware date, so both are empty and
            // ToString returns "". The device type is derived from the plate type, not read
            // directly.
            var deviceVersion = new DeviceVersion
            {
                VersionString = "",
                DeviceType = manufacturerData.DevicePlateType.ToDeviceType(),
                DeviceMode = manufacturerData.DeviceMode,
                PrimaryPlateType = manufacturerData.DevicePlateType,
                FirmwareDate = "",
                FirmwareVersion = manufacturerData.FirmwareVersion,
                HardwareVersion = manufacturerData.HardwareVersion,
            };

            return deviceVersion;
        }

        public override string ToString() => VersionString;
    }
}
