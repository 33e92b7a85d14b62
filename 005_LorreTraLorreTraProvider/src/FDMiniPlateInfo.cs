/*
 * Describes the FDMini plate with zero foot sizes, so the base takes sizes from resources or the
 * default of 100; only the shared Instance can create it.
 */
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: FDMiniPlateInfo
    */

    internal class FDMiniPlateInfo : LorreTraPlateInfo
    {
        #region Constructors

        private FDMiniPlateInfo()
        : base(PlateType.FDMini, 0, 0) { }

        #endregion

        #region Properties

        public static ELTENOR.Platform.IPlateInfo Instance { get; } = new FDMiniPlateInfo();

        #endregion
    }

    #endregion
}
