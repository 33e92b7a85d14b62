using Prirarel.ForceDevice.Sdk.Filters;

namespace Prirarel.ForceDevice.Sdk
{
    /// <inheritdoc />
    public class GlitchMarkerFactory : IDeviceSampleFilterFactory
    {
        /// <inheritdoc />
        public IDeviceSampleFilter CreateFilter(IDeviceSampleFilter source, DeviceType deviceType) =>
            new GlitchFilter(source, false);
    }
}
