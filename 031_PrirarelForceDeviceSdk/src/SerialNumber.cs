using System;
using System.Text;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Support functions to manipulate serial numbers
    /// </summary>
    public static class SerialNumber
    {
        /// <summary>
        /// Convert raw data to a string serial number depending on the encoding
        /// </summary>
        /// <param name="data">The raw data containing the serial number</param>
        /// <param name="index">Index into the raw data</param>
        /// <param name="bcdEncoded"><code>true</code> for "BCD Serial number (4digits)", <code>false</code> for "Serial number (uint32)"</param>
        public static string ToString(byte[] data, int index, bool bcdEncoded)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (index < 0 || data.Length < index + 4)
                throw new ArgumentException("Insufficient data for serial number", "data");

            // The BCD path concatenates the decimal value of each byte, so bytes 1, 2, 3, 4
            // produce "1234". The uint path pads to at least 5 digits.
            return bcdEncoded
                ? data[index].ToString() + data[index + 1].ToString() + data[index + 2].ToString() + data[index + 3].ToString()
                : LitteEndian.ToUInt32(data, index).ToString("00000");
        }

        /// <summary>
        /// Convert serialNumber to 4bytes depending on the encoding
        /// </summary>
        /// <param name="serialNumber">Serial number string value. Maximum if 4 characters for BCD encoding</param>
        /// <param name="bcdEncoded"><code>true</code> for "BCD Serial number (4digits)", <code>false</code> for "Serial number (uint32)"</param>
        public static byte[] GetBytes(string serialNumber, bool bcdEncoded)
        {
            if (serialNumber == null)
                throw new ArgumentNullException("serialNumber");

            if (bcdEncoded)
            {
                if (serialNumber.Length > 4)
                    throw new ArgumentException("Serial number exceeds maximum of 4 characters", "serialNumber");

                // Short serial numbers are padded with leading zeros, so "12" becomes the bytes 0,
                // 0, 1, 2.
                var data = Encoding.ASCII.GetBytes(serialNumber.Length < 4 ? serialNumber.PadLeft(4, '0') : serialNumber);
                // Subtracting the ASCII code for '0' turns each digit character into its value.
                // Non-digit characters give values that cannot be read back as digits.
                data[0] -= 48;
                data[1] -= 48;
                data[2] -= 48;
                data[3] -= 48;
                return data;
            }

            // 5 character serial numbers are not supported by BCD encodings.
            if (serialNumber.Length > 5 && serialNumber.StartsWith("0"))
                throw new ArgumentException("Leading zeroes are only supported for 5 digit serial numbers", "serialNumber");

            return LitteEndian.GetBytes(uint.Parse(serialNumber));
        }
    }
}
