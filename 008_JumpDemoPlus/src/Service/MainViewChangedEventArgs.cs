using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Navigate Service Main View Changed Event Arguments
    /// </summary>
    public class MainViewChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The view
        /// </summary>
        public MainViewTypeEnum View { get; }

        /// <summary>
        /// The last view
        /// </summary>
        public MainViewTypeEnum Last { get; }

        /// <summary>
        /// Main View Changed Event Arguments
        /// </summary>
        /// <param name="view">The view</param>
        /// <param name="last">The last view</param>
        public MainViewChangedEventArgs(MainViewTypeEnum view, MainViewTypeEnum last)
        {
            // Both views can be None: Last is None when the first view is set, and View is None
            // when the view is cleared.
            View = view;
            Last = last;
        }
    }
}
