/*
 * Keeps two settable filters in step with whichever force device is attached: Source wraps the
 * device's unprocessed samples, and Filter adds a factory-made filter on top only while the device
 * is measuring. Setting ForceDevice moves the Measuring subscription from the old device to the
 * new one and rebuilds both filters, while clearing it or disposing empties them.
 */
using System;
using Prirarel.ForceDevice.Sdk.Filters;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceSampleFilterService : IDeviceSampleFilterService, IDisposable
    {
        private IForceDevice forceDevice;
        private readonly IDeviceSampleFilterFactory deviceFilterFactory;
        private readonly SettableDeviceSampleFilter sourceFilter;
        private readonly SettableDeviceSampleFilter outputFilter;

        /// <inheritdoc />
        public IForceDevice ForceDevice
        {
            get => forceDevice;
            set
            {
                // Assigning the same device again returns early, so the handler is never
                // subscribed twice.
                if (forceDevice == value)
                {
                    return;
                }

                if (forceDevice != null)
                {
                    forceDevice.Measuring -= ForceDevice_Measuring;
                    ClearFilter();
                }

                forceDevice = value;

                if (forceDevice != null)
                {
                    // Filters are built from the device's current measuring state before
                    // subscribing, so they are correct without waiting for the next Measuring
                    // event.
                    UpdateFilter(forceDevice.IsMeasuring);
                    forceDevice.Measuring += ForceDevice_Measuring;
                }
            }
        }

        /// <inheritdoc />
        public IDeviceSampleFilter Source => sourceFilter;

        /// <inheritdoc />
        public IDeviceSampleFilter Filter => outputFilter;

        public DeviceSampleFilterService(IDeviceSampleFilterFactory deviceFilterFactory)
        {
            this.deviceFilterFactory = deviceFilterFactory ?? throw new ArgumentNullException(nameof(deviceFilterFactory));
            sourceFilter = new SettableDeviceSampleFilter();
            outputFilter = new SettableDeviceSampleFilter();
        }

        public void Dispose()
        {
            // Setting ForceDevice to null unsubscribes and empties both filters before they are
            // disposed.
            ForceDevice = null;

            if (outputFilter?.IsDisposable == true)
            {
                outputFilter?.Dispose();
            }

            if (sourceFilter?.IsDisposable == true)
            {
                sourceFilter?.Dispose();
            }
        }

        private void ForceDevice_Measuring(object sender, DeviceMeasuringEventArgs e)
        {
            UpdateFilter(e.IsMeasuring);
        }

        private void UpdateFilter(bool isMeasuring)
        {
            if (ForceDevice == null)
            {
                ClearFilter();
                return;
            }

            // One new wrapper per update is shared by Source and Filter, so both read the same
            // device stream.
            var forceDeviceFilter = new ForceDeviceSampleFilter(ForceDevice);
            sourceFilter.Source = forceDeviceFilter;
            // If the factory returns null, Filter falls back to the unfiltered wrapper rather than
            // becoming empty.
            outputFilter.Source = isMeasuring ?
                deviceFilterFactory.CreateFilter(forceDeviceFilter, forceDevice.DeviceInfo.DeviceType) ?? forceDeviceFilter :
                forceDeviceFilter;
        }

        private void ClearFilter()
        {
            sourceFilter.Source = null;
            outputFilter.Source = null;
        }
    }
}
