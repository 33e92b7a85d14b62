/*
 * Feature and timing rules that the factory uses for both DynaMoLite and DynaMoHome devices. They
 * mirror the DynaMo rules, with an added mode check and one extra feature, DeviceName.
 */
using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Like DynaMo, but features are reported only when the device runs normal firmware
    /// (DeviceMode.Normal). In any other mode, such as boot, no feature is supported.
    /// </summary>
    internal class DynaMoLiteDeviceFunctions : BaseDeviceFunctions
    {
        public override bool SupportsFeature(DeviceFeature feature)
        {
            // The mode test comes first, so outside Normal mode the table is never consulted and
            // even features with a Zero minimum report false.
            return
                (ForceDevice.DeviceInfo.Version.DeviceMode == DeviceMode.Normal) &&
                _minFeatureVersions.TryGetValue(feature, out VersionNumber minVersion) &&
                (ForceDevice.DeviceInfo.Version.FirmwareVersion >= minVersion);
        }

        /// <summary>
        /// Same entries as the DynaMo table plus DeviceName, all with VersionNumber.Zero as their
        /// minimum.
        /// </summary>
        private static readonly Dictionary<DeviceFeature, VersionNumber> _minFeatureVersions = new Dictionary<DeviceFeature, VersionNumber>()
        {
            { DeviceFeature.GetCommsStatus, VersionNumber.Zero },
            { DeviceFeature.GetPowerStatus, VersionNumber.Zero },
            { DeviceFeature.StartMeasuringExt, VersionNumber.Zero },
            { DeviceFeature.StartMeasuringCompact, VersionNumber.Zero },
            { DeviceFeature.SetTest, VersionNumber.Zero },
            { DeviceFeature.SetDisplayUnits, VersionNumber.Zero },
            { DeviceFeature.DeviceName, VersionNumber.Zero },
        };

        public override int KeepAliveIntervalMS { get { return 5000; } }

        public DynaMoLiteDeviceFunctions(IDeviceFunctionAccess forceDevice) : base(forceDevice) { }
    }
}
