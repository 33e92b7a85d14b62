using System;

namespace Prirarel.ForceDevice.Sdk.Platforms.NETFramework
{
    /// <summary>
    /// Event arguments carrying a discovered BLE device.
    /// </summary>
    public class BLEDeviceDiscoveredEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned only in the constructor, so it stays fixed once the event is raised.
        /// </summary>
        public BLEDeviceIO DeviceIO { get; private set; }

        public BLEDeviceDiscoveredEventArgs(BLEDeviceIO deviceIO) => DeviceIO = deviceIO;
    }
}
