/*
 * Describes the FDLite plate by passing zero foot sizes to the base, so each dimension comes from
 * resources or the default of 100; Instance is one shared object.
 */
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: FDLitePlateInfo
    */

    internal class FDLitePlateInfo : LorreTraPlateInfo
    {
        #region Constructors

        public FDLitePlateInfo()
        : base(PlateType.FDLite, 0, 0) { }

        #endregion

        #region Properties

        public static ELTENOR.Platform.IPlateInfo Instance { get; } = new FDLitePlateInfo();

        #endregion
    }

    #endregion
}
