namespace ELTENOR.Platform
{
    /// <summary>
    /// Forwards to a service that can be swapped at any time, so that callers can keep one
    /// instance. With no service it knows no plates.
    /// </summary>
    public class ProxyPlateInfoService : IPlateInfoService
    {
        /// <summary>
        /// Gets or sets the service forwarded to.
        /// </summary>
        public IPlateInfoService Service { get; set; }

        public IPlateInfo[] PlateInfoList => Service?.PlateInfoList;

        public IPlateInfo GetPlateInfo(string lookupString) => Service?.GetPlateInfo(lookupString);
    }
}
