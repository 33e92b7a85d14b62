using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Prirarel.ForceDevice.Sdk.Platforms.NETFramework;
using Serilog.Events;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Force device service to provide USB and BLE device discovery and connection.
    /// </summary>
    public class ForceDeviceService: IForceDeviceService
    {
        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceConnectedEventArgs> DeviceConnected;
        public event EventHandler<BootDeviceConnectedEventArgs> BootDeviceConnected;


        #region Public Members

        /// <summary>
        /// USB Vendor ID.
        /// </summary>
        public const uint USB_VID = 0x2524;

        /// <summary>
        /// USB Product ID.
        /// </summary>
        public const uint USB_PID = 0x0003;
 
        /// <summary>
        /// True if a connected device that is not in standby mode is initialised when it is connected.
        /// Devices of unknown type are always initialised.
        /// </summary>
        public bool InitialiseOnConnect { get; set; } = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ForceDeviceService()
        {
        }

        /// <summary>
        /// Factory to create IDeviceMonitors for the discovered devices.
        /// </summary>
        public static IDeviceMonitorFactory DeviceMonitorFactory { get; set; } = null;

        /// <summary>
        /// Find and connect to any connected Force Devices, of the specified deviceType, via the specified
        /// connectionTypes (e.g USB, BLE) with the given timeout.
        /// This will automatically initialise and connect to devices found that are of one of the deviceTypes
        /// in the DeviceTypes list.
        /// If DeviceTypes is empty or null and InitialiseOnConnect is true, all found devices will be initialised.
        /// </summary>
        /// <param name="connectionTypes">List of connection types to search for</param>
        /// <param name="deviceTypes">List of device types to search for</param>
        /// <param name="findTimeout">Timeout in ms when looking for devices</param>
        /// <param name="cancelToken">Cancellation token</param>
        /// <returns></returns>
        public async Task<List<IForceDevice>> FindConnectedDevicesAsync(string[] connectionTypes,
            DeviceType[] deviceTypes, int findTimeout, CancellationToken cancelToken = default)
        {
            // Only one find may run at a time on an instance, because the found lists, the
            // device-type filter and the boot flag are shared fields that the connect path reads.
            if (_foundForceDevices != null || _foundBootDevices != null)
            {
                throw new InvalidOperationException("A device find is currently in progress");
            }

            try
            {
                _findDeviceTypes = deviceTypes;
                _foundForceDevices = new List<IForceDevice>();

                await PlatformFindDevicesAsync(connectionTypes, deviceTypes, findTimeout, cancelToken).ConfigureAwait(false);
                // BLE discoveries start connections without awaiting them, so this wait lets those
                // connections land in the list before it is returned.
                await WaitUntilNoConnectionsInProgress(cancelToken).ConfigureAwait(false);

                return _foundForceDevices;
            }
            catch (Exception)
            {
                // On failure every device already connected is disposed before rethrowing, so the
                // caller never receives a partial list.
                _foundForceDevices.ForEach(d => d.Dispose()); ;
                throw;
            }
            finally
            {
                // Clearing the list here is what allows the next find. Connections that finish
                // after this point are still announced by DeviceConnected but are not added to any
                // list.
                _foundForceDevices = null;
            }
        }

        /// <summary>
        /// Connect to any connected Force devices of the specified connection type.
        /// </summary>
        /// <param name="connectionTypes">List of connection types to search for</param>
        /// <returns></returns>
        public Task<List<IForceDevice>> FindConnectedDevicesAsync(params string[] connectionTypes)
        {
            return FindConnectedDevicesAsync(connectionTypes, null, Timeout.Infinite);
        }

        /// <summary>
        /// Find and connect to a specific device
        /// </summary>
        /// <param name="connectionType">Connection type of the device (e.g USB or BLE)</param>
        /// <param name="deviceId">Device Id (e.g the USB Serial number or the BLE MAC Address)</param>
        /// <param name="retryOnFailure">True if the find will retry until the device is found</param>
        /// <returns></returns>
        public async Task<IForceDevice> ConnectDeviceAsync(string connectionType, string deviceId, bool retryOnFailure)
        {
            try
            {
                _findDeviceId = deviceId;
                // Without retry the counter starts at the limit, giving one attempt. With retry
                // there are 21 attempts separated by 20 delays of 500 ms, about 10 s of waiting.
                int retry = retryOnFailure ? 0 : 20;
                while (true)
                {
                    var deviceList = await FindConnectedDevicesAsync(connectionType);
                    if (deviceList.Any())
                    {
                        // Devices whose id does not match the requested id are filtered out during
                        // the find, so the first entry is the requested device.
                        return deviceList.FirstOrDefault();
                    }

                    if (retry == 20)
                    {
                        break;
                    }
                    await Task.Delay(500).ConfigureAwait(false);
                    retry++;
                };
            }
            finally
            {
                // Cleared so that later finds on this instance are not restricted to this id.
                _findDeviceId = null;
            }

            return null;
        }

        /// <summary>
        /// Connect to a specific device through a device handle.
        /// This API can be used when not using FindConnectedDevicesAsync and instead handling discovery externally.
        /// This API will take ownership of the handle and dispose this device when the connected device is
        /// disconnected.
        /// </summary>
        /// <param name="device">IDeviceIO interface to device</param>
        /// <returns></returns>
        public async Task<IForceDevice> CreateDeviceAsync(IDeviceIO device)
        {
            IForceDevice forceDevice = new ForceDevice(device, DeviceMonitorFactory?.CreateDeviceMonitor("Force", ++_deviceMonitorInstance));
            // Unknown device types are always initialised. Other types are initialised only when
            // InitialiseOnConnect is set and the device is not in standby.
            if (forceDevice.DeviceInfo.DeviceType == DeviceType.Unknown
                    || (InitialiseOnConnect && (forceDevice.DeviceInfo.Version.DeviceMode != DeviceMode.Standby)))
            {
                await forceDevice.InitialiseAsync().ConfigureAwait(false);
            }

            return forceDevice;
        }

        /// <summary>
        /// Find any connected devices that are in boot mode.
        /// </summary>
        /// <param name="connectionTypes">List of connection types to search for</param>
        /// <param name="findTimeout">Timeout in ms when looking for devices</param>
        /// <param name="cancelToken">Cancellation token</param>
        /// <returns></returns>
        public async Task<List<IBootDevice>> FindConnectedBootDevicesAsync(string[] connectionTypes,
            int findTimeout, CancellationToken cancelToken)
        {
            if (_foundForceDevices != null || _foundBootDevices != null)
            {
                throw new InvalidOperationException("A device find is currently in progress");
            }

            try
            {
                // Switches ConnectToDiscoveredDeviceAsync to create boot devices instead of force
                // devices until the finally block resets it.
                _findBootDevices = true;
                _foundBootDevices = new List<IBootDevice>();

                await PlatformFindDevicesAsync(connectionTypes, null, findTimeout, cancelToken).ConfigureAwait(false);
                await WaitUntilNoConnectionsInProgress(cancelToken).ConfigureAwait(false);

                return _foundBootDevices;
            }
            catch (Exception)
            {
                _foundBootDevices.ForEach(d => d.Dispose()); ;
                throw;
            }
            finally
            {
                _foundBootDevices = null;
                _findBootDevices = false;
            }
        }

        /// <summary>
        /// Find any connected devices that are in boot mode.
        /// </summary>
        /// <param name="connectionTypes">List of connection types to search for</param>
        /// <returns></returns>
        public Task<List<IBootDevice>> FindConnectedBootDevicesAsync(params string[] connectionTypes)
        {
            return FindConnectedBootDevicesAsync(connectionTypes, Timeout.Infinite,
                CancellationToken.None);
        }

        /// <summary>
        /// Find and connect to a specific device that has booted
        /// </summary>
        /// <param name="connectionType">Connection type of the device (e.g USB or BLE)</param>
        /// <param name="deviceId">Device Id (e.g the USB Serial number or the BLE MAC Address)</param>
        /// <param name="retryOnFailure">True if the find will retry until the device is found</param>
        /// <returns></returns>
        public async Task<IBootDevice> ConnectBootDeviceAsync(string connectionType, string deviceId,
            bool retryOnFailure)
        {
            try
            {
                _findDeviceId = deviceId;
                // Same scheme as ConnectDeviceAsync with a limit of 30: 31 attempts and 30 delays
                // of 500 ms, about 15 s of waiting.
                int retry = retryOnFailure ? 0 : 30;
                while (true)
                {
                    var deviceList = await FindConnectedBootDevicesAsync(connectionType);
                    if (deviceList.Any())
                    {
                        return deviceList.FirstOrDefault();
                    }

                    if (retry == 30)
                    {
                        break;
                    }
                    await Task.Delay(500).ConfigureAwait(false);
                    retry++;
                };
            }
            finally
            {
                _findDeviceId = null;
            }

            return null;
        }

        /// <summary>
        /// Connect to a specific boot device.
        /// This API can be used when not using ConnectBootDeviceAsync and instead handling discovery externally.
        /// This API will take ownership of the handle and dispose this device when the connected device is
        /// disconnected.
        /// </summary>
        /// <param name="device">IDeviceIO interface to device</param>
        /// <returns></returns>
        public async Task<IBootDevice> CreateBootDeviceAsync(IDeviceIO device)
        {
            IBootDevice bootDevice = new BootDevice(device, DeviceMonitorFactory?.CreateDeviceMonitor("Boot", ++_deviceMonitorInstance));
            // Boot devices are always initialised, whatever InitialiseOnConnect says.
            await bootDevice.InitialiseAsync().ConfigureAwait(false);

            return bootDevice;
        }

        protected virtual Task<bool> OnDeviceDiscoveredAsync(IDeviceIO deviceIO)
        {
            bool connect = false;

            // DeviceDiscovered is raised only for devices that pass the id filter, and a handler
            // can veto the connection through CancelConnection.
            if (_findDeviceId == null || deviceIO.DeviceProperties.DeviceId == _findDeviceId)
            {
                var args = new DeviceDiscoveredEventArgs(deviceIO.DeviceProperties);
                DeviceDiscovered?.Invoke(this, args);
                connect = !args.CancelConnection;
            }

            if (connect)
            {
                // Not awaited, so the returned value means the connection was started, not that it
                // succeeded. Completion is tracked by the in-progress counter.
                ConnectToDiscoveredDeviceAsync(deviceIO);
            }
            else
            {
                // A device that is not connected has no other owner, so it is disposed here.
                deviceIO.Dispose();
            }

            return Task.FromResult(connect);
        }

        protected async Task<bool> ConnectToDiscoveredDeviceAsync(IDeviceIO deviceIO)
        {
            try
            {
                // Incremented before the first await, so WaitUntilNoConnectionsInProgress sees
                // this connection as soon as it is started.
                Interlocked.Increment(ref _connectingInProgressCount);

                // Connections are serialised, so list additions and connection events happen one
                // at a time.
                using (await _discoverSemaphore.UseWaitAsync().ConfigureAwait(false))
                {
                    // The id is checked again because the USB path calls this method directly,
                    // without going through OnDeviceDiscoveredAsync.
                    if ((_findDeviceId != null) && (deviceIO.DeviceProperties.DeviceId != _findDeviceId))
                    {
                        deviceIO.Dispose();
                        return false;
                    }

                    _logger.Debug("Connecting to device {DeviceName} [{DeviceId}]", deviceIO?.DeviceProperties?.DeviceName, deviceIO?.DeviceProperties?.DeviceId);
                    if (_findBootDevices == false)
                    {
                        var forceDevice = await CreateDeviceAsync(deviceIO).ConfigureAwait(false);
                        if (forceDevice != null)
                        {
                            // The type filter can only be applied after creation, because the type
                            // comes from the device info. A device that is filtered out is
                            // disposed through the force device that owns its IO.
                            if ((_findDeviceTypes?.Length > 0) && !_findDeviceTypes.Contains(forceDevice.DeviceInfo.DeviceType))
                            {
                                forceDevice.Dispose();
                                return false;
                            }
                            // The list may already be null if the find has returned, so the device
                            // is then reported only through the event.
                            _foundForceDevices?.Add(forceDevice);
                            DeviceConnected?.Invoke(this, new DeviceConnectedEventArgs(forceDevice));
                            return true;
                        }
                    }
                    else
                    {
                        var bootDevice = await CreateBootDeviceAsync(deviceIO).ConfigureAwait(false);
                        if (bootDevice != null)
                        {
                            _foundBootDevices?.Add(bootDevice);
                            BootDeviceConnected?.Invoke(this, new BootDeviceConnectedEventArgs(bootDevice));
                            return true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are logged and not rethrown, so one bad device does not abort the find.
                _logger.Error(exc, "Device connection failure for {DeviceName} [{DeviceId}]", deviceIO?.DeviceProperties?.DeviceName, deviceIO?.DeviceProperties?.DeviceId);
            }
            finally
            {
                // Decremented in finally so the count stays balanced on early returns and
                // exceptions.
                Interlocked.Decrement(ref _connectingInProgressCount);
            }

            // Reached only after an exception or a null device, which releases the IO handle.
            deviceIO.Dispose();
            return false;
        }

        protected async Task WaitUntilNoConnectionsInProgress(CancellationToken cancelToken)
        {
            // Polls every 100 ms. Cancelling stops the wait but does not stop connections still in
            // progress.
            while ((_connectingInProgressCount > 0) && !cancelToken.IsCancellationRequested)
            {
                await Task.Delay(100);
            }
        }
        #endregion

        #region Private Members

        private readonly ILogger _logger = Log.ForContext<ForceDeviceService>();

        private readonly SemaphoreSlim _discoverSemaphore = new SemaphoreSlim(1, 1);

        private bool _findBootDevices;
        private string _findDeviceId;

        private int _connectingInProgressCount;

        private DeviceType[] _findDeviceTypes;

        private List<IForceDevice> _foundForceDevices;
        private List<IBootDevice> _foundBootDevices;

        /// <summary>
        /// Static, so monitor instance numbers are shared by all service instances.
        /// </summary>
        private static int _deviceMonitorInstance = 0;

        private async Task<IEnumerable<IDeviceIO>> PlatformFindDevicesAsync(string[] connectionTypes,
            DeviceType[] deviceTypes, int findTimeout, CancellationToken cancelToken)
        {
            List<IDeviceIO> devices = new List<IDeviceIO>();

            // A null or empty list searches both USB and BLE. The names are matched exactly and
            // case-sensitively.
            var findAllTypes = (connectionTypes == null) || (connectionTypes.Length == 0);
            if (findAllTypes || connectionTypes.Contains("USB"))
            {
                devices.AddRangeIfNotNull(USB.FindConnectedDevices(USB_VID, USB_PID));

                // USB connections are awaited one by one, so they finish before the BLE search
                // starts. At this point the list holds only USB devices.
                foreach (var d in devices)
                {
                    await ConnectToDiscoveredDeviceAsync(d).ConfigureAwait(false);
                }
            }

            if (findAllTypes || connectionTypes.Contains("BLE"))
            {
                var bleDeviceService = new BLEDeviceService();
                // BLE devices are connected from the discovery event as they are found, not from
                // the returned list.
                bleDeviceService.BLEDeviceDiscoveredAsync += async (s, e) => await OnDeviceDiscoveredAsync(e.DeviceIO).ConfigureAwait(false);

                var bleDevices = await bleDeviceService.FindConnectedDevicesAsync(deviceTypes, findTimeout, cancelToken).ConfigureAwait(false);
                devices.AddRangeIfNotNull(bleDevices);
            }

            return devices;
        }

        #region Serial

        /// <summary>
        /// Connect to a specified serial.
        /// </summary>
        /// <param name="comPort">COM port number</param>
        /// <returns></returns>
        public async Task<IForceDevice> CreateSerialDeviceAsync(string comPort)
        {
            var serialDevice = new SerialDeviceIO(comPort, new DeviceProperties() { DevicePath = comPort });
            IForceDevice forceDevice = new ForceDevice(serialDevice, DeviceMonitorFactory?.CreateDeviceMonitor("Force", ++_deviceMonitorInstance));
            // Serial devices are always initialised, regardless of InitialiseOnConnect, and raise
            // DeviceConnected without DeviceDiscovered.
            await forceDevice.InitialiseAsync().ConfigureAwait(false);

            DeviceConnected?.Invoke(this, new DeviceConnectedEventArgs(forceDevice));
            return forceDevice;
        }
        #endregion
        #endregion
    }
}
