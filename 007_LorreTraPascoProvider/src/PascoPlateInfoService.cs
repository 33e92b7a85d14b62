namespace LorreTra.PascoProvider
{
  using ELTENOR.Platform;

  /// <summary>
  /// Provides lookup services for plate information
  /// </summary>
  public class PascoPlateInfoService : IPlateInfoService
  {
    #region IPlateInfoService

    /// <summary>
    /// A public list of valid plate information lookup strings
    /// </summary>
    public IPlateInfo[] PlateInfoList { get; } = new IPlateInfo[] { PascoPlateInfo.Instance };

    /// <summary>
    /// Gets the <see cref="IPlateInfo">PlateInfo</see> instance for the
    /// specified lookup string.
    /// </summary>
    /// <param name="lookupString">The lookup string, validity depends upon the provider.</param>
    /// <returns>An IPlateInfo instance or null if the string is invalid.</returns>
    public IPlateInfo GetPlateInfo(string lookupString)
    {
      if (string.IsNullOrWhiteSpace(lookupString))
      {
        return null;
      }

      // Case-insensitive substring match, so any lookup string containing "pasco" returns the
      // singleton.
      if (lookupString.ToUpper().Contains("PASCO"))
      {
        return PascoPlateInfo.Instance;
      }

      return null;
    }

    #endregion
  }
}
