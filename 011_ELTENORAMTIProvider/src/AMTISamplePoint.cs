/*
 * Narrows a sample point's left and right custom components to AMTICustomComponents, and by
 * default creates both when constructed with only a time.
 */
using ELTENOR.Sample;
using System;

namespace ELTENOR.AMTIProvider
{
    [Serializable]
    class AMTISamplePoint : SamplePoint
    {
        new public AMTICustomComponents CustomLeft
        {
            // The as cast returns null instead of throwing when the stored component is of another
            // type, and CustomRight below reads the same way.
            get { return base.CustomLeft as AMTICustomComponents; }
            set { base.CustomLeft = value; }
        }
        new public AMTICustomComponents CustomRight
        {
            get { return base.CustomRight as AMTICustomComponents; }
            set { base.CustomRight = value; }
        }

        /// <summary>
        /// Simple constructor sets the time stamp
        /// </summary>
        public AMTISamplePoint(double time = 0, bool includeCustom = true)
            : base(time, 0, 0, 0, 0, 0, 0
                  , null, null
                  , includeCustom ? new AMTICustomComponents() : null
                  , includeCustom ? new AMTICustomComponents() : null)
        {
        }
    }
}
