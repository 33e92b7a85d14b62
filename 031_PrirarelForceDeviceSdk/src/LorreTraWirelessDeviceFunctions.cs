/*
 * Feature rules for wireless LorreTra devices. As in the wired variant StartMeasuringExt is always
 * reported, but only comms and power status are gated by firmware, with power status needing FW2R0
 * rather than FW2R4.
 */
using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    internal class LorreTraWirelessDeviceFunctions : BaseDeviceFunctions
    {
        public override bool SupportsFeature(DeviceFeature feature)
        {
            return (feature == DeviceFeature.StartMeasuringExt) || (
                _minFeatureVersions.TryGetValue(feature, out VersionNumber minVersion) &&
                (ForceDevice.DeviceInfo.Version.FirmwareVersion >= minVersion));
        }

        /// <summary>
        /// There are no BootDevice, MultiPlateBootloader or PowerControl entries, so those features
        /// report false here.
        /// </summary>
        private static readonly Dictionary<DeviceFeature, VersionNumber> _minFeatureVersions = new Dictionary<DeviceFeature, VersionNumber>()
        {
            { DeviceFeature.GetCommsStatus, VersionNumber.Parse("FW0R8") },
            { DeviceFeature.GetPowerStatus, VersionNumber.Parse("FW2R0") },
        };

        public LorreTraWirelessDeviceFunctions(IDeviceFunctionAccess forceDevice) : base(forceDevice) { }
    }
}
