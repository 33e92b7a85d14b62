/*
 * Implements the device command set shared by the newer device types, with every operation
 * reaching the device through the IDeviceFunctionAccess passed to the constructor. Request/answer
 * operations take the command lock, send one command and read the matching answer packet before
 * the lock is released. Keep-alive, stop and restart only send. Subclasses supply SupportsFeature,
 * which GetPowerStatusAsync checks before touching the device, and may override
 * KeepAliveIntervalMS. Per-channel zeroing is refused, and IsStopped and IsIgnore classify packets
 * by command alone, with no stopping state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Sdk
{
    internal abstract class BaseDeviceFunctions : IDeviceFunctions
    {
        public abstract bool SupportsFeature(DeviceFeature feature);

        protected IDeviceFunctionAccess ForceDevice { get; }

        /// <summary>
        /// Packet reads default to no retries here and both calibration timeouts are -1, whereas
        /// the legacy functions use 1 retry and a 15000 ms point timeout.
        /// </summary>
        public int DefaultReadPacketRetryCount { get { return 0; } }
        public int CalibrateClearTimeoutMS { get { return -1; } }
        /// <summary>
        /// The only virtual timing value in this class; the DynaMo variants override it to 5000 ms.
        /// </summary>
        public virtual int KeepAliveIntervalMS { get { return 60000; } }
        public int CalibratePointTimeoutMS { get { return -1; } }

        public BaseDeviceFunctions(IDeviceFunctionAccess forceDevice)
        {
            ForceDevice = forceDevice ?? throw new ArgumentNullException(nameof(forceDevice));
        }

        public Task<byte> GetForceFrameDeviceTypeAsync()
        {
            return Task.FromResult((byte)0);
        }

        public async Task<List<PlateDetails>> GetPlatformTableAsync()
        {
            // The lock is held until the AnsPlatformTable answer has been read, so another
            // caller's command cannot be sent between this request and its reply.
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.ReqPlatformTable, null, nameof(GetPlatformTableAsync)).ConfigureAwait(false);
                var packet = await ForceDevice.ReadPacketAsync(DeviceCommand.AnsPlatformTable, -1, nameof(GetPlatformTableAsync)).ConfigureAwait(false);
                // Decoding takes the device's reported version alongside the raw answer bytes.
                return PlatformTable.ToPlatformTable(packet.Data, ForceDevice.DeviceInfo.Version);
            }
        }

        public void OnBeginMeasuring(DeviceCommand measureCommand, MeasureMode measureMode, bool keepAlive) { }

        public void OnEndMeasuring() { }

        public async Task ZeroCalAsync(int plateIndex)
        {
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.ZeroCal, false, plateIndex, null, nameof(ZeroCalAsync)).ConfigureAwait(false);

                // While a measurement is running, no Ack is awaited after the zero command;
                // otherwise the Ack is read, so the call completes only after the device confirms.
                if (!ForceDevice.IsMeasuring)
                {
                    await ForceDevice.ReadPacketAsync(DeviceCommand.Ack, -1, nameof(ZeroCalAsync));
                }
            }
        }

        public Task ZeroCalChannelAsync(int channelIndex, int plateIndex)
        {
            // Returns a faulted task rather than throwing, so the CommandFailedException surfaces
            // when the caller awaits.
            return Task.FromException(new CommandFailedException("Per-channel zeroing not available"));
        }

        public async Task<PowerStatus> GetPowerStatusAsync(int plateIndex, IList<DischargeCurve> dischargeCurves)
        {
            // Devices without the feature get null without any command being sent.
            if (!SupportsFeature(DeviceFeature.GetPowerStatus))
            {
                return null;
            }

            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.GetPowerStatus, plateIndex, null, nameof(GetPowerStatusAsync)).ConfigureAwait(false);
                var packet = await ForceDevice.ReadPacketAsync(DeviceCommand.AnsPowerStatus, -1, nameof(GetPowerStatusAsync)).ConfigureAwait(false);
                var powerStatus = packet.Data.ToPowerStatus(0);

                // The level derived from the curve replaces BatteryLevel only when a curve exists
                // for this plate and yields a value. For example, plateIndex 2 with two curves
                // skips the lookup and leaves BatteryLevel as decoded from the packet.
                if (dischargeCurves != null && plateIndex < dischargeCurves.Count)
                {
                    var batteryLevel = dischargeCurves[plateIndex]?.FindBatteryLevel(powerStatus.BatteryVoltage);
                    if (batteryLevel != null)
                    {
                        powerStatus.BatteryLevel = batteryLevel;
                    }
                }

                return powerStatus;
            }
        }

        public async Task FlashPowerLEDAsync(int plateIndex, byte data)
        {
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.FlashPwrLED, plateIndex, new byte[] { data }, nameof(FlashPowerLEDAsync)).ConfigureAwait(false);
                await ForceDevice.ReadPacketAsync(DeviceCommand.Ack, -1, nameof(FlashPowerLEDAsync)).ConfigureAwait(false);
            }
        }

        public async Task KeepTestAliveAsync()
        {
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                // Keep-alive sends its command without reading an answer, and StopMeasuringAsync
                // below does the same.
                await ForceDevice.SendCommandAsync(DeviceCommand.KeepTestAlive, false, 0, null, nameof(KeepTestAliveAsync)).ConfigureAwait(false);
            }
        }

        public async Task StopMeasuringAsync(bool isRetry)
        {
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.Stop, false, 0, null, nameof(StopMeasuringAsync)).ConfigureAwait(false);
            }
        }

        public bool IsStopped(DeviceCommand deviceCommand)
        {
            return deviceCommand == DeviceCommand.Stopped;
        }

        public bool IsIgnore(DeviceCommand deviceCommand)
        {
            return deviceCommand == DeviceCommand.Ack;
        }

        public async Task RestartDeviceAsync()
        {
            using (await ForceDevice.LockCommandAsync().ConfigureAwait(false))
            {
                await ForceDevice.SendCommandAsync(DeviceCommand.RestartDevice, null, nameof(RestartDeviceAsync)).ConfigureAwait(false);
                // The connection is closed right after the restart command is sent, while the lock
                // is still held; no answer is read.
                await ForceDevice.CloseAsync().ConfigureAwait(false);
            }
        }
    }
}
