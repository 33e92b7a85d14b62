/*
 * Describes the FDMax plate with zero foot sizes, so the base takes sizes from resources or the
 * default of 100; only the shared Instance can create it.
 */
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: FDMaxPlateInfo
    */

    internal class FDMaxPlateInfo : LorreTraPlateInfo
    {
        #region Constructors

        private FDMaxPlateInfo()
        : base(PlateType.FDMax, 0, 0) { }

        #endregion

        #region Properties

        public static ELTENOR.Platform.IPlateInfo Instance { get; } = new FDMaxPlateInfo();

        #endregion
    }

    #endregion
}
