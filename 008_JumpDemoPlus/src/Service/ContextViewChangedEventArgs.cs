using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Navigate Service Multi-Context View Changed Event Arguments
    /// </summary>
    public class ContextViewChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The view
        /// </summary>
        public ContextViewTypeEnum View { get; }

        /// <summary>
        /// The last view
        /// </summary>
        public ContextViewTypeEnum Last { get; }

        /// <summary>
        /// Multi-Context View Changed Event Arguments
        /// </summary>
        /// <param name="view">The view</param>
        /// <param name="last">The last view</param>
        public ContextViewChangedEventArgs(ContextViewTypeEnum view, ContextViewTypeEnum last)
        {
            // Raised only when the value really changes, so View and Last always differ.
            View = view;
            Last = last;
        }
    }
}
