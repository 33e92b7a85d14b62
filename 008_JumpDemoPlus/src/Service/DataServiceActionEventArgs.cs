using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Action Event Arguments
    /// </summary>
    public class DataServiceActionEventArgs : EventArgs
    {
        /// <summary>
        /// The action that the data service has performed
        /// </summary>
        public DataServiceActionEnum Action { get; }

        /// <summary>
        /// The kind of source (platform, monitor, file) the action belongs to
        /// </summary>
        public DataServicePlatformEnum PlatformType { get; }

        /// <summary>
        /// The platform index (-1 for 'ALL')
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServiceActionEventArgs(DataServiceActionEnum action, DataServicePlatformEnum platformType, int platformIdx)
        {
            Action = action;
            PlatformType = platformType;
            PlatformIdx = platformIdx;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("{0} {1} {2}", PlatformType, Action, PlatformIdx < 0 ? "All" : string.Format("P{0}", PlatformIdx + 1));
        }
    }
}
