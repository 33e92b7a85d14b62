/*
 * Describes a device from either a version string or advertised BLE properties. It derives the
 * device type, sampling frequency options, channel count, serial number and a display name. Both
 * constructors go through SetVersionAndDeviceProperties, which parses a DeviceVersion, looks the
 * type up in two static tables and rebuilds DeviceName last. Assigning VersionString or
 * PlatformTable later also recomputes DeviceName. ValidatePlatformTable only checks the plates and
 * changes nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Prirarel.ForceDevice.Sdk.Properties;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceInfo
    {
        public string VersionString
        {
            get => versionString;
            // Assigning reparses the string and replaces Version, SamplingFrequencies,
            // ChannelCount and DeviceName.
            set => SetVersionAndDeviceProperties(value);
        }

        private string versionString;

        public DeviceVersion Version { get; private set; }
        
        public DeviceType DeviceType => (this.Version != null) ? this.Version.DeviceType : DeviceType.None;

        public int[] SamplingFrequencies { get; private set; }

        public int ChannelCount { get; private set; }

        /// <summary>
        /// Only a ForceFrame has opposing sensors.
        /// </summary>
        public bool OpposingSensors => this.DeviceType == DeviceType.ForceFrame;

        public string SerialNumber { get; set; }

        public UInt64 UniqueId { get; internal set; }

        public List<PlateDetails> PlatformTable
        {
            get => platformTable;
            set
            {
                platformTable = value;
                // Replacing the table renames the device from the first plate's type and serial;
                // the Legacy default applies only when the table is null or empty.
                this.DeviceName = FormatDeviceName(PlateType.Legacy);
            }
        }

        private List<PlateDetails> platformTable;

        public int PlateCount => this.PlatformTable?.Count ?? 0;

        /// <summary>
        /// Only the first plate's flags decide, and with no plates the result is false.
        /// </summary>
        public bool IsEmbeddedFirmwareUpdatable => ((PlateCount != 0) && (this.PlatformTable[0].IsBootloaderUpdatable || this.PlatformTable[0].IsBluetoothUpdatable));

        public string DeviceName { get; private set; } = "";

        public string UserDeviceName { get; internal set; } = "";

        public DeviceInfo(string versionString)
        {
            SetVersionAndDeviceProperties(versionString);
        }

        public DeviceInfo(IDeviceProperties properties)
        {
            SetVersionAndDeviceProperties(properties);
        }

        public void ValidatePlatformTable()
        {
            // With zero or one plate there is nothing to compare.
            if (PlateCount < 2)
            {
                return;
            }
            for (int i = 1; i < this.PlatformTable.Count; ++i)
            {
                // Every secondary plate must carry the primary plate's firmware version; the first
                // mismatch throws DeviceConfigException.
                if (this.PlatformTable[i].FWVersion != this.PlatformTable[0].FWVersion)
                {
                    throw new DeviceConfigException("One or more secondary force plates contains different firmware from primary plate, version " + this.PlatformTable[0].FWVersion.ToVersionString());
                }
            }
        }

        private void SetVersionAndDeviceProperties(string versionString)
        {
            this.versionString = versionString;
            // A blank string resets Version to a default and clears the frequencies, but
            // ChannelCount keeps its previous value.
            if (String.IsNullOrWhiteSpace(versionString))
            {
                this.Version = new DeviceVersion();
                this.SamplingFrequencies = null;
            }
            else
            {
                this.Version = DeviceVersion.ParseVersionString(versionString);
                // Types missing from the lookup tables get an empty frequency array and zero
                // channels, e.g. SmartSpeedPlus gets 1 channel and no frequencies.
                this.SamplingFrequencies = SamplingFrequencyLookup.TryGetValue(this.DeviceType, out int[] samplingFrequencies) ? samplingFrequencies : new int[0];
                this.ChannelCount = ChannelCountLookup.TryGetValue(this.DeviceType, out int channelCount) ? channelCount : 0;
            }
            this.DeviceName = FormatDeviceName(PlateType.Legacy);
        }

        private void SetVersionAndDeviceProperties(IDeviceProperties properties)
        {
            // Null properties or missing manufacturer data fall back to a default version; the
            // name handling below still tolerates null through the ?. operators.
            if (properties?.ManufacturerData is null)
            {
                this.Version = new DeviceVersion();
                this.SamplingFrequencies = null;
            }
            else
            {
                this.Version = DeviceVersion.ParseManufacturerData(properties.ManufacturerData);
                this.SamplingFrequencies = SamplingFrequencyLookup.TryGetValue(this.DeviceType, out int[] samplingFrequencies) ? samplingFrequencies : new int[0];
                this.ChannelCount = ChannelCountLookup.TryGetValue(this.DeviceType, out int channelCount) ? channelCount : 0;
            }
            // When the advertised name is empty, SerialNumber and UserDeviceName keep their
            // earlier values.
            if (!String.IsNullOrEmpty(properties?.DeviceName))
            {
                string[] parts = properties.DeviceName.Split('-');
                // A name with exactly one hyphen and a numeric suffix, e.g. "X-00123", yields
                // serial "00123" and no user name. Any other name is kept whole as the user name
                // and clears the serial.
                if (parts.Length == 2 && int.TryParse(parts[1], out _))
                {
                    this.SerialNumber = parts[1];
                    this.UserDeviceName = "";
                }
                else
                {
                    this.SerialNumber = "";
                    this.UserDeviceName = properties?.DeviceName ?? "";
                }
            }
            // Without manufacturer data the cast value 0xFF is the default plate type, which
            // differs from Legacy and so selects a plate-type resource key unless a platform table
            // supplies the type.
            this.DeviceName = FormatDeviceName(properties?.ManufacturerData?.DevicePlateType ?? (PlateType)0xFF);
        }

        private string FormatDeviceName(PlateType defaultPlateType = PlateType.Legacy)
        {
            // With no device type there is no name at all.
            if (this.DeviceType == DeviceType.None)
            {
                return "";
            };
            // Type and serial come from the first plate when one exists, otherwise from the
            // default plate type and the device's own serial.
            PlateType plateType = this.PlatformTable?.FirstOrDefault()?.PlateType ?? defaultPlateType;
            // Keys are built from enum names, e.g. a Legacy NordBord looks up
            // "DeviceName_DeviceType_NordBord"; a missing resource gives null, which interpolates
            // as empty.
            string deviceName = plateType != PlateType.Legacy ? Resources.ResourceManager.GetString($"DeviceName_PlateType_{plateType}") : Resources.ResourceManager.GetString($"DeviceName_DeviceType_{this.DeviceType}");
            string serialNumber = (this.PlatformTable?.FirstOrDefault()?.SerialNumber) ?? this.SerialNumber;
            var result = $"{deviceName}-{serialNumber}";
            // If the first plate's serial differs from the device's, the device's type name and
            // serial are appended, e.g. plate "111" and device "222" give "name-111-typename-222".
            if (this.SerialNumber != serialNumber)
            {
                string extraPlateName = Resources.ResourceManager.GetString($"DeviceName_DeviceType_{this.DeviceType}");
                result = $"{result}-{extraPlateName}-{this.SerialNumber}";
            }
            return result;
        }

        /// <summary>
        /// Device types absent here receive an empty frequency array from the setters.
        /// </summary>
        private static readonly Dictionary<DeviceType, int[]> SamplingFrequencyLookup = new Dictionary<DeviceType, int[]>()
        {
            { DeviceType.NordBord, new int[] { 50, 100, 200, 400 }},
            { DeviceType.ForceFrame, new int[] { 50, 100, 200, 400 }},
            { DeviceType.LorreTra, new int[] { 125, 250, 500, 1000 }},
            { DeviceType.LorreTraWireless, new int[] { 100, 200, 400, 500, 600, 1000 }},
            { DeviceType.DynaMo, new int[] { 100, 200, 400, 500, 600, 1000 }},
            { DeviceType.DynaMoLite, new int[] { 100, 200, 400, 500, 600, 1000 }},
            { DeviceType.DynaMoHome, new int[] { 100, 200, 400, 500, 600, 1000 }}
        };

        /// <summary>
        /// SmartSpeedPlus appears here but not in the frequency table.
        /// </summary>
        private static readonly Dictionary<DeviceType, int> ChannelCountLookup = new Dictionary<DeviceType, int>()
        {
            { DeviceType.NordBord, 2},
            { DeviceType.ForceFrame, 4 },
            { DeviceType.LorreTra, 4},
            { DeviceType.LorreTraWireless, 1},
            { DeviceType.DynaMo, 1},
            { DeviceType.DynaMoLite, 1},
            { DeviceType.DynaMoHome, 1},
            { DeviceType.SmartSpeedPlus, 1}
        };
    }
}
