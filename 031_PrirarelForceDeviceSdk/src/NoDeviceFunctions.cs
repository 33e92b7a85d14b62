/*
 * Null-object device functions for device types without dedicated rules, where every member
 * completes immediately without touching any device. No feature is supported, the platform table
 * is empty and power status is null. No packet is treated as a stop or as ignorable. One shared
 * instance is exposed through Instance, and the private constructor keeps other code from creating
 * more.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Sdk
{
    internal class NoDeviceFunctions : IDeviceFunctions
    {
        /// <summary>
        /// The class holds no state, so one instance serves every caller.
        /// </summary>
        public static IDeviceFunctions Instance { get; } = new NoDeviceFunctions();

        public int DefaultReadPacketRetryCount { get { return 0; } }
        public int CalibrateClearTimeoutMS { get { return -1; } }
        public int CalibratePointTimeoutMS { get { return -1; } }
        public int KeepAliveIntervalMS { get { return 60000; } }

        private NoDeviceFunctions() { }

        public bool SupportsFeature(DeviceFeature feature)
        {
            return false;
        }

        public Task<byte> GetForceFrameDeviceTypeAsync()
        {
            return Task.FromResult((byte)0);
        }

        public Task<List<PlateDetails>> GetPlatformTableAsync()
        {
            // A new empty list is returned on each call, so callers never share the same list
            // object.
            return Task.FromResult(new List<PlateDetails>());
        }

        public void OnBeginMeasuring(DeviceCommand measureCommand, MeasureMode measureMode, bool keepAlive) { }

        public void OnEndMeasuring() { }

        public Task ZeroCalAsync(int plateIndex)
        {
            return Task.CompletedTask;
        }

        public Task ZeroCalChannelAsync(int channelIndex, int plateIndex)
        {
            return Task.CompletedTask;
        }

        public Task<PowerStatus> GetPowerStatusAsync(int plateIndex, IList<DischargeCurve> dischargeCurves)
        {
            // Callers get null, the same value BaseDeviceFunctions returns when GetPowerStatus is
            // unsupported.
            return Task.FromResult<PowerStatus>(null);
        }

        public Task FlashPowerLEDAsync(int plateIndex, byte data)
        {
            return Task.CompletedTask;
        }

        public Task KeepTestAliveAsync()
        {
            return Task.CompletedTask;
        }

        public Task StopMeasuringAsync(bool isRetry)
        {
            return Task.CompletedTask;
        }

        public bool IsStopped(DeviceCommand deviceCommand)
        {
            // Never reports a stop, whatever the command.
            return false;
        }

        public bool IsIgnore(DeviceCommand deviceCommand)
        {
            return false;
        }

        public Task RestartDeviceAsync()
        {
            return Task.CompletedTask;
        }

        public Task SetTestAsync(string title, string subtitle)
        {
            return Task.CompletedTask;
        }

        public Task SetDisplayUnitsAsync(DisplayUnits units)
        {
            return Task.CompletedTask;
        }
    }
}
