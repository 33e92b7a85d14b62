using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;

namespace ELTENOR.Library
{
    /// <summary>
    /// Utilities for byte array manipulation
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Copy from one byte array to another
        /// </summary>
        /// <param name="byteArray">
        /// Destination byte array
        /// </param>
        /// <param name="fromArray">
        /// Source byte array
        /// </param>
        /// <param name="toIndex">
        /// Destination index
        /// </param>
        /// <param name="fromIndex">
        /// Source index
        /// </param>
        /// <param name="count">
        /// Byte count
        /// </param>
        public static void Append(
            this byte[] byteArray, byte[] fromArray, int toIndex, int fromIndex,
            int count)
        {
            // Copies forward one byte at a time with no range check. An index out of range throws
            // IndexOutOfRangeException after the earlier bytes are written. When both arrays are
            // the same and the ranges overlap with toIndex above fromIndex, bytes already written
            // are read again. A count of zero or less copies nothing.
            for (var index = 0; index < count; index++)
            {
                byteArray[toIndex + index] = fromArray[fromIndex + index];
            }
        }

        /// <summary>
        /// Copy from one byte array to another
        /// </summary>
        /// <param name="byteArray">
        /// Destination byte array
        /// </param>
        /// <param name="fromArray">
        /// Source byte array
        /// </param>
        /// <param name="toIndex">
        /// Destination index
        /// </param>
        /// <param name="fromIndex">
        /// Source index
        /// </param>
        /// <param name="count">
        /// Byte count
        /// </param>
        public static void Append(
            this byte[] byteArray, IList<byte> fromArray, int toIndex,
            int fromIndex, int count)
        {
            // Follows the same rules as the array overload.
            for (var index = 0; index < count; index++)
            {
                byteArray[toIndex + index] = fromArray[fromIndex + index];
            }
        }

        /// <summary>
        /// Create a new byte array and copy part of the data into it
        /// (slice an array)
        /// </summary>
        /// <param name="byteArray">
        /// Source array
        /// </param>
        /// <param name="startIndex">
        /// Data index
        /// </param>
        /// <param name="length">
        /// Data length
        /// </param>
        /// <returns>
        /// Destination array
        /// </returns>
        public static byte[] Slice(this byte[] byteArray, int startIndex,
            int length)
        {
            // Only the upper bound is checked here; a negative startIndex or length is rejected by
            // the allocation or by Array.Copy. Example: from a 10-byte array, startIndex 2 with
            // length 8 is allowed, and length 9 throws.
            if ((startIndex + length) > byteArray.Length)
            {
                throw new ArgumentException(
                    "Slice index/count exceeds size of source array");
            }
            var newArray = new byte[length];
            Array.Copy(byteArray, startIndex, newArray, 0, length);
            return newArray;
        }

        /// <summary>
        /// Create a new byte array and copy the data from an index to the
        /// end into it
        /// </summary>
        /// <param name="byteArray">
        /// Source array
        /// </param>
        /// <param name="startIndex">
        /// Data index
        /// </param>
        /// <returns>
        /// Destination array
        /// </returns>
        public static byte[] Slice(this byte[] byteArray, int startIndex)
        {
            // A startIndex equal to Length throws, so an empty tail is never returned. A negative
            // startIndex is rejected by Array.Copy.
            if (startIndex >= byteArray.Length)
            {
                throw new ArgumentException(
                    "Slice index exceeds size of source array");
            }
            var newLength = byteArray.Length - startIndex;
            var newArray = new byte[newLength];
            Array.Copy(byteArray, startIndex, newArray, 0, newLength);
            return newArray;
        }

        /// <summary>
        /// To copy a byte array
        /// </summary>
        /// <param name="byteArray">
        /// Source array
        /// </param>
        /// <returns>
        /// Destination array
        /// </returns>
        public static byte[] Copy(this byte[] byteArray)
        {
            var newArray = new byte[byteArray.Length];
            Array.Copy(byteArray, 0, newArray, 0, byteArray.Length);
            return newArray;
        }

        /// <summary>
        /// Convert the byte array to an array of hex strings
        /// </summary>
        /// <param name="byteArray">
        /// Byte array
        /// </param>
        /// <returns>
        /// Array of string
        /// </returns>
        public static string[] ToHexStringArray(this byte[] byteArray)
        {
            var hexStringArray = new List<string>();
            foreach (var byteVal in byteArray)
            {
                // Two uppercase hex digits per byte, so {0x0A, 0xFF} with separator "-" becomes
                // "0A-FF".
                hexStringArray.Add(byteVal.ToString("X2"));
            }
            return hexStringArray.ToArray();
        }

        /// <summary>
        /// Convert the byte array to a hex string, with optional separator
        /// </summary>
        /// <param name="byteArray">
        /// Byte array
        /// </param>
        /// <param name="separator">
        /// Optional separator inserted between elements
        /// </param>
        /// <returns>
        /// string
        /// </returns>
        public static string ToHexString(this byte[] byteArray,
            string separator = "")
        {
            var hexStringArray = byteArray.ToHexStringArray();
            return String.Join(separator, hexStringArray);
        }

        /// <summary>
        /// Convert the byte array to an ASCII string
        /// </summary>
        /// <param name="byteArray">
        /// Byte array
        /// </param>
        /// <returns>
        /// string
        /// </returns>
        public static string ToASCIIString(this byte[] byteArray)
        {
            var asciiString = "";
            for (var index = 0; index < byteArray.Length; index++)
            {
                // Each byte becomes the char with the same code, 0 to 255, with no check that it
                // is ASCII.
                asciiString += ((char)byteArray[index]).ToString();
            }
            return asciiString;
        }

        /// <summary>
        /// Convert the byte array to an ASCII string
        /// </summary>
        /// <param name="byteArray">
        /// Byte array
        /// </param>
        /// <param name="ctrlChar">
        /// Characters below ' ' are replaced by this, use 0 to skip them
        /// </param>
        /// <returns>
        /// string
        /// </returns>
        public static string ToASCIIString(this byte[] byteArray, char ctrlChar)
        {
            var asciiString = "";
            for (var index = 0; index < byteArray.Length; index++)
            {
                var ch = (char)byteArray[index];
                // Char.IsControl is true for 0x00-0x1F and 0x7F-0x9F, so DEL and bytes 0x80-0x9F
                // are replaced too, not only those below ' '.
                if (Char.IsControl(ch))
                {
                    ch = ctrlChar;
                }
                // A ctrlChar of 0 drops control characters.
                if (ch != 0)
                {
                    asciiString += ch.ToString();
                }
            }
            return asciiString;
        }

        /// <summary>
        /// Convert a BCD byte to an integer
        /// (lower two digits only)
        /// </summary>
        /// <param name="bcdByte">
        /// BCD value
        /// </param>
        /// <returns>
        /// Integer
        /// </returns>
        public static int ToIntFromBCD(this byte bcdByte)
        {
            // Nibbles are not checked for being 0-9: 0x42 gives 42, but 0x1A gives 20.
            var d10 = ((bcdByte & 0xF0) >> 4) * 10;
            var d1 = (bcdByte & 0x0F);
            return d10 + d1;
        }

        /// <summary>
        /// Convert a BCD byte array to an integer
        /// </summary>
        /// <param name="byteArray">
        /// BCD value
        /// </param>
        /// <param name="index">
        /// Start index
        /// </param>
        /// <param name="count">
        /// Number of bytes to include (max)
        /// </param>
        /// <returns>
        /// Integer
        /// </returns>
        public static int ToIntFromBCD(this byte[] byteArray, int index,
            int count)
        {
            var intVal = 0;
            // The range is clipped to the array end, and an empty range returns 0.
            var endIndex = Math.Min(index + count, byteArray.Length);
            for (var bcdIndex = index; bcdIndex < endIndex; bcdIndex++)
            {
                // Two decimal digits per byte, most significant first, so {0x12, 0x34} gives 1234.
                // Five bytes give ten digits, which can exceed the int range.
                intVal = (intVal * 100) + byteArray[bcdIndex].ToIntFromBCD();
            }
            return intVal;
        }

        /// <summary>
        /// Convert a BCD byte array to an integer
        /// </summary>
        /// <param name="byteArray">
        /// BCD value
        /// </param>
        /// <param name="index">
        /// Start index
        /// </param>
        /// <returns>
        /// Integer
        /// </returns>
        public static int ToIntFromBCD(this byte[] byteArray, int index = 0)
        {
            return byteArray.ToIntFromBCD(index, byteArray.Length - index);
        }

        /// <summary>
        /// Convert a BCD byte array to a signed integer
        /// 0x00 == positive, any other value == negative
        /// </summary>
        /// <param name="byteArray">
        /// BCD value
        /// </param>
        /// <param name="index">
        /// Start index
        /// </param>
        /// <param name="count">
        /// Number of bytes to include (max)
        /// </param>
        /// <returns>
        /// Integer
        /// </returns>
        public static int ToIntFromSignedBCD(this byte[] byteArray, int index,
            int count)
        {
            // An index at or past the end returns 0 rather than throwing.
            if (byteArray.Length <= index)
            {
                return 0;
            }
            // The first byte is the sign and the rest is the magnitude, so {0x01, 0x12, 0x34}
            // gives -1234.
            var intVal = byteArray.ToIntFromBCD(index + 1, count - 1);
            if (byteArray[index] != 0)
            {
                // 0x00 == positive, any other value == negative
                intVal = -intVal;
            }
            return intVal;
        }

        /// <summary>
        /// Convert a BCD byte array to a signed integer
        /// 0x00 == positive, any other value == negative
        /// </summary>
        /// <param name="byteArray">
        /// BCD value
        /// </param>
        /// <param name="index">
        /// Start index
        /// </param>
        /// <returns>
        /// Integer
        /// </returns>
        public static int ToIntFromSignedBCD(this byte[] byteArray, int index = 0)
        {
            return byteArray.ToIntFromSignedBCD(index, byteArray.Length - index);
        }
    }
}
