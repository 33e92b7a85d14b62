/*
 * Base for chained sample filters. It subscribes to an upstream filter's sample and error events
 * and re-raises them as its own, with this filter as sender. The re-raising goes through virtual
 * hooks that subclasses override to change data before passing it on. Disposal detaches from
 * upstream, runs the subclass hook, then disposes the upstream only if it reports itself
 * disposable, so a chain tears down from the outermost filter inward.
 */
using System;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk.Filters
{
    public class BaseDeviceSampleFilter : IDeviceSampleFilter
    {
        /// <summary>
        /// Set to null by Dispose, so its null state also serves as the disposed flag behind
        /// IsDisposable.
        /// </summary>
        private IDeviceSampleFilter source;

        public bool IsDisposable => source != null;

        public event EventHandler<DeviceSamplesReceivedEventArgs> SamplesReceived;
        public event EventHandler<DeviceSampleErrorEventArgs> SampleError;

        public BaseDeviceSampleFilter(IDeviceSampleFilter source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));

            this.source.SamplesReceived += Source_SamplesReceived;
            this.source.SampleError += Source_SampleError;
        }

        public void Dispose()
        {
            // A second Dispose returns here, so teardown and OnDispose run once.
            if (source == null)
            {
                return;
            }

            source.SamplesReceived -= Source_SamplesReceived;
            source.SampleError -= Source_SampleError;

            OnDispose();

            if (source.IsDisposable)
            {
                source.Dispose();
            }

            source = null;
        }

        private void Source_SamplesReceived(object sender, DeviceSamplesReceivedEventArgs e)
        {
            OnSamplesReceived(e);
        }

        private void Source_SampleError(object sender, DeviceSampleErrorEventArgs e)
        {
            OnSampleError(e);
        }

        protected virtual void OnDispose()
        {

        }

        protected virtual void OnSamplesReceived(DeviceSamplesReceivedEventArgs e)
        {
            SamplesReceived?.Invoke(this, e);
        }

        protected virtual void OnSampleError(DeviceSampleErrorEventArgs e)
        {
            SampleError?.Invoke(this, e);
        }
    }
}
