namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Manufacturer data of a BLE advert (company id 0x55AA), one byte each in the order of
    /// <see cref="IManufacturerData"/>: plate type, hardware version, firmware version, plate
    /// count and device mode. Versions are version bytes (major in the upper nibble).
    /// </summary>
    public class ManufacturerDataBLE : IManufacturerData
    {
        public const int NUM_DATA_BYTES = 5;

        public PlateType DevicePlateType { get; private set; }
        public VersionNumber HardwareVersion { get; private set; }
        public VersionNumber FirmwareVersion { get; private set; }
        public int PlateCount { get; private set; }
        public DeviceMode DeviceMode { get; private set; }

        /// <summary>
        /// Null when there is no data or too little of it.
        /// </summary>
        public static ManufacturerDataBLE Decode(byte[] data)
        {
            if (data == null || data.Length < NUM_DATA_BYTES)
                return null;

            return new ManufacturerDataBLE
            {
                DevicePlateType = (PlateType)data[0],
                HardwareVersion = data[1].ToVersionNumber("HW"),
                FirmwareVersion = data[2].ToVersionNumber("FW"),
                PlateCount = data[3],
                DeviceMode = (DeviceMode)data[4]
            };
        }
    }
}
