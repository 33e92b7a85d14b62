using System;

namespace Prirarel.ForceDevice.Sdk.Exceptions
{
    /// <summary>
    /// No reply, or not all of it, arrived within the read timeout.
    /// </summary>
    public class ReadTimeoutException : DeviceIOException
    {
        public ReadTimeoutException() : base() { }

        public ReadTimeoutException(string message) : base(message) { }
    }

    /// <summary>
    /// A well-formed reply of another command than the one expected.
    /// </summary>
    public class UnexpectedDevicePacketException : DevicePacketException
    {
        public UnexpectedDevicePacketException() : base() { }

        public UnexpectedDevicePacketException(string message) : base(message) { }
    }

    /// <summary>
    /// The device's version string names no known device type.
    /// </summary>
    public class UnknownDeviceException : ForceDeviceException
    {
        public UnknownDeviceException() : base() { }

        public UnknownDeviceException(string message) : base(message) { }
    }

    /// <summary>
    /// The device's firmware lacks the feature that was asked for.
    /// </summary>
    public class NotSupportedByFirmwareException : ForceDeviceException
    {
        public NotSupportedByFirmwareException() : base("Feature not supported by device firmware") { }

        public NotSupportedByFirmwareException(string message) : base(message) { }
    }
}
