/*
 * Settings holder pairing a BLE service id and device name with the ids of its read and write
 * characteristics.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class BLEDeviceConfig
    {
        public Guid ServiceId { get; set; }

        public string DeviceName { get; set; }

        public Guid ReadCharacteristicId { get; set; }

        public Guid WriteCharacteristicId { get; set; }
    }
}
