/*
 * A re-pointable link in a filter chain. Assigning Source detaches from the previous upstream and
 * disposes it if it reports itself disposable. It then subscribes to the new source and re-raises
 * its events with this object as sender. Assigning the same reference does nothing, null just
 * detaches, and Dispose is the same as assigning null.
 */
namespace Prirarel.ForceDevice.Sdk.Filters
{
    using System;
    using Prirarel.ForceDevice.Core;

    public class SettableDeviceSampleFilter : IDeviceSampleFilter
    {
        private IDeviceSampleFilter source;

        public event EventHandler<DeviceSamplesReceivedEventArgs> SamplesReceived;
        public event EventHandler<DeviceSampleErrorEventArgs> SampleError;

        public bool IsDisposable => source != null;

        public IDeviceSampleFilter Source
        {
            get => source;
            set
            {
                if (ReferenceEquals(source, value))
                {
                    return;
                }

                if (source != null)
                {
                    source.SamplesReceived -= Source_SamplesReceived;
                    source.SampleError -= Source_SampleError;

                    // Replacing a source disposes it, so a filter assigned here should not also be
                    // owned elsewhere.
                    if (source.IsDisposable)
                    {
                        source.Dispose();
                    }
                }

                source = value;

                if (source != null)
                {
                    source.SamplesReceived += Source_SamplesReceived;
                    source.SampleError += Source_SampleError;
                }
            }
        }

        private void Source_SamplesReceived(object sender, DeviceSamplesReceivedEventArgs e)
        {
            SamplesReceived?.Invoke(this, e);
        }

        private void Source_SampleError(object sender, DeviceSampleErrorEventArgs e)
        {
            SampleError?.Invoke(this, e);
        }

        public void Dispose()
        {
            Source = null;
        }
    }
}
