/*
 * A source that never reports an update: its single shared instance completes every request at
 * once with a null result.
 */
using Prirarel.ForceDevice.Sdk;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Firmware
{
    public class NoFirmwareUpdateSource : IFirmwareUpdateSource
    {
        public static IFirmwareUpdateSource Instance { get; } = new NoFirmwareUpdateSource();

        /// <summary>
        /// A private constructor forces use of the shared Instance.
        /// </summary>
        private NoFirmwareUpdateSource()
        {
        }

        public Task<IFirmwareUpdateInfo> GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentVersion)
        {
            return Task.FromResult<IFirmwareUpdateInfo>(null);
        }
    }
}
