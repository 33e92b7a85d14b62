using ELTENOR.Library;
using System;
using System.Linq;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Keeps the banners shown at the top of the main window, one per banner id. Calls may come
    /// from any thread (providers report from theirs); the list is changed on the dispatcher.
    /// </summary>
    public class BannerService : IBannerService, IDisposable
    {
        private IDispatcherService DispatcherService { get; }
        public ObservableCollectionEx<BannerItemViewModel> Banners { get; } = new ObservableCollectionEx<BannerItemViewModel>();

        public BannerService(IDispatcherService dispatcherService)
        {
            DispatcherService = dispatcherService;
        }

        public void ShowBanner(string bannerId, string message, Action<object> action, string bannerStyle = null)
        {
            _Invoke(() => _Show(bannerId, message, action, bannerStyle));
        }

        public void ShowBanner(string bannerId, string message, string bannerStyle = null)
        {
            _Invoke(() => _Show(bannerId, message, null, bannerStyle));
        }

        public void ClearBanner(string bannerId)
        {
            _Invoke(() =>
            {
                var banner = Banners.FirstOrDefault(b => b.BannerId == bannerId);
                if (banner == null)
                    return;
                Banners.Remove(banner);
                banner.Dispose();
            });
        }

        /// <summary>
        /// A banner with the same id is updated in place, and shown again if it was closed.
        /// </summary>
        private void _Show(string bannerId, string message, Action<object> action, string bannerStyle)
        {
            var banner = Banners.FirstOrDefault(b => b.BannerId == bannerId);
            if (banner == null)
            {
                banner = new BannerItemViewModel(bannerId);
                Banners.Add(banner);
            }
            banner.Message = message;
            banner.Style = bannerStyle;
            if (action != null)
                banner.SetAction((id, parent) => action(parent));
            else
                banner.ActionCommand = null;
            banner.IsShown = true;
        }

        private void _Invoke(Action action)
        {
            if (DispatcherService == null)
                action();
            else
                DispatcherService.TestInvoke(action);
        }

        public void Dispose()
        {
            _Invoke(() =>
            {
                var banners = Banners.ToList();
                Banners.Clear();
                banners.ForEach(b => b.Dispose());
            });
        }
    }
}
