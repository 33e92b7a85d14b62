using System;
using System.Linq;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// The details of a single plate
    /// </summary>
    public class PlateDetails
    {
        /// <summary>
        /// Plate serial number as decoded by <see cref="Prirarel.ForceDevice.Sdk.SerialNumber"/>
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Unique Id issued by the hardware
        /// </summary>
        public ulong UniqueId { get; set; }

        /// <summary>
        /// Represents the functionality of the whole set of plates as reported by <see cref="Prirarel.ForceDevice.Sdk.Device"/>
        /// </summary>
        public uint PlateCaps { get; set; }

        /// <summary>
        /// Position of the plate within the Set of plates
        /// </summary>
        public byte PlateIndex { get; set; }

        /// <summary>
        /// Role of the plate within the Set of plates
        /// </summary>
        public PlateMode PlateMode { get; set; }

        /// <summary>
        /// Prirarel model type of the plate
        /// </summary>
        public PlateType PlateType { get; set; }

        /// <summary>
        /// Plate length dimension in mm
        /// </summary>
        public ushort PlateLength { get; set; }

        /// <summary>
        /// Plate width dimension in mm
        /// </summary>
        public ushort PlateWidth { get; set; }

        /// <summary>
        /// Version of the hardware in this plate
        /// </summary>
        public byte HWVersion { get; set; }

        /// <summary>
        /// Version of the firmware in this plate
        /// </summary>
        public byte FWVersion { get; set; }

        /// <summary>
        /// The firmware version within the bootloader (Bootloader version)
        /// </summary>
        public byte FWVersionBootloader { get; set; }

        /// <summary>
        /// The firmware version within the Bluetooth module
        /// </summary>
        public byte FWVersionBluetooth { get; set; }

        /// <summary>
        /// Indicates whether the bootloader firmware can be updated
        /// </summary>
        public bool IsBootloaderUpdatable { get; set; }

        /// <summary>
        /// Indicates whether the Bluetooth module firmware can be updated
        /// </summary>
        public bool IsBluetoothUpdatable { get; set; }

        /// <summary>
        /// Indicates the type of the smartfoot accessory for the left foot (ForceFrame)
        /// </summary>
        public AccessoryType AccessoryTypeLeft { get; set; }

        /// <summary>
        /// Indicates the type of the smartfoot accessory for the right foot (ForceFrame)
        /// </summary>
        public AccessoryType AccessoryTypeRight { get; set; }

        /// <summary>
        /// Indicates the RF channel which the Series 3 wireless module is using to communicate with its USB dongle
        /// </summary>
        public byte? Channel { get; set; }

        /// <summary>
        /// Support property to display an extended form of the hardware version, for example making invalid version display as "HW-"
        /// </summary>
        public VersionNumber HardwareVersion => HWVersion.ToVersionNumber("HW");

        /// <summary>
        /// Support property to display an extended form of the firmware version, for example making invalid version display as "FW-"
        /// </summary>
        public VersionNumber FirmwareVersion => FWVersion.ToVersionNumber("FW");

        /// <summary>
        /// Support property to display an extended form of the bootloader firmware version, for example making invalid version display as "BL-"
        /// </summary>
        public VersionNumber BootloaderVersion => FWVersionBootloader.ToVersionNumber("BL");

        /// <summary>
        /// Support property to display an extended form of the Bluetooth firmware version, for example making invalid version display as "BT-"
        /// </summary>
        public VersionNumber BluetoothVersion => FWVersionBluetooth.ToVersionNumber("BT");

        /// <summary>
        /// Battery type - masked from <see cref="PlateCaps"/>
        /// </summary>
        public byte BatteryTypeId => (byte)(this.PlateCaps & 0x0F);

        /// <summary>
        /// Support property to display a version string, for example "FP06-FW4R21-HW1R3"
        /// </summary>
        public string VersionString => $"{this.PlateType.ToDeviceTypeIdString()}-{this.FirmwareVersion}-{this.HardwareVersion}";
    }
}
