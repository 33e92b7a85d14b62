/*
 * Builds a platform plate description from a plate type. Outer and foot sizes come from resource
 * strings named PLATEINFO_{type}_{dim} when they parse. Otherwise they come from fallbacks worked
 * out from the foot size. Every size is halved before it reaches the base. A XAML image is
 * attached when a resource named after the type exists.
 */
using ELTENOR.Library;
using ELTENOR.Platform;
using System;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: LorreTraPlateInfo
    */

    internal class LorreTraPlateInfo : PlateInfo
    {
        #region Constructors

        #pragma warning disable CA1062 // Validate arguments of public methods

        internal LorreTraPlateInfo(PlateDetails lorreTraPlate)
        : this(lorreTraPlate.PlateType, lorreTraPlate.PlateWidth * 0.1, lorreTraPlate.PlateLength * 0.1)
        { }

        #pragma warning restore CA1062 // Validate arguments of public methods
        
        /// <summary>
        /// Outer fallbacks are 1.25 times the foot size. With footWidth 40 and no resources, the
        /// outer width is 50, passed as 25, and the foot width is 40, passed as 20.
        /// </summary>
        internal LorreTraPlateInfo(PlateType plateType, double footWidth, double footLength)
        : base(plateType.ToString(), LorreTra.LorreTraProvider.Properties.Resources.PROVIDER_NAME_LORRETRA, plateType.ToValueString(), GetPlateDimension(plateType, "OUTERWIDTH", footWidth * 1.25) / 2, GetPlateDimension(plateType, "OUTERLENGTH", footLength * 1.25) / 2, GetPlateDimension(plateType, "FOOTWIDTH", footWidth) / 2, GetPlateDimension(plateType, "FOOTLENGTH", footLength) / 2, PlateInfoResourceType.None, null, null, null, false)
        {
            // Looks up an object such as "FDMaxPlateInfoXaml". If there is none, the image type
            // stays None.
            var imageBinding = Properties.Resources.ResourceManager.GetObject($"{plateType}PlateInfoXaml");

            if (null != imageBinding)
            {
                ImageResourceType = PlateInfoResourceType.XamlResource;
                ImageResource = imageBinding;
            }
        }

        #endregion

        #region Methods

        private static double GetPlateDimension(PlateType plateType, string dim, double fallback)
        {
            try
            {
                // A zero or negative fallback becomes 100. This runs before the lookup, so the
                // catch also returns the adjusted value; zero foot sizes give 100, halved to 50.
                if (0 >= fallback)
                {
                    fallback = 100;
                }

                var value = Properties.Resources.ResourceManager.GetString($"PLATEINFO_{plateType}_{dim}");

                if (string.IsNullOrWhiteSpace(value))
                {
                    return fallback;
                }

                // double.TryParse here uses the current culture, so the resource text must parse
                // under it, or the fallback is used.
                if (double.TryParse(value, out var dimension))
                {
                    return dimension;
                }

                return fallback;
            }
#pragma warning disable CA1031
            catch (Exception)
            {
                return fallback;
            }
#pragma warning restore CA1031
        }

        #endregion
    }

    #endregion
}
