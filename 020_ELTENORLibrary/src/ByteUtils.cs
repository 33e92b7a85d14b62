using System;

namespace ELTENOR.Library
{
    /// <summary>
    /// Utility functions for byte arrays
    /// </summary>
    public static class ByteUtils
    {
        /// <summary>
        /// Convert an integer value into a BCD byte, using the lowest two
        /// digits only
        /// </summary>
        /// <param name="value">
        /// Integer
        /// </param>
        /// <returns>
        /// Byte
        /// </returns>
        public static byte ToBCDByte<T>(T value)
        {
            // Convert.ToUInt16 throws OverflowException for values below 0 or above 65535. Only
            // the last two decimal digits survive: 1234 gives 0x34.
            var intValue = Convert.ToUInt16(value);
            var d10 = intValue / 10; // No rounding
            var d1 = intValue - (d10 * 10);
            d10 = d10 % 10;
            return (byte)((d10 << 4) | d1);
        }
    }
}
