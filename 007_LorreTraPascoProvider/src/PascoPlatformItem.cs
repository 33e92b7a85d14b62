/*
 * Turns one platform's details and its Pasco plate layout into display strings for binding to
 * configuration lists. The constructor copies the platform name, renders the recording type as a
 * value string, and joins the plates' info labels: left then right for the primary plates, A then
 * B for the auxiliary ones.
 */
namespace LorreTra.PascoProvider
{
  using ELTENOR.Platform;
  using ELTENOR.Library;

  /// <summary>
  /// Allows binding to configuration lists
  /// </summary>
  public class PascoPlatformItem
  {
    #region Properties

    public string Name { get; private set; }

    /// <summary>
    /// Both plate strings stay empty, not null, when no matching plate exists.
    /// </summary>
    public string PrimaryPlates { get; private set; } = "";

    public string AuxiliaryPlates { get; private set; } = "";

    public string PlatformType { get; private set; }

    #endregion

    #region Constructor

    public PascoPlatformItem(PlatformInfo platform, PascoPlatform pascoPlatform)
    {
      this.Name = platform.Name;
      this.PlatformType = EnumUtils.ToValueString(pascoPlatform.PlatformType);

      if (pascoPlatform.PlateLeft != null)
      {
        PrimaryPlates = pascoPlatform.PlateLeft.PlateInfo;

        if (pascoPlatform.PlateRight != null)
        {
          PrimaryPlates += ", " + pascoPlatform.PlateRight.PlateInfo;
        }
      }

      if (pascoPlatform.PlateAuxA != null)
      {
        AuxiliaryPlates = pascoPlatform.PlateAuxA.PlateInfo;

        // B is only read inside the A branch; PascoPlatform's constructor throws when B is given
        // without A.
        if (pascoPlatform.PlateAuxB != null)
        {
          AuxiliaryPlates += ", " + pascoPlatform.PlateAuxB.PlateInfo;
        }
      }
    }

    #endregion
  }
}
