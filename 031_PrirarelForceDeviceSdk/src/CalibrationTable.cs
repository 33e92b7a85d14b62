/*
 * Converts between a list of calibration points and a packed byte array of up to ten 4-byte
 * records. Each record is an unsigned 16-bit ADC reading followed by a signed 16-bit force value,
 * in BitConverter's host byte order. Both directions reject more than MAX_POINTS entries, so a
 * table read from bytes can be written back unchanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Prirarel.ForceDevice.Sdk
{
    public class CalibrationPoint
    {
        public ushort ADCValue { get; set; }

        public short ForceValue { get; set; }

        /// <summary>
        /// Derived from the two stored values, so it is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsZero => (ADCValue == 0) && (ForceValue == 0);

        public CalibrationPoint()
        {
        }

        public CalibrationPoint(ushort adcValue, short forceValue)
        {
            this.ADCValue = adcValue;
            this.ForceValue = forceValue;
        }
    }

    public static class CalibrationTable
    {
        public const int MAX_POINTS = 10;
        public static List<CalibrationPoint> ToCalibrationTable(this byte[] data)
        {
            // E.g. 44 bytes would be eleven points and throws, while 42 bytes passes this check
            // but fails the multiple-of-four test; an empty array gives an empty list.
            if (data.Length > 4 * MAX_POINTS)
            {
                throw new ArgumentException($"Calibration table exceeds maximum {MAX_POINTS} points");
            }
            if ((data.Length % 4) != 0)
            {
                throw new ArgumentException($"Calibration table is incomplete");
            }
            List<CalibrationPoint> result = new List<CalibrationPoint>();
            for (int i = 0; i < data.Length;)
            {
                // Each step reads the ADC value at i and the force value at i + 2.
                result.Add(new CalibrationPoint(BitConverter.ToUInt16(data, i), BitConverter.ToInt16(data, i + 2)));
                i += 4;
            }
            return result;
        }


        /// <summary>
        /// An empty list produces an empty array, and each point adds exactly four bytes in the
        /// same order ToCalibrationTable reads them.
        /// </summary>
        public static byte[] ToDataPacket(this List<CalibrationPoint> table)
        {
            if (table.Count > MAX_POINTS)
            {
                throw new ArgumentException($"Calibration table exceeds maximum {MAX_POINTS} points");
            }

            List<byte> data = new List<byte>();
            foreach (var p in table)
            {
                data.AddRange(BitConverter.GetBytes(p.ADCValue));
                data.AddRange(BitConverter.GetBytes(p.ForceValue));
            }
            return data.ToArray();
        }
    }
}
