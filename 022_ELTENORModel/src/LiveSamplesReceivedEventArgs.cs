using System;
using System.Collections.Generic;

namespace ELTENOR.Model
{
    /// <summary>
    /// A simple event argument delegate that encloses the passed parameters.
    /// </summary>
    public class LiveSamplesReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The platform index.
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// The live sample points.
        /// </summary>
        public IList<ILiveSamplePoint> LiveSamplePoints { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LiveSamplesReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="platformIdx">The platform index.</param>
        /// <param name="liveSamplePoints">The live sample points.</param>
        public LiveSamplesReceivedEventArgs(int platformIdx, IList<ILiveSamplePoint> liveSamplePoints)
        {
            // The list is stored as passed, not copied, so later changes by the raiser show
            // through to handlers.
            PlatformIdx = platformIdx;
            LiveSamplePoints = liveSamplePoints;
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString()
        {
            // A negative index stands for all platforms; otherwise the index is zero-based, so
            // index 0 prints as "P1". A null list counts as 0 points.
            return $"{(PlatformIdx<0?"All" : $"P{PlatformIdx+1}")}: {LiveSamplePoints?.Count??0} points";
        }
    }
}
