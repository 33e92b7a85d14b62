/*
 * Makes a force device the head of a filter chain by passing event subscriptions straight through
 * to the device, so handlers are attached to the device itself and get whatever sender it
 * supplies. It reports itself non-disposable and its Dispose does nothing, so disposing a chain
 * that wraps it leaves the device alone.
 */
namespace Prirarel.ForceDevice.Sdk.Filters
{
    using System;
    using Prirarel.ForceDevice.Core;

    public class ForceDeviceSampleFilter : IDeviceSampleFilter
    {
        private readonly IForceDevice forceDevice;

        public event EventHandler<DeviceSamplesReceivedEventArgs> SamplesReceived
        {
            add => forceDevice.SamplesReceived += value;
            remove => forceDevice.SamplesReceived -= value;
        }

        public event EventHandler<DeviceSampleErrorEventArgs> SampleError
        {
            add => forceDevice.SampleError += value;
            remove => forceDevice.SampleError -= value;
        }

        public bool IsDisposable => false;

        public ForceDeviceSampleFilter(IForceDevice forceDevice)
        {
            this.forceDevice = forceDevice ?? throw new ArgumentNullException(nameof(forceDevice));
        }

        public void Dispose()
        {

        }
    }
}
