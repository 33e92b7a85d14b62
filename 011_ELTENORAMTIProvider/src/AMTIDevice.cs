namespace ELTENOR.AMTIProvider
{
    /// <summary>
    /// An AMTI amplifier and the platform (plate) attached to it, as the driver lists them.
    /// </summary>
    public class AMTIDevice
    {
        public AMTIDevice(int index, AMTIProductType productType, string amplifierModelNumber, string amplifierSerialNumber,
                          string amplifierFirmwareVersion, string amplifierDate, float[] sensitivities,
                          string platformModelNumber, string platformSerialNumber, string platformDate,
                          double platformLength, double platformWidth, float platformRotation, float[] offsets)
        {
            Index = index;
            ProductType = productType;
            AmplifierModelNumber = amplifierModelNumber;
            AmplifierSerialNumber = amplifierSerialNumber;
            AmplifierFirmwareVersion = amplifierFirmwareVersion;
            AmplifierDate = amplifierDate;
            Sensitivities = sensitivities;
            PlatformModelNumber = platformModelNumber;
            PlatformSerialNumber = platformSerialNumber;
            PlatformDate = platformDate;
            PlatformLength = platformLength;
            PlatformWidth = platformWidth;
            PlatformRotation = platformRotation;
            Offsets = offsets;
        }

        /// <summary>
        /// The driver's device index.
        /// </summary>
        public int Index { get; }
        public AMTIProductType ProductType { get; }
        public string AmplifierModelNumber { get; }
        public string AmplifierSerialNumber { get; }
        public string AmplifierFirmwareVersion { get; }
        public string AmplifierDate { get; }
        public float[] Sensitivities { get; }
        public string PlatformModelNumber { get; }
        public string PlatformSerialNumber { get; }
        public string PlatformDate { get; }
        /// <summary>
        /// The platform size along Y and X, in mm (inches when the driver runs in English units).
        /// </summary>
        public double PlatformLength { get; }
        public double PlatformWidth { get; }
        public float PlatformRotation { get; }
        /// <summary>
        /// The X, Y and Z offsets of the platform's origin from its top surface centre.
        /// </summary>
        public float[] Offsets { get; }

        /// <summary>
        /// The plate is known by its platform serial number, or by its amplifier's when no
        /// platform serial number is stored.
        /// </summary>
        public string SerialNumber => string.IsNullOrEmpty(PlatformSerialNumber) ? AmplifierSerialNumber : PlatformSerialNumber;
    }
}
