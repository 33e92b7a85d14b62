using System;
using System.Collections.Generic;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Custom event argument class for the "samples received" event.
    /// </summary>
    public class SamplesReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Zero based index of the platform that the sampling action has occured for.<br/>
        /// If set to -1 the sampling action has occured for all platforms.
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// List of sample points.
        /// </summary>
        public IList<SamplePoint> SamplePoints { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="platformIdx"></param>
        /// <param name="points"></param>
        public SamplesReceivedEventArgs(int platformIdx,
                                        IList<SamplePoint> points)
        {
            PlatformIdx = platformIdx;
            SamplePoints = points;
        }

        public override string ToString()
        {
            // The platform shown is 1-based, so index 0 prints as P1.
            return string.Format("{0}: {1} points", PlatformIdx < 0 ? "All" : $"P{PlatformIdx + 1}", SamplePoints.Count);
        }
    }
}
