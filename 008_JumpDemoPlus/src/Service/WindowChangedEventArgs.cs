using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Navigate Service Window Service View Changed Event Arguments
    /// </summary>
    public class WindowChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The view
        /// </summary>
        public WindowTypeEnum View { get; }

        /// <summary>
        /// Is the window provided shown or hidden?
        /// </summary>
        public bool IsShown { get; }

        /// <summary>
        /// Window Service View Changed Event Arguments
        /// </summary>
        /// <param name="view">The view</param>
        /// <param name="isShown">Is the window provided shown or hidden?</param>
        public WindowChangedEventArgs(WindowTypeEnum view, bool isShown)
        {
            // The same arguments class reports both show and hide; IsShown tells them apart.
            View = view;
            IsShown = isShown;
        }
    }
}
