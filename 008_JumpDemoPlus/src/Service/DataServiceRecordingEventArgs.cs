using System;
using ELTENOR.Model;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Recording Event Arguments
    /// </summary>
    public class DataServiceRecordingEventArgs : EventArgs
    {
        /// <summary>
        /// The recording started and the platform index it belongs to
        /// </summary>
        public PlatformRecording PlatformRecording { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServiceRecordingEventArgs(PlatformRecording platformRecording)
        {
            PlatformRecording = platformRecording;
        }
    }
}
