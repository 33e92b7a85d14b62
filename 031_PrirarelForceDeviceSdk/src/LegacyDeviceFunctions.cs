/*
 * Device functions for legacy device types, with several operations emulated locally. The platform
 * table is built as one primary plate, zeroing loops over each channel, power status goes through
 * an ADC-based helper, and restart goes through boot mode. Mutable state links the measuring
 * lifecycle: OnBeginMeasuring picks the keep-alive command and StopMeasuringAsync sets a stopping
 * flag. IsStopped and IsIgnore read that flag as packets arrive, and OnEndMeasuring resets both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Sdk
{
    internal abstract class LegacyDeviceFunctions : IDeviceFunctions
    {
        /// <summary>
        /// Set by StopMeasuringAsync when a stop is sent during a measurement; while true, an Ack
        /// counts as the stop confirmation and stream packets are ignored.
        /// </summary>
        private bool isStopping = false;
        /// <summary>
        /// The command sent by KeepTestAliveAsync; OnBeginMeasuring may replace it with the measure
        /// command, and OnEndMeasuring restores KeepTestAlive.
        /// </summary>
        private DeviceCommand keepAliveCommand = DeviceCommand.KeepTestAlive;
        protected abstract int ChannelCount { get; }
        protected abstract VersionNumber KeepTestAliveFirmwareVersion { get; }

        public abstract bool SupportsFeature(DeviceFeature feature);

        protected IDeviceFunctionAccess ForceDevice { get; }

        public int DefaultReadPacketRetryCount { get { return 1; } }
        public int CalibrateClearTimeoutMS { get { return -1; } }
        public int KeepAliveIntervalMS { get { return 60000; } }
        public int CalibratePointTimeoutMS { get { return 15000; } }

        public LegacyDeviceFunctions(IDeviceFunctionAccess forceDevice)
        {
            ForceDevice = forceDevice ?? throw new ArgumentNullException(nameof(forceDevice));
        }

        public virtual Task<byte> GetForceFrameDeviceTypeAsync()
        {
            return Task.FromResult((byte)0);
        }

        public Task<List<PlateDetails>> GetPlatformTableAsync()
        {
            // No device round-trip: one plate entry is built from the cached DeviceInfo, with the
            // hardware and firmware bytes falling back to 0 when Version is null.
            var info = ForceDevice.DeviceInfo;
            var list = new List<PlateDetails>();

            list.Add(new PlateDetails
            {
                PlateIndex = 0,
                SerialNumber = info.SerialNumber,
                UniqueId = info.UniqueId,
                PlateMode = PlateMode.PrimaryOnly,
                PlateType = PlateType.Legacy,
                HWVersion = info.Version?.HardwareVersion.ToVersionByte() ?? 0,
                FWVersion = info.Version?.FirmwareVersion.ToVersionByte() ?? 0,
            });

            return Task.FromResult(list);
        }

        public void OnBeginMeasuring(DeviceCommand measureCommand, MeasureMode measureMode, bool keepAlive)
        {
            // With no Version, or firmware below KeepTestAliveFirmwareVersion, the measure command
            // itself is resent as the keep-alive. For example, a ForceFrame below FW0R7 repeats
            // its measureCommand.
            var kaSupported = (ForceDevice.DeviceInfo.Version != null) && (ForceDevice.DeviceInfo.Version.FirmwareVersion >= KeepTestAliveFirmwareVersion);
            keepAliveCommand = kaSupported ? DeviceCommand.KeepTestAlive : measureCommand;
            isStopping = false;
        }

        public void OnEndMeasuring()
        {
            keepAliveCommand = DeviceCommand.KeepTestAlive;
            isStopping = false;
        }

        public async Task ZeroCalAsync(int plateIndex)
        {
            // Each channel is zeroed as its own locked command-and-Ack exchange. With a
            // ChannelCount of 4, channels 0 to 3 are zeroed in order, and the first failure stops
            // the loop.
            for (int channelIndex = 0; channelIndex < ChannelCount; channelIndex++)
            {
                await ZeroCalChannelAsync(channelIndex, plateIndex).ConfigureAwait(false);
            }
        }

        public async Task<PowerStatus> GetPowerStatusAsync(int plateIndex, IList<DischargeCurve> dischargeCurves)
        {
            return await ForceDevice.GetPowerStatusUsingGetADCAsync(plateIndex, dischargeCurves).ConfigureAwait(false);
        }

        public async Task ZeroCalChannelAsync(int channelIndex, int plateIndex)
        {
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.ZeroCal, plateIndex, new byte[] { (byte)channelIndex }, nameof(ZeroCalChannelAsync)).ConfigureAwait(false);
                await ForceDevice.ReadPacketAsync(DeviceCommand.Ack, -1, nameof(ZeroCalChannelAsync)).ConfigureAwait(false);
            }
        }

        public async Task FlashPowerLEDAsync(int plateIndex, byte data)
        {
            // Legacy devices don't send ACK in response to DeviceCommand.FlashPwrLED.
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.FlashPwrLED, plateIndex, new byte[] { data }, nameof(FlashPowerLEDAsync)).ConfigureAwait(false);
            }
        }

        public async Task KeepTestAliveAsync()
        {
            // note: the keep alive command does not expect a response
            if (!ForceDevice.IsMeasuring)
            {
                return;
            }

            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(keepAliveCommand, false, 0, null, nameof(KeepTestAliveAsync)).ConfigureAwait(false);
            }
        }

        public async Task StopMeasuringAsync(bool isRetry)
        {
            // The flag is set before waiting for the lock. It stays false when no measurement is
            // running, so an Ack at that point is not taken as a stop.
            isStopping = ForceDevice.IsMeasuring;

            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.Stop, false, 0, null, nameof(StopMeasuringAsync)).ConfigureAwait(false);
            }
        }

        public bool IsStopped(DeviceCommand deviceCommand)
        {
            // Stopped always ends the measurement; an Ack does so only after StopMeasuringAsync
            // has set isStopping.
            return (deviceCommand == DeviceCommand.Stopped) || ((deviceCommand == DeviceCommand.Ack) && isStopping);
        }

        public bool IsIgnore(DeviceCommand deviceCommand)
        {
            // Acks are always ignored, and while stopping the four stream packet kinds are ignored
            // too. An Ack during stopping therefore satisfies both IsIgnore and IsStopped.
            return
                (deviceCommand == DeviceCommand.Ack) ||
                isStopping && (
                    (deviceCommand == DeviceCommand.Stream) ||
                    (deviceCommand == DeviceCommand.StreamWCounter) ||
                    (deviceCommand == DeviceCommand.StreamDataExt) ||
                    (deviceCommand == DeviceCommand.StreamDataExtDelta));
        }

        public async Task RestartDeviceAsync()
        {
            // the restart is emulated by entering boot mode and restarting the device there

            var forceDeviceUniqueId = ForceDevice.DeviceInfo.UniqueId;
            await ForceDevice.StartBootModeAsync(0).ConfigureAwait(false);

            // Waits 3000 ms after entering boot mode before the USB search below; a boot device
            // that is not yet listed by then ends in DeviceNotFoundException.
            await Task.Delay(3000).ConfigureAwait(false);

            try
            {
                // A new ForceDeviceService is created here, and only USB boot devices are
                // searched, whatever the original connection type.
                var forceDeviceService = new ForceDeviceService();
                var bootDevice = (await forceDeviceService.FindConnectedBootDevicesAsync("USB").ConfigureAwait(false)).Where(d => d.DeviceInfo.ChipId == forceDeviceUniqueId).FirstOrDefault();
                if (bootDevice == null)
                {
                    throw new DeviceNotFoundException($"USB device with ChipId={forceDeviceUniqueId} not found");
                }

                await bootDevice.RestartDevice().ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                throw new DeviceRestartException("Unable to reboot device in bootloader mode - " + exc.Message, exc);
            }
        }
    }
}
