/*
 * Holds the descriptive data for a BLE device that BLEDeviceIO's constructor fills in.
 * ConnectionType defaults to "BLE", and ConnectionPort is left null for this transport.
 */
namespace Prirarel.ForceDevice.Sdk.Platforms.NETFramework
{
    public class BLEDeviceProperties : IDeviceProperties
    {
        public string ConnectionPort { get; internal set; }

        public string ConnectionType { get; set; } = "BLE";

        public string DeviceId { get; internal set; }

        public string DeviceName { get; internal set; }

        public string DeviceDescription { get; internal set; }

        public string DeviceImage { get; set; } = "/Assets/Images.USB.png";

        public IManufacturerData ManufacturerData { get; set; }
    }
}
