using System;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Event data for one sampling action. A platform index of -1 means all platforms.
    /// </summary>
    public class SamplingActionEventArgs : EventArgs
    {
        /// <summary>
        /// Zero based index of the platform that the sampling action has occured for.<br/>
        /// If set to -1 the sampling action has occured for all platforms.
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// Sampling action object.
        /// </summary>
        public ISampleAction Action { get; }

        public SamplingActionEventArgs(int platformIdx, ISampleAction action)
        {
            PlatformIdx = platformIdx;
            Action = action;
        }

        public override string ToString()
        {
            // Platform numbers are shown 1-based; a negative index shows "All".
            return string.Format("{0}: {1}", PlatformIdx < 0 ? "All" : $"P{PlatformIdx + 1}", Action);
        }
    }
}
