/*
 * Feature and timing rules for DynaMo devices. Each feature is looked up in a fixed table of
 * minimum firmware versions and compared with the device's firmware, and the keep-alive interval
 * is shortened.
 */
using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    internal class DynaMoDeviceFunctions : BaseDeviceFunctions
    {
        public override bool SupportsFeature(DeviceFeature feature)
        {
            // A feature absent from the table is unsupported whatever the firmware; every listed
            // feature has VersionNumber.Zero as its minimum.
            return
                _minFeatureVersions.TryGetValue(feature, out VersionNumber minVersion) &&
                (ForceDevice.DeviceInfo.Version.FirmwareVersion >= minVersion);
        }

        private static readonly Dictionary<DeviceFeature, VersionNumber> _minFeatureVersions = new Dictionary<DeviceFeature, VersionNumber>()
        {
            { DeviceFeature.GetCommsStatus, VersionNumber.Zero },
            { DeviceFeature.GetPowerStatus, VersionNumber.Zero },
            { DeviceFeature.StartMeasuringExt, VersionNumber.Zero },
            { DeviceFeature.StartMeasuringCompact, VersionNumber.Zero },
            { DeviceFeature.SetTest, VersionNumber.Zero },
            { DeviceFeature.SetDisplayUnits, VersionNumber.Zero },
        };

        /// <summary>
        /// Replaces the base value of 60000 ms.
        /// </summary>
        public override int KeepAliveIntervalMS { get { return 5000; } }

        public DynaMoDeviceFunctions(IDeviceFunctionAccess forceDevice) : base(forceDevice) { }
    }
}
