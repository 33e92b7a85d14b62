/*
 * Decides which optional features a NordBord device supports, mostly by comparing its reported
 * firmware version with a per-feature minimum, and sets its channel count and keep-alive firmware
 * threshold.
 */
using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    internal class NordBordDeviceFunctions : LegacyDeviceFunctions
    {
        static readonly Dictionary<DeviceFeature, VersionNumber> _minFeatureVersions = new Dictionary<DeviceFeature, VersionNumber>
        {
            { DeviceFeature.StartMeasuringExt, VersionNumber.Parse("FW1R0") },
            { DeviceFeature.BootDevice, VersionNumber.Parse("FW0R1") },
        };

        public override bool SupportsFeature(DeviceFeature feature)
        {
            // Power status is reported as supported on every firmware version, before the version
            // table is consulted.
            if (feature == DeviceFeature.GetPowerStatus)
            {
                return true;
            }

            // Any feature not listed in the table is unsupported, whatever the firmware.
            if (!_minFeatureVersions.TryGetValue(feature, out VersionNumber minVersion))
            {
                return false;
            }
            return ForceDevice.DeviceInfo.Version.FirmwareVersion >= minVersion;
        }

        protected override int ChannelCount => 2;
        protected override VersionNumber KeepTestAliveFirmwareVersion => VersionNumber.Parse("FW0R3");

        public NordBordDeviceFunctions(IDeviceFunctionAccess forceDevice)
            : base(forceDevice)
        {
        }
    }
}
