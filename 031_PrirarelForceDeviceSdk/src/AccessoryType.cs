/*
 * Decodes a four-byte accessory descriptor into id, class, month and year bytes, and formats it
 * for display. The descriptor can come from a 32-bit event value or from a byte array at an
 * offset. Both paths read byte 0 as the id and byte 3 as the year. FromEventInfo takes its bytes
 * from BitConverter in the host's byte order. The year and month bytes go through ToIntFromBCD and
 * are then clamped into a first-of-month date between 2000 and 2099.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class AccessoryType
    {
        public const int NUM_DATA_BYTES = 4;
        
        public byte YearOfManufacture { get; set; }

        public byte MonthOfManufacture { get; set; }

        public byte AccessoryClass { get; set; }

        public byte AccessoryId { get; set; }

        public override string ToString()
        {
            // The date is only formatted for a valid accessory, so ids 0 and 0xFF print the
            // no-accessory text.
            return (!this.IsValid())
                   ? "No accessory connected"
                   : $"Accessory {this.AccessoryId}, Class {this.AccessoryClass}, Manufactured {this.DateOfManufacture().ToString("MM/yyyy")}";
        }

        public static AccessoryType FromEventInfo(uint eventInfo)
        {
            // On a little-endian host 0x24061203 splits into bytes 03, 12, 06, 24, giving id 0x03,
            // class 0x12, month byte 0x06 and year byte 0x24.
            byte[] eventInfoData = BitConverter.GetBytes(eventInfo);
            return new AccessoryType
            {
                YearOfManufacture = eventInfoData[3],
                MonthOfManufacture = eventInfoData[2],
                AccessoryClass = eventInfoData[1],
                AccessoryId = eventInfoData[0]
            };
        }
    }

    public static class AccessoryTypeExtensions
    {
        internal static AccessoryType ToAccessoryType(this byte[] data, int index = 0)
        {
            // Four bytes are needed from index, e.g. a 6-byte array with index 3 needs 7 bytes and
            // throws.
            if (data.Length < index + AccessoryType.NUM_DATA_BYTES)
            {
                throw new ArgumentException("Accessory type data is incomplete");
            }
            return new AccessoryType
            {
                YearOfManufacture = data[index + 3],
                MonthOfManufacture = data[index + 2],
                AccessoryClass = data[index + 1],
                AccessoryId = data[index + 0]
            };
        }

        public static bool IsValid(this AccessoryType accessoryType)
        {
            // Both 0 and 0xFF count as no accessory.
            return accessoryType.AccessoryId != 0 && accessoryType.AccessoryId != 0xFF;
        }

        public static DateTime DateOfManufacture(this AccessoryType accessoryType)
        {
            try
            {
                int year = accessoryType.YearOfManufacture.ToIntFromBCD();
                int month = accessoryType.MonthOfManufacture.ToIntFromBCD();
                // Clamping keeps the DateTime arguments in range: year 0 to 99 maps to 2000 to
                // 2099 and month is forced into 1 to 12, with the day fixed at 1.
                year = year < 0 ? 0 : year > 99 ? 99 : year;
                month = month < 1 ? 1 : month > 12 ? 12 : month;
                return new DateTime(2000 + year, month, 1);
            }
            catch (Exception )
            {
                // Any failure, including from the BCD conversion, yields January 2000 instead of
                // throwing.
                return new DateTime(2000, 1, 1);
            }
        }
    }
}
