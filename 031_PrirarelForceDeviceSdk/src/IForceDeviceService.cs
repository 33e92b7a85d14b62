using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// IForce Device Service
    /// </summary>
    public interface IForceDeviceService
    {
        /// <summary>
        /// Gets/Sets autoConnect state
        /// </summary>
        bool InitialiseOnConnect { get; set; }

        /// <summary>
        /// Device Discovered Event
        /// </summary>
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;

        /// <summary>
        /// Device Connected Event
        /// </summary>
        event EventHandler<DeviceConnectedEventArgs> DeviceConnected;

        /// <summary>
        /// Boot Device Connected Event
        /// </summary>
        event EventHandler<BootDeviceConnectedEventArgs> BootDeviceConnected;

        /// <summary>
        /// Find connected devices
        /// </summary>
        /// <param name="connectionTypes">Connection types to search</param>
        /// <param name="deviceTypes">Device types to return</param>
        /// <param name="findTimeout">Find timeout</param>
        /// <param name="cancelToken">Optional cancellation token to cancel the task</param>
        /// <returns>List of connected devices</returns>
        Task<List<IForceDevice>> FindConnectedDevicesAsync(string[] connectionTypes, DeviceType[] deviceTypes, int findTimeout, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Find all connected devices
        /// </summary>
        /// <param name="connectionTypes">Connection types to search</param>
        /// <returns>List of connected devices</returns>
        Task<List<IForceDevice>> FindConnectedDevicesAsync(params string[] connectionTypes);

        /// <summary>
        /// Create new Force Device
        /// </summary>
        /// <param name="device">Device IO interface</param>
        /// <returns>Connected Device</returns>
        Task<IForceDevice> CreateDeviceAsync(IDeviceIO device);
        
        /// <summary>
        ///  Find connected boot devices
        /// </summary>
        /// <param name="connectionTypes">Connection typoes to search</param>
        /// <returns>List of connected boot devices</returns>
        Task<List<IBootDevice>> FindConnectedBootDevicesAsync(params string[] connectionTypes);

        /// <summary>
        /// Connect a device
        /// </summary>
        /// <param name="connectionType">connection type</param>
        /// <param name="deviceId">device id</param>
        /// <param name="retryOnFailure">retry ond connect failure</param>
        /// <returns>Connected device</returns>
        Task<IForceDevice> ConnectDeviceAsync(string connectionType, string deviceId, bool retryOnFailure);

        /// <summary>
        /// Connect a boot device
        /// </summary>
        /// <param name="connectionType">connection type</param>
        /// <param name="deviceId">device id</param>
        /// <param name="retryOnFailure">retry ond connect failure</param>
        /// <returns>Connected boot device</returns>
        Task<IBootDevice> ConnectBootDeviceAsync(string connectionType, string deviceId, bool retryOnFailure);
    }
}
