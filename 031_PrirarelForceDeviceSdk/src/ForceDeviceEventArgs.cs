/*
 * Carries data for device events: connected boot and force devices, discovered device properties,
 * raised device events, measuring-state changes and sample errors. Each class stores the values
 * passed to its constructor. Those values have private setters, with one exception:
 * CancelConnection on DeviceDiscoveredEventArgs, which a handler can set.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class BootDeviceConnectedEventArgs : EventArgs
    {
        public IBootDevice Device { get; private set; }

        public BootDeviceConnectedEventArgs(IBootDevice device)
        {
            this.Device = device;
        }
    }

    public class DeviceConnectedEventArgs : EventArgs
    {
        public IForceDevice Device { get; private set; }

        public DeviceConnectedEventArgs(IForceDevice device)
        {
            this.Device = device;
        }
    }

    public class DeviceDiscoveredEventArgs : EventArgs
    {
        public IDeviceProperties DeviceProperties { get; private set; }

        /// <summary>
        /// Starts false. It is the only member here that a handler can write, so it can hand a
        /// decision back to whoever raised the event.
        /// </summary>
        public bool CancelConnection { get; set; }

        public DeviceDiscoveredEventArgs(IDeviceProperties deviceProperties)
        {
            this.DeviceProperties = deviceProperties;
        }
    }

    public class DeviceEventEventArgs : EventArgs
    {
        public DeviceEvent DeviceEvent { get; private set; }

        public DeviceEventEventArgs(DeviceEvent deviceEvent)
        {
            this.DeviceEvent = deviceEvent;
        }
    }

    public class DeviceMeasuringEventArgs : EventArgs
    {
        public bool IsMeasuring { get; private set; }

        public DeviceMeasuringEventArgs(bool isMeasuring)
        {
            this.IsMeasuring = isMeasuring;
        }
    }

    public class DeviceSampleErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; private set; }
        public Exception ErrorException { get; private set; }

        /// <summary>
        /// With the optional exception left out, ErrorException stays null and only the message
        /// carries the error.
        /// </summary>
        public DeviceSampleErrorEventArgs(string errMsg, Exception errException = null)
        {
            ErrorMessage = errMsg;
            ErrorException = errException;
        }

        /// <summary>
        /// Takes its message from the exception itself, so passing null throws
        /// NullReferenceException when Message is read.
        /// </summary>
        public DeviceSampleErrorEventArgs(Exception errException)
        {
            ErrorMessage = errException.Message;
            ErrorException = errException;
        }
    }
}
