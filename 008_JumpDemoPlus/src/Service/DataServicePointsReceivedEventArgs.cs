using System;
using System.Collections.Generic;
using ELTENOR.Model;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Points Received Event Arguments
    /// </summary>
    public class DataServicePointsReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The platform index (-1 for 'ALL')
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// The populated <see cref="ILiveSamplePoint"/> objects
        /// </summary>
        public IList<ILiveSamplePoint> LivePoints { get; }

        /// <summary>
        /// The physical platform index
        /// </summary>
        public int PhysicalPlatformIdx { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServicePointsReceivedEventArgs(int platformIdx, IList<ILiveSamplePoint> livePoints, int physicalPlatformIdx)
        {
            // PlatformIdx may be negative to mean every platform, so consumers must check for a
            // value below zero before indexing any per-platform list.
            PlatformIdx = platformIdx;
            LivePoints = livePoints;

            PhysicalPlatformIdx = physicalPlatformIdx;
        }

        #region Overrides

        /// <inheritdoc />
        public override string ToString()
        {
            // Indexes are shown 1-based: PlatformIdx 0 with 12 points on physical 2 prints "P1: 12
            // points (R3)", and a negative index prints "All". A null point list counts as 0.
            return string.Format("{0}: {1} points (R{2})",
                PlatformIdx < 0 ? "All" : string.Format("P{0}", PlatformIdx + 1),
                LivePoints?.Count ?? 0, PhysicalPlatformIdx + 1);
        }

        #endregion
    }
}
