/*
 * Contract for showing banners keyed by an id, with an optional Action<object> callback and style
 * name, and for clearing a banner by that id.
 */
using System;
using System.Runtime.CompilerServices;
using ELTENOR.Library.Utils;

namespace ELTENOR.Library
{
    public interface IBannerService
    {
        void ShowBanner(string bannerId, string message, Action<object> action, string bannerStyle = null);
        void ShowBanner(string bannerId, string message, string bannerStyle = null);
        void ClearBanner(string bannerId);
    }
}
