using System;

namespace ELTENOR.Library
{
    /// <summary>
    /// Empty implementation of IBannerService - no static banner messages are displayed
    /// </summary>
    public class NoBannerService : IBannerService
    {
        // Singleton pattern
        private NoBannerService() { }
        // Singleton instance
        public static IBannerService Instance { get; } = new NoBannerService();

        /// <summary>
        /// Display a static banner message bar.
        /// </summary>
        /// <param name="bannerId">Name of the banner to display.</param>
        /// <param name="message">The message to display.</param>
        /// <param name="action">An action to execute when the banner is clicked.</param>
        /// <param name="bannerStyle">Identifier of banner style</param>
        public void ShowBanner(string bannerId, string message, Action<object> action, string bannerStyle)
        {
        }

        /// <summary>
        /// Display a banner and do not respond to click.
        /// </summary>
        /// <param name="bannerId">Name of the banner to display.</param>
        /// <param name="message">The message to display.</param>
        /// <param name="bannerStyle">Identifier of banner style</param>
        public void ShowBanner(string bannerId, string message, string bannerStyle)
        {
        }

        /// <summary>
        /// Hide a banner. Banner id must match its corresponding banner.
        /// </summary>
        /// <param name="bannerId">The banner to hide.</param>
        public void ClearBanner(string bannerId)
        {
        }
    }
}
