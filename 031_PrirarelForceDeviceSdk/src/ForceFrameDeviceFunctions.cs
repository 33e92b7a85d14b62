/*
 * Device rules for ForceFrame on top of the legacy command set. These are four channels to zero,
 * keep-alive command support from firmware FW0R7, a small feature table, and a real device-type
 * query in place of the legacy default of 0.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Sdk
{
    internal class ForceFrameDeviceFunctions : LegacyDeviceFunctions
    {
        public override bool SupportsFeature(DeviceFeature feature)
        {
            // GetPowerStatus is reported without any version check. StartMeasuringExt and
            // BootDevice depend on firmware, and any other feature is unsupported.
            return (feature == DeviceFeature.GetPowerStatus) || (
                _minFeatureVersions.TryGetValue(feature, out VersionNumber minVersion) &&
                (ForceDevice.DeviceInfo.Version.FirmwareVersion >= minVersion));
        }

        private static readonly Dictionary<DeviceFeature, VersionNumber> _minFeatureVersions = new Dictionary<DeviceFeature, VersionNumber>()
        {
            { DeviceFeature.StartMeasuringExt, VersionNumber.Parse("FW1R0") },
            { DeviceFeature.BootDevice, VersionNumber.Parse("FW0R1") },
        };

        protected override int ChannelCount { get { return 4; } }
        protected override VersionNumber KeepTestAliveFirmwareVersion { get { return VersionNumber.Parse("FW0R7"); } }

        public ForceFrameDeviceFunctions(IDeviceFunctionAccess forceDevice) : base(forceDevice) { }

        public override async Task<byte> GetForceFrameDeviceTypeAsync()
        {
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.GetDeviceType, null, nameof(GetForceFrameDeviceTypeAsync)).ConfigureAwait(false);
                // The answer is read with an expected length of one byte, and that first data byte
                // is returned as the device type.
                var packet = await ForceDevice.ReadPacketExpectedLengthAsync(DeviceCommand.AnsDeviceType, 1, nameof(GetForceFrameDeviceTypeAsync)).ConfigureAwait(false);
                return packet.Data[0];
            }
        }
    }
}
