/*
 * Converts unsigned integers to and from little-endian byte arrays with shifts, so the least
 * significant byte comes first on any machine.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Little-endian conversions that do not depend on the machine's byte order.
    /// </summary>
    public static class LitteEndian
    {
        public static byte[] GetBytes(uint value) => new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };

        public static byte[] GetBytes(ushort value) => new[] { (byte)value, (byte)(value >> 8) };

        public static uint ToUInt32(byte[] data, int index)
        {
            if (data.Length < index + 4)
                throw new ArgumentException("Insufficient data for a 32 bit value", nameof(data));
            // For example, bytes 78 56 34 12 (hex) give 0x12345678. The uint cast turns a high
            // fourth byte's negative int back into bit 31.
            return (uint)(data[index] | (data[index + 1] << 8) | (data[index + 2] << 16) | (data[index + 3] << 24));
        }
    }
}
