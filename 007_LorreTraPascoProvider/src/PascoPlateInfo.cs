namespace LorreTra.PascoProvider
{
  using ELTENOR.Platform;
  using LorreTra.PascoProvider.Properties;

  /// <summary>
  /// Provides plate information for Pasco force plates
  /// </summary>
  internal class PascoPlateInfo : PlateInfo
  {
    #region Properties

    #region PascoInstance

    /// <summary>
    /// Internal singleton instance
    /// </summary>
    internal static IPlateInfo Instance { get; } = new PascoPlateInfo();

    #endregion

    #endregion

    #region Constructor

    /// <summary>
    /// Private constructor to enforce use of the singleton instance.
    /// </summary>
    private PascoPlateInfo() : base(
    "Pasco", Resources.PROVIDER_NAME_PASCO, "Pasco", 176.0, 176.0, 150.0, 150.0)
    {
    }

    #endregion
  }
}
