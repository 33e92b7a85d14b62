using Prirarel.ForceDevice.Sdk;
using System;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Force Device Persistent Manufacturing Data.
    /// </summary>
    public interface IManufacturerData
    {
        /// <summary>
        /// Gets the device plate type
        /// </summary>
        PlateType DevicePlateType { get; }

        /// <summary>
        /// Gets the hardware version number
        /// </summary>
        VersionNumber HardwareVersion { get; }

        /// <summary>
        /// Gets the firmware version number
        /// </summary>
        VersionNumber FirmwareVersion { get; }

        /// <summary>
        /// Gets the number of plates part of the device
        /// </summary>
        int PlateCount { get; }

        /// <summary>
        /// Gets the force device mode
        /// </summary>
        DeviceMode DeviceMode { get; }

    }

    /// <summary>
    /// Force Frame Plate Type
    /// </summary>
    public enum PlateType : byte
    {
        /// <summary>
        /// LorreTra Lite (Legacy)
        /// </summary>
        FDLite = 0x00,

        /// <summary>
        /// LorreTra Max (Legacy)
        /// </summary>
        FDMax = 0x01,

        /// <summary>
        /// LorreTra Mini (Legacy) 
        /// </summary>
        FDMini = 0x02,

        /// <summary>
        /// LorreTra Legacy V1 4k device
        /// </summary>
        FD4kV1 = 0x03,

        /// <summary>
        /// LorreTra Lite V1 4k device
        /// </summary>
        FDLiteV1 = 0x04,

        /// <summary>
        /// LorreTra standard (V2) device
        /// </summary>
        Standard = 0x05,

        /// <summary>
        /// LorreTra wireless adapter
        /// </summary>
        Wireless = 0x06,

        /// <summary>
        /// Dynamo (clean room) device
        /// </summary>
        DynaMo = 0x10,

        /// <summary>
        /// Dynamo Lite device
        /// </summary>
        DynaMoLite = 0x11,

        /// <summary>
        /// Dynamo Home device
        /// </summary>
        DynaMoHome = 0x12,

        /// <summary>
        /// Smart Speed Plus device
        /// </summary>
        SmartSpeedPlus = 0x20,

        /// <summary>
        /// Device whose plate type is not known (NordBord, ForceFrame)
        /// </summary>
        Unknown = 0xFE,

        /// <summary>
        /// Sits at the top of the byte range, outside the grouped values. The groups are Force
        /// Decks from 0x00, DynaMo from 0x10 and Smart Speed from 0x20, so a new type should go in
        /// its family's block and must not reuse this value. Because these values are stored as
        /// manufacturing data, existing numbers must never be renumbered or reassigned.
        /// </summary>
        Legacy = 0xff,
    }
}
