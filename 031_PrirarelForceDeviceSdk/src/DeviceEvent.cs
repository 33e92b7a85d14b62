/*
 * Reads a six-byte device event from a byte array at an offset: a 16-bit event type followed by
 * 32-bit event info, both in host byte order.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceEvent
    {
        public const int NUM_DATA_BYTES = 6;

        public DeviceEventType EventType { get; set; }
        public UInt32 EventInfo { get; set; }
    }

    internal static class DeviceEventExtensions
    {
        public static DeviceEvent ToDeviceEvent(this byte[] data, int index = 0)
        {
            // Needs index + 6 bytes; the type value is cast to the enum without checking it is
            // defined.
            if (data.Length < index + DeviceEvent.NUM_DATA_BYTES)
            {
                throw new ArgumentException("Device event data is incomplete");
            }
            return new DeviceEvent
            {
                EventType = (DeviceEventType)BitConverter.ToUInt16(data, index),
                EventInfo = BitConverter.ToUInt32(data, index + 2)
            };
        }
    }
}
