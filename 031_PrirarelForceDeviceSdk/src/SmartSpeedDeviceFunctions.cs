using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Lists the two features a SmartSpeed device can report and sets its keep-alive interval.
    /// </summary>
    internal class SmartSpeedDeviceFunctions : BaseDeviceFunctions
    {
        static readonly Dictionary<DeviceFeature, VersionNumber> _minFeatureVersions = new Dictionary<DeviceFeature, VersionNumber>
        {
            { DeviceFeature.GetCommsStatus, VersionNumber.Zero },
            { DeviceFeature.GetPowerStatus, VersionNumber.Zero },
        };

        /// <summary>
        /// Only GetCommsStatus and GetPowerStatus can return true, and each needs the firmware to
        /// compare at or above VersionNumber.Zero.
        /// </summary>
        public override bool SupportsFeature(DeviceFeature feature) => _minFeatureVersions.TryGetValue(feature, out VersionNumber minVersion) && ForceDevice.DeviceInfo.Version.FirmwareVersion >= minVersion;
        public override int KeepAliveIntervalMS => 5000;

        public SmartSpeedDeviceFunctions(IDeviceFunctionAccess forceDevice)
            : base(forceDevice)
        {
        }
    }
}
