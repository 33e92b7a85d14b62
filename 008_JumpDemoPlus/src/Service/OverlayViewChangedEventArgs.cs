using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Navigate Service Overlay View Changed Event Arguments
    /// </summary>
    public class OverlayViewChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The view
        /// </summary>
        public OverlayViewTypeEnum View { get; }

        /// <summary>
        /// The last view
        /// </summary>
        public OverlayViewTypeEnum Last { get; }

        /// <summary>
        /// Overlay View Changed Event Arguments
        /// </summary>
        /// <param name="view">The view</param>
        /// <param name="last">The last view</param>
        public OverlayViewChangedEventArgs(OverlayViewTypeEnum view, OverlayViewTypeEnum last)
        {
            // View is None when the overlay is removed and Last is None when the first one is
            // shown.
            View = view;
            Last = last;
        }
    }
}
