using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Navigate Service Config View Changed Event Arguments
    /// </summary>
    public class ConfigViewChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The view
        /// </summary>
        public ConfigViewTypeEnum View { get; }

        /// <summary>
        /// The last view
        /// </summary>
        public ConfigViewTypeEnum Last { get; }

        /// <summary>
        /// Config View Changed Event Arguments
        /// </summary>
        /// <param name="view">The view</param>
        /// <param name="last">The last view</param>
        public ConfigViewChangedEventArgs(ConfigViewTypeEnum view, ConfigViewTypeEnum last)
        {
            // Raised only when the value really changes, so View and Last always differ.
            View = view;
            Last = last;
        }
    }
}
