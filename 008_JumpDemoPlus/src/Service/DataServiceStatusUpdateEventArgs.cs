using System;
using ELTENOR.Measurement;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Status Update Event Arguments
    /// </summary>
    public class DataServiceStatusUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The kind of source (platform, monitor, file) whose status changed
        /// </summary>
        public DataServicePlatformEnum PlatformType { get; }

        /// <summary>
        /// The status update, holding the platform indexes and power status
        /// </summary>
        public MuxedStatusUpdatedEventArgs StatusUpdate { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServiceStatusUpdateEventArgs(DataServicePlatformEnum platformType, MuxedStatusUpdatedEventArgs statusUpdate)
        {
            PlatformType = platformType;
            StatusUpdate = statusUpdate;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("{0} status: {1}", PlatformType, StatusUpdate);
        }
    }
}
