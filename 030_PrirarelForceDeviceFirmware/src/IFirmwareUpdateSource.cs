using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk;

namespace Prirarel.ForceDevice.Firmware
{
    /// <summary>
    /// Defines a source to obtain firmware update information from.
    /// </summary>
    public interface IFirmwareUpdateSource
    {
        /// <summary>
        /// Gets the firmware update for the provided device type and version.
        /// </summary>
        /// <param name="deviceType">The type of device to check for an update.</param>
        /// <param name="currentVersion">The current version of the device.</param>
        /// <returns>An awaitable task containing a IFirmwareUpdateInfo item if a new firmware version is available.</returns>
        Task<IFirmwareUpdateInfo> GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentVersion);
    }
}
