using Prirarel.ForceDevice.Sdk.Filters;

namespace Prirarel.ForceDevice.Sdk
{
    /// <inheritdoc />
    public class LegacyGlitchFilterFactory : IDeviceSampleFilterFactory
    {
        /// <inheritdoc />
        public IDeviceSampleFilter CreateFilter(IDeviceSampleFilter source, DeviceType deviceType)
        {
            // Only NordBord and ForceFrame get a removing glitch filter; every other model passes the source
            // through unchanged.
            switch (deviceType)
            {
                case DeviceType.NordBord:
                case DeviceType.ForceFrame:
                    return new GlitchFilter(source, true);
                default:
                    return source;
            }
        }
    }
}
