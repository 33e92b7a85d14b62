/*
 * Presents the base sample point's left and right custom components as AccuPower components, and
 * builds a serializable point whose values start at zero.
 */
using System;
using ELTENOR.Sample;

namespace ELTENOR.AccuPowerProvider
{
    /// <summary>
    /// A sample point whose custom components are AccuPower ones; they are created only when
    /// includeCustom is true.
    /// </summary>
    [Serializable]
    internal class AccuPowerSamplePoint : SamplePoint
    {
        /// <summary>
        /// Hides the base property; the as cast yields null when the slot is empty or holds another
        /// component type.
        /// </summary>
        new public AccuPowerCustomComponents CustomLeft
        {
            get { return base.CustomLeft as AccuPowerCustomComponents; }
            set { base.CustomLeft = value; }
        }

        new public AccuPowerCustomComponents CustomRight
        {
            get { return base.CustomRight as AccuPowerCustomComponents; }
            set { base.CustomRight = value; }
        }

        /// <summary>
        /// With includeCustom false, both custom slots stay null.
        /// </summary>
        public AccuPowerSamplePoint(double time = 0, bool includeCustom = true)
            : base(time, 0, 0, 0, 0, 0, 0
                  , null, null
                  , includeCustom ? new AccuPowerCustomComponents(0, 0, 0, 0, 0) : null
                  , includeCustom ? new AccuPowerCustomComponents(0, 0, 0, 0, 0) : null)
        {
        }
    }
}
