using Prirarel.ForceDevice.Sdk.Filters;

namespace Prirarel.ForceDevice.Sdk
{
    /// <inheritdoc />
    public class GlitchFilterFactory : IDeviceSampleFilterFactory
    {
        /// <inheritdoc />
        public IDeviceSampleFilter CreateFilter(IDeviceSampleFilter source, DeviceType deviceType) =>
            new GlitchFilter(source, true);
    }
}
