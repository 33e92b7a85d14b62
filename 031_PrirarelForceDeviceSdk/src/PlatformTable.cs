using System;
using System.Collections.Generic;
using System.Linq;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Support functions to process the plate details data
    /// </summary>
    public static class PlatformTable
    {
        /// <summary>
        /// Maximum number of plates supported
        /// </summary>
        public const int MAX_PLATES = 4;
        /// <summary>
        /// Before FW0R5, LorreTra firmware used a fixed per-plate size: FW0R4 uses 23 bytes and
        /// older versions use 19.
        /// </summary>
        private const int FW0R3_DETAILS_BYTES = 19;
        private const int FW0R4_DETAILS_BYTES = 23;
        /// <summary>
        /// The byte thresholds below are cumulative offsets. Each optional field block is read only
        /// when the per-plate size reaches its end.
        /// </summary>
        private const int MIN_DETAILS_BYTES = 19;
        private const int MIN_PLATEDIMENSIONS_BYTES = 23;
        private const int MIN_VERSIONINFO_BYTES = 27;
        private const int MIN_ACCESSORY_BYTES = 35;
        private const int MIN_LOCKSTATE_BYTES = 36;
        private const int MIN_HOTPCOUNTER_BYTES = 40;
        private const int MIN_CHANNEL_BYTES = 41;

        static readonly VersionNumber FW0R4 = VersionNumber.Parse("FW0R4");
        static readonly VersionNumber FW0R5 = VersionNumber.Parse("FW0R5");

        /// <summary>
        /// Convert the raw byte array in the Device details data structure into the details of a single plate
        /// </summary>
        public static PlateDetails ToPlateDetails(this byte[] data, int index, int bytesPerPlate, DeviceVersion deviceVersion)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (bytesPerPlate < MIN_DETAILS_BYTES)
                throw new ArgumentException("Insufficient data in plate details", "data");
            if (data.Length < index + bytesPerPlate)
                throw new ArgumentException("Insufficient data for plate details", "data");

            var plate = new PlateDetails
            {
                SerialNumber = SerialNumber.ToString(data, index, deviceVersion?.DeviceType.UsesBCDEncodedSerialNumber() ?? true),
                UniqueId = BitConverter.ToUInt64(data, index + 4),
                PlateCaps = BitConverter.ToUInt32(data, index + 12),
                PlateIndex = data[index + 16],
                PlateMode = (PlateMode)data[index + 17],
                PlateType = (PlateType)data[index + 18]
            };
            if (bytesPerPlate >= MIN_PLATEDIMENSIONS_BYTES)
            {
                plate.PlateLength = BitConverter.ToUInt16(data, index + 19);
                plate.PlateWidth = BitConverter.ToUInt16(data, index + 21);
            }
            if (bytesPerPlate >= MIN_VERSIONINFO_BYTES)
            {
                plate.HWVersion = data[index + 23];
                // Bit 7 of the bootloader and Bluetooth bytes is an "updatable" flag. The low 7
                // bits hold the version.
                plate.FWVersionBootloader = (byte)(data[index + 24] & 0x7F);
                plate.FWVersion = data[index + 25];
                plate.FWVersionBluetooth = (byte)(data[index + 26] & 0x7F);
                plate.IsBootloaderUpdatable = (data[index + 24] & 0x80) != 0;
                plate.IsBluetoothUpdatable = (data[index + 26] & 0x80) != 0;
            }
            if (bytesPerPlate >= MIN_ACCESSORY_BYTES)
            {
                bool usesAccessories = deviceVersion?.DeviceType.UsesAccessories() ?? false;
                AccessoryType leftAccessoryType = AccessoryTypeExtensions.ToAccessoryType(data, index + MIN_VERSIONINFO_BYTES);
                AccessoryType rightAccessoryType = AccessoryTypeExtensions.ToAccessoryType(data, index + MIN_VERSIONINFO_BYTES + 4);
                // Accessories are kept when the device type uses them, or when either decoded
                // accessory is valid. Otherwise both sides stay at their defaults.
                if (usesAccessories || leftAccessoryType.IsValid() || rightAccessoryType.IsValid())
                {
                    plate.AccessoryTypeLeft = leftAccessoryType;
                    plate.AccessoryTypeRight = rightAccessoryType;
                }
            }
            // Byte 36 is the lock state and bytes 36 to 39 are the hotp counter, so the channel is
            // the single byte at offset 40.
            if (bytesPerPlate >= MIN_CHANNEL_BYTES && deviceVersion != null && deviceVersion.DeviceType.UsesPlatformTableChannel())
            {
                plate.Channel = data[index + MIN_HOTPCOUNTER_BYTES];
            }
            return plate;
        }

        /// <summary>
        /// Convert the raw byte array in the DeviceDetails.Platform data structure into a managed list of plate details
        /// </summary>
        public static List<PlateDetails> ToPlatformTable(this byte[] data, DeviceVersion deviceVersion)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (data.Length < 1)
                throw new ArgumentException("Insufficient data for platform table");

            int plateCount = data[0];
            if (plateCount < 1 || plateCount > MAX_PLATES)
                throw new ArgumentException($"Platform table plate count must be between 1 and {MAX_PLATES} plates");

            DeviceType deviceType = deviceVersion?.DeviceType ?? DeviceType.None;
            VersionNumber fwVersion = deviceVersion?.FirmwareVersion ?? default(VersionNumber);

            // Newer or unknown firmware divides the data evenly. For example, 1 count byte plus 2
            // plates of 41 bytes gives 83 bytes in total and 41 bytes per plate.
            int plateDetailBytes = deviceType != DeviceType.LorreTra || !fwVersion.IsSet || fwVersion >= FW0R5
                ? (data.Length - 1) / plateCount
                : fwVersion == FW0R4 ? FW0R4_DETAILS_BYTES : FW0R3_DETAILS_BYTES;

            if (plateDetailBytes < FW0R3_DETAILS_BYTES)
                throw new ArgumentException($"Insufficient data in platform table for reported {plateCount} plates");
            // This matters only for the fixed sizes used by older LorreTra firmware, because an
            // even division always fits.
            if (plateCount * plateDetailBytes > data.Length - 1)
                throw new ArgumentException($"Insufficient data in platform table for reported {plateCount} plates at {plateDetailBytes} bytes per plate ");

            var plateTable = new List<PlateDetails>();
            for (int n = 0; n < plateCount; n++)
            {
                var plateDetails = data.ToPlateDetails(1 + n * plateDetailBytes, plateDetailBytes, deviceVersion);
                // Mock device may not have version info in platform table, use DeviceGetVersion response
                if (n == 0 && deviceVersion != null)
                {
                    if (plateDetails.HWVersion == 0)
                        plateDetails.HWVersion = deviceVersion.HardwareVersion.ToVersionByte();
                    if (plateDetails.FWVersion == 0)
                        plateDetails.FWVersion = deviceVersion.FirmwareVersion.ToVersionByte();
                }
                plateTable.Add(plateDetails);
            }
            return plateTable;
        }

        /// <summary>
        /// Determine whether this plate table contains all of the plates represented in the first entry's PlateMode
        /// </summary>
        /// <param name="table">Platform table read from a Prirarel device</param>
        /// <returns>True when all plates in the table are represented</returns>
        public static bool IsComplete(this List<PlateDetails> table)
        {
            // A Primary plate stands alone. A PrimaryWithSecondaries table is complete only when
            // its last entry is FinalSecondary.
            return table?.Count > 0
                && (table[0].PlateMode == PlateMode.PrimaryOnly || (table[0].PlateMode == PlateMode.PrimaryWithSecondaries && table[table.Count - 1].PlateMode == PlateMode.FinalSecondary));
        }

        /// <summary>
        /// Simplify a list of full detail plates back to the raw data packet format used in load/save files
        /// </summary>
        public static byte[] ToDataPacket(this List<PlateDetails> table, bool includeExtendedItems = false)
        {
            if (table.Count > MAX_PLATES)
                throw new ArgumentException($"Platform table exceeds maximum {MAX_PLATES} plates");

            var dataPacket = new List<byte> { (byte)table.Count };
            for (int n = 0; n < table.Count; n++)
            {
                var plateDetails = table[n];
                // Serial numbers are always written as BCD, so a serial number longer than 4
                // characters throws.
                dataPacket.AddRange(SerialNumber.GetBytes(plateDetails.SerialNumber, true));
                dataPacket.AddRange(BitConverter.GetBytes(plateDetails.UniqueId));
                dataPacket.AddRange(BitConverter.GetBytes(plateDetails.PlateCaps));
                // Plates are renumbered by list position, and any stored PlateIndex is ignored.
                dataPacket.Add((byte)n);
                dataPacket.Add((byte)plateDetails.PlateMode);
                dataPacket.Add((byte)plateDetails.PlateType);
                if (includeExtendedItems)
                {
                    dataPacket.AddRange(BitConverter.GetBytes(plateDetails.PlateLength));
                    dataPacket.AddRange(BitConverter.GetBytes(plateDetails.PlateWidth));
                    dataPacket.Add(plateDetails.HWVersion);
                    dataPacket.Add(plateDetails.FWVersionBootloader);
                    dataPacket.Add(plateDetails.FWVersion);
                    dataPacket.Add(plateDetails.FWVersionBluetooth);
                }
            }
            return dataPacket.ToArray();
        }

        /// <summary>
        /// Determine the device firmware version from the processed platform table
        /// </summary>
        public static VersionNumber MinFirmwareVersion(this List<PlateDetails> table)
        {
            // An empty table gives VersionNumber.Zero.
            return table.OrderBy(p => p.FWVersion).FirstOrDefault()?.FirmwareVersion ?? VersionNumber.Zero;
        }
    }
}
