/*
 * Restarts a connected device, either normally or into its bootloader, and returns a fresh
 * connection to it. Each public method first captures the device ID, a unique ID and the
 * connection type, because the old object is disposed once the restart command succeeds.
 * Reconnection goes through the injected IForceDeviceService: first by the captured device ID,
 * then by scanning connected devices of the same connection type for a matching unique ID. Any
 * failure during restart or reconnect is rethrown as DeviceRestartException, which carries the
 * inner exception and its message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceRestartService : IDeviceRestartService
    {
        private readonly IForceDeviceService _forceDeviceService;

        public DeviceRestartService(IForceDeviceService forceDeviceService)
        {
            _forceDeviceService = forceDeviceService ?? throw new ArgumentNullException(nameof(forceDeviceService));
        }

        public async Task<IForceDevice> RestartBootDeviceAsync(IBootDevice bootDevice)
        {
            if (bootDevice == null)
            {
                throw new ArgumentNullException(nameof(bootDevice));
            }

            var forceDeviceId = bootDevice.DeviceProperties.DeviceId;
            // A boot device's ChipId serves as the unique ID, and ConnectForceDeviceAsync later
            // matches it against DeviceInfo.UniqueId of the restarted force device.
            var forceDeviceUniqueId = bootDevice.DeviceInfo.ChipId;
            var connectionType = GetConnectionType(bootDevice.DeviceProperties);

            try
            {
                await bootDevice.RestartDevice().ConfigureAwait(false);
                // Dispose runs only after RestartDevice completes without throwing.
                bootDevice.Dispose();
            }
            catch (Exception exc)
            {
                throw new DeviceRestartException("Unable to restart device - " + exc.Message, exc);
            }

            return await ConnectForceDeviceAsync(connectionType, forceDeviceId, forceDeviceUniqueId).ConfigureAwait(false);
        }

        public async Task<IForceDevice> RestartForceDeviceAsync(IForceDevice forceDevice)
        {
            if (forceDevice == null)
            {
                throw new ArgumentNullException(nameof(forceDevice));
            }

            var forceDeviceId = forceDevice.DeviceProperties.DeviceId;
            var forceDeviceUniqueId = forceDevice.DeviceInfo.UniqueId;
            var connectionType = GetConnectionType(forceDevice.DeviceProperties);

            try
            {
                await forceDevice.RestartDeviceAsync().ConfigureAwait(false);
                forceDevice.Dispose();
            }
            catch (Exception exc)
            {
                throw new DeviceRestartException("Unable to restart device - " + exc.Message, exc);
            }

            return await ConnectForceDeviceAsync(connectionType, forceDeviceId, forceDeviceUniqueId).ConfigureAwait(false);
        }

        public async Task<IBootDevice> RebootToBootloaderModeAsync(IForceDevice forceDevice, int plateIndex)
        {
            if (forceDevice == null)
            {
                throw new ArgumentNullException(nameof(forceDevice));
            }

            var forceDeviceId = forceDevice.DeviceProperties.DeviceId;
            var forceDeviceUniqueId = forceDevice.DeviceInfo.UniqueId;
            var connectionType = GetConnectionType(forceDevice.DeviceProperties);

            try
            {
                // plateIndex is passed through to StartBootModeAsync. The reconnect below then
                // looks for a boot device whose ChipId equals this force device's UniqueId.
                await forceDevice.StartBootModeAsync(plateIndex).ConfigureAwait(false);
                forceDevice.Dispose();
            }
            catch (Exception exc)
            {
                throw new DeviceRestartException("Unable to enter bootloader mode - " + exc.Message, exc);
            }

            return await ConnectBootDeviceAsync(connectionType, forceDeviceId, forceDeviceUniqueId).ConfigureAwait(false);
        }

        private string GetConnectionType(IDeviceProperties deviceProperties)
        {
            // Only USB and BLE pass through; null properties, a null ConnectionType or any other
            // string fall back to USB.
            var conType = deviceProperties?.ConnectionType;
            if (conType == "USB" || conType == "BLE")
            {
                return conType;
            }

            return "USB";
        }

        private async Task<IForceDevice> ConnectForceDeviceAsync(string connectionType, string forceDeviceId, ulong forceDeviceUniqueId)
        {
            try
            {
                // first try the device ID the user used to re-connect (serial number or BLE private address)
                var forceDevice = await _forceDeviceService.ConnectDeviceAsync(connectionType, forceDeviceId, true).ConfigureAwait(false);
                // A null result means no device was found under the remembered ID, which leads to
                // the unique-ID scan.
                if (forceDevice == null)
                {
                    // not found so now try matching the device unique ID
                    var devices = await _forceDeviceService.FindConnectedDevicesAsync(connectionType).ConfigureAwait(false);
                    // When several devices share the unique ID, FirstOrDefault takes the first
                    // match, and it returns null when none matches.
                    forceDevice = devices.Where(d => d.DeviceInfo.UniqueId == forceDeviceUniqueId).FirstOrDefault();
                }

                if (forceDevice == null)
                {
                    // Thrown inside the try, so the catch below wraps it in DeviceRestartException
                    // with the not-found message appended.
                    throw new DeviceNotFoundException(connectionType + " device " + forceDeviceId + " not found");
                }

                return forceDevice;
            }
            catch (Exception exc)
            {
                throw new DeviceRestartException("Unable to re-connect to updated device - " + exc.Message, exc);
            }
        }

        private async Task<IBootDevice> ConnectBootDeviceAsync(string connectionType, string forceDeviceId, ulong forceDeviceUniqueId)
        {
            try
            {
                // first try the device ID the user used to re-connect (serial number or BLE private address)
                var bootDevice = await _forceDeviceService.ConnectBootDeviceAsync(connectionType, forceDeviceId, true).ConfigureAwait(false);
                if (bootDevice == null)
                {
                    // not found so now try matching the device unique ID
                    var devices = await _forceDeviceService.FindConnectedBootDevicesAsync(connectionType).ConfigureAwait(false);
                    // Boot devices are matched on ChipId, the counterpart of the force device
                    // UniqueId captured by the callers.
                    bootDevice = devices.Where(d => d.DeviceInfo.ChipId == forceDeviceUniqueId).FirstOrDefault();
                }

                if (bootDevice == null)
                {
                    throw new DeviceNotFoundException(connectionType + " device " + forceDeviceId + " not found");
                }

                return bootDevice;
            }
            catch (Exception exc)
            {
                // The message prefix differs from the one in ConnectForceDeviceAsync, so the two
                // reconnect failures read differently.
                throw new DeviceRestartException("Unable to reboot device in bootloader mode - " + exc.Message, exc);
            }
        }
    }
}
