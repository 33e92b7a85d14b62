using System;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Event data for a platform status update. A platform index of -1 means all platforms.
    /// </summary>
    public class StatusUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Zero based index of the platform whose status was updated.
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// Power status of the platform.
        /// </summary>
        public PlatformPowerStatus PowerStatus { get; }

        public StatusUpdatedEventArgs(PlatformPowerStatus powerStatus, int platformIdx = -1)
        {
            PowerStatus = powerStatus;
            PlatformIdx = platformIdx;
        }

        public override string ToString()
        {
            // Platform numbers are shown 1-based; a negative index shows "All".
            return string.Format("{0}: {1}", PlatformIdx < 0 ? "All" : $"P{PlatformIdx + 1}", PowerStatus);
        }
    }
}
