/*
 * Defines an exception hierarchy rooted at ForceDeviceException, which derives from
 * System.Exception; three subclasses each repeat its three constructors, forwarding arguments
 * unchanged to the base, so catching ForceDeviceException also catches them all.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class ForceDeviceException : Exception
    {
        public ForceDeviceException()
        {

        }

        public ForceDeviceException(string message) : base(message)
        {

        }

        /// <summary>
        /// Passing innerException sets the standard InnerException property, keeping the wrapped
        /// error available to callers.
        /// </summary>
        public ForceDeviceException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }

    /// <summary>
    /// Adds no members; the subclasses differ only by type, letting a catch clause pick one out
    /// from the others.
    /// </summary>
    public class DeviceNotFoundException : ForceDeviceException
    {
        public DeviceNotFoundException()
        {

        }

        public DeviceNotFoundException(string message) : base(message)
        {

        }

        public DeviceNotFoundException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }

    public class DeviceIOException : ForceDeviceException
    {
        public DeviceIOException()
        {

        }

        public DeviceIOException(string message) : base(message)
        {

        }

        public DeviceIOException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }

    public class DeviceRestartException : ForceDeviceException
    {
        public DeviceRestartException()
        {

        }

        public DeviceRestartException(string message) : base(message)
        {

        }

        public DeviceRestartException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
