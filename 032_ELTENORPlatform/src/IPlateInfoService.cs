namespace ELTENOR.Platform
{
    /// <summary>
    /// Looks up plate information for the plates of a provider.
    /// </summary>
    public interface IPlateInfoService
    {
        /// <summary>
        /// Gets every plate model the service knows.
        /// </summary>
        IPlateInfo[] PlateInfoList { get; }

        /// <summary>
        /// Gets the plate information for a lookup string (such as a platform's DataSource), or
        /// null when the string names no known plate.
        /// </summary>
        IPlateInfo GetPlateInfo(string lookupString);
    }
}
