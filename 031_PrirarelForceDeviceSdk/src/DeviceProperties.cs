/*
 * Property bag for a discovered device's connection details, descriptive strings and advertised
 * manufacturer data, implementing IDeviceProperties. The constructor sets class, location,
 * manufacturer, path and physical object name to empty strings, while the other strings start
 * null. DeviceId is read-only and returns DevicePath.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceProperties : IDeviceProperties
    {
        public string ConnectionType { get; set; }
        public string ConnectionPort { get; set; }
        public string DeviceName { get; set; }
        public string DeviceDescription { get; set; }
        public string DeviceId { get => DevicePath; }
        public string DeviceImage { get; set; }
        public string DeviceClass { get; set; }
        public string DeviceLocation { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DevicePath { get; set; }
        public string DevicePhysicalObjectName { get; set; }
        public string DeviceType { get; set; }
        public IManufacturerData ManufacturerData { get; set; }

        public DeviceProperties()
        {
            this.DeviceClass = String.Empty;
            this.DeviceLocation = String.Empty;
            this.DeviceManufacturer = String.Empty;
            this.DevicePath = String.Empty;
            this.DevicePhysicalObjectName = String.Empty;
        }
    }
}
