using System;
using ELTENOR.Model;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Jump Event Arguments
    /// </summary>
    public class DataServiceJumpEventArgs : EventArgs
    {
        /// <summary>
        /// The jump, its recording and the platform index; a monitored event may carry null
        /// </summary>
        public PlatformRecordingJump PlatformRecordingJump { get; }

        /// <summary>
        /// Was the jump received from a monitor rather than detected here?
        /// </summary>
        public bool Monitored { get; }

        /// <summary>
        /// Was the jump detected again over stored points?
        /// </summary>
        public bool IsReprocessed { get; }

        /// <summary>
        /// Is the jump's detection complete?
        /// </summary>
        public bool IsComplete { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServiceJumpEventArgs(PlatformRecordingJump platformRecordingJump, bool isMonitor = false, bool isReprocessed = false, bool isComplete = false)
        {
            PlatformRecordingJump = platformRecordingJump;
            Monitored = isMonitor;
            IsReprocessed = isReprocessed;
            IsComplete = isComplete;
        }
    }
}
