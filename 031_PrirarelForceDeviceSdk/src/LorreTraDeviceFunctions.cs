/*
 * Feature rules for LorreTra devices on the shared base command set. StartMeasuringExt is always
 * supported, and every other feature needs the firmware version listed for it.
 */
using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    internal class LorreTraDeviceFunctions : BaseDeviceFunctions
    {
        public override bool SupportsFeature(DeviceFeature feature)
        {
            return (feature == DeviceFeature.StartMeasuringExt) || (
                _minFeatureVersions.TryGetValue(feature, out VersionNumber minVersion) &&
                (ForceDevice.DeviceInfo.Version.FirmwareVersion >= minVersion));
        }

        /// <summary>
        /// Features missing from this table, apart from StartMeasuringExt, are unsupported;
        /// PowerControl, for example, needs at least FW3R0.
        /// </summary>
        private static readonly Dictionary<DeviceFeature, VersionNumber> _minFeatureVersions = new Dictionary<DeviceFeature, VersionNumber>()
        {
            { DeviceFeature.GetCommsStatus, VersionNumber.Parse("FW0R8") },
            { DeviceFeature.GetPowerStatus, VersionNumber.Parse("FW2R4") },
            { DeviceFeature.BootDevice, VersionNumber.Parse("FW0R1") },
            { DeviceFeature.MultiPlateBootloader, VersionNumber.Parse("FW0R8") },
            { DeviceFeature.PowerControl, VersionNumber.Parse("FW3R0") },
        };

        public LorreTraDeviceFunctions(IDeviceFunctionAccess forceDevice) : base(forceDevice) { }
    }
}
