using ELTENOR.Platform;

namespace ELTENOR.AMTIProvider
{
    /// <summary>
    /// Plate information of an AMTI plate: the outline is the platform's length (Y) and width (X)
    /// in mm, and the feet may stand anywhere on it.
    /// </summary>
    internal class AMTIPlateInfo : PlateInfo
    {
        /// <summary>
        /// An AMTI plate of the common 600 x 400 mm size, for recordings whose plates are not
        /// connected.
        /// </summary>
        internal static IPlateInfo Instance { get; } = new AMTIPlateInfo("AMTI", "AMTI", 200, 300);

        private AMTIPlateInfo(string id, string model, double halfWidth, double halfLength)
            : base(id, Properties.Resources.PROVIDER_NAME_AMTI, model, halfWidth, halfLength, halfWidth, halfLength)
        {
        }

        public AMTIPlateInfo(AMTIDevice device, AMTIConfig config)
            : this(device.PlatformModelNumber, device.PlatformModelNumber,
                   device.PlatformWidth * AMTIPlate.LengthToMM(config) / 2, device.PlatformLength * AMTIPlate.LengthToMM(config) / 2)
        {
            SerialNumber = device.SerialNumber;
        }

        public string SerialNumber { get; }

        public override (string key, string value)[] ExtraProperties =>
            SerialNumber == null ? null : new[] { ("Serial number", SerialNumber) };
    }

    /// <summary>
    /// Looks up plate information for AMTI data sources.
    /// </summary>
    public class AMTIPlateInfoService : IPlateInfoService
    {
        public IPlateInfo[] PlateInfoList { get; } = new[] { AMTIPlateInfo.Instance };

        /// <summary>
        /// Any lookup string naming the AMTI provider gives the AMTI plate.
        /// </summary>
        public IPlateInfo GetPlateInfo(string lookupString)
        {
            if (string.IsNullOrWhiteSpace(lookupString))
                return null;

            return lookupString.StartsWith(Properties.Resources.PROVIDER_NAME_AMTI) ? AMTIPlateInfo.Instance : null;
        }
    }
}
