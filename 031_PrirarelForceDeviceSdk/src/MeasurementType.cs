namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Defines the defined measurement types within a packet
    /// </summary>
    public enum MeasurementType : byte
    {
        /// <summary>
        /// Byte codes used inside packets. Force types start at 0x01 and IMU types at 0x11, so new
        /// kinds belong in their family's range.
        /// </summary>
        None = 0x00,

        ForcePrimary = 0x01,

        ForceSecondary = 0x02,

        IMUQuaternions9DoF = 0x11,

        IMUQuaternions6DoF = 0x12,

        IMUAcceleration = 0x13,

        IMULinearAcceleration = 0x14,

        IMUMagnetometer = 0x15,

        IMUGyro = 0x16,

        IMUAccuracy = 0x17,
    }
}
