/*
 * Exception types for device failures, all built on ForceDeviceException.
 * NackDevicePacketException derives from DevicePacketException, so a handler that catches
 * DevicePacketException also catches NACKs.
 */
namespace Prirarel.ForceDevice.Sdk
{
    public class CommandFailedException : ForceDeviceException
    {
        public CommandFailedException() : base() { }

        public CommandFailedException(string message) : base(message) { }
    }

    public class DeviceConfigException : ForceDeviceException
    {
        public DeviceConfigException() : base() { }

        public DeviceConfigException(string message) : base(message) { }
    }

    public class DevicePacketException : ForceDeviceException
    {
        public DevicePacketException() : base() { }

        public DevicePacketException(string message) : base(message) { }
    }

    public class NackDevicePacketException : DevicePacketException
    {
        /// <summary>
        /// The code reported with a NACK. It is 0 when a constructor is called without one.
        /// </summary>
        public ushort ErrorCode { get; private set; }

        public NackDevicePacketException(ushort errorCode = 0) : base()
        {
            ErrorCode = errorCode;
        }

        public NackDevicePacketException(string message, ushort errorCode = 0) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
