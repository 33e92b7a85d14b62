/*
 * Offers three plate descriptions and maps a lookup string to one of them. The map works by
 * finding the LorreTra version in the string, parsing it, and matching its primary plate type's
 * name to a plate Id. Any missing part, unknown type or exception gives null.
 */
using ELTENOR.Library;
using ELTENOR.Platform;
using System;
using System.Linq;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        public class: LorreTraPlateInfoService
    */

    public class LorreTraPlateInfoService : IPlateInfoService
    {
        #region Properties

        /// <summary>
        /// The order is Max, Lite, Mini, and GetPlateInfo returns the first entry whose Id matches.
        /// </summary>
        public IPlateInfo[] PlateInfoList { get; } = new IPlateInfo[] { FDMaxPlateInfo.Instance, FDLitePlateInfo.Instance, FDMiniPlateInfo.Instance };

        #endregion

        #region Methods

        /// <summary>
        /// Expects semicolon-separated parts where the LorreTra name is followed by its version
        /// string; any failure gives null.
        /// </summary>
        public IPlateInfo GetPlateInfo(string lookupString)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(lookupString))
                    return null;

                // For "A;LorreTra;v1", idx is 1 and sdata[2] holds "v1". A negative idx means no
                // match. If LorreTra is the last part, idx + 1 equals the length, so null is
                // returned.
                var sdata = lookupString.Split(';');

                var fdName = DeviceType.LorreTra.ToString();

                var idx = sdata.FindItemIndex(t => t == fdName);

                if (0 > idx || (idx + 1) >= sdata.Length)
                    return null;

                var dv = DeviceVersion.ParseVersionString(sdata[idx + 1]);

                // Only LorreTra versions that report a primary plate type can be matched.
                if (dv.DeviceType != DeviceType.LorreTra || !dv.PrimaryPlateType.HasValue)
                    return null;

                var forPlateType = dv.PrimaryPlateType.Value.ToString();

                // FirstOrDefault gives null when no listed plate has this Id.
                var plate = PlateInfoList.FirstOrDefault(i => i.Id == forPlateType);

                return plate;
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception)
            {
                // Failures here, such as an unparsable version string, become null rather than an
                // exception.
                return null;
            }
#pragma warning restore CA1031
        }

        #endregion
    }

    #endregion
}
