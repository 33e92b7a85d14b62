/*
 * Plain data holder for one firmware release of a device type: versions as strings, release date
 * and notes, and package and download page links.
 */
using System;
using Prirarel.ForceDevice.Sdk;

namespace Prirarel.ForceDevice.Firmware
{
    public class DeviceFirmwareDto
    {
        public DeviceType DeviceType { get; set; }

        public string FirmwareVersion { get; set; }
        public DateTime FirmwareDate { get; set; }
        public string ReleaseNotes { get; set; }
        public string BootloaderVersion { get; set; }
        public string BluetoothVersion { get; set; }

        public string FirmwarePackageUrl { get; set; }
        public string FirmwareDownloadPageUrl { get; set; }
    }
}
