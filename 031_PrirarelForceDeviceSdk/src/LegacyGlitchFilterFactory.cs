using Prirarel.ForceDevice.Sdk.Filters;

namespace Prirarel.ForceDevice.Sdk
{
    /// <inheritdoc />
    public class LegacyGlitchFilterFactory : IDeviceSampleFilterFactory
    {
        /// <inheritdoc />
        public IDeviceSampleFilter CreateFilter(IDeviceSampleFilter source, DeviceType deviceType)
        {
            // Only PF1 and PF2 get a removing glitch filter; every other model passes the source
            // through unchanged.
            switch (deviceType)
            {
                case DeviceType.PF1:
                case DeviceType.PF2:
                    return new GlitchFilter(source, true);
                default:
                    return source;
            }
        }
    }
}
