/*
 * Exposes banner messages to the view. BannerViewModel shares the Banners collection held by the
 * concrete BannerService, and each BannerItemViewModel carries one banner's text, style,
 * visibility and commands. Closing a banner only sets IsShown to false, so the item stays in the
 * collection.
 */
using System.Windows.Input;

using ELTENOR.Library;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    public class BannerViewModel : BaseViewModel
    {
        private BannerService BannerService { get; }
        public ObservableCollectionEx<BannerItemViewModel> Banners { get; }

        public BannerViewModel(IBannerService bannerService)
        {
            // The as-cast yields null for any other IBannerService implementation. In that case
            // Banners becomes a fresh empty collection that no service shares.
            BannerService = bannerService as BannerService;
            Banners = BannerService?.Banners ?? new ObservableCollectionEx<BannerItemViewModel>();
        }

        protected override void Unlink()
        {
        }
    }
    public class BannerItemViewModel : BaseViewModel
    {
        public string BannerId { get; }
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }
        public ICommand ActionCommand
        {
            get => _actionCommand;
            set => SetProperty(ref _actionCommand, value);
        }
        public ICommand CloseCommand { get; }

        public bool IsShown
        {
            get => _isShown;
            set => SetProperty(ref _isShown, value);
        }
        public string Style
        {
            get => _style;
            set => SetProperty(ref _style, value);
        }

        private string _message;
        private ICommand _actionCommand;
        private bool _isShown;
        private string _style;

        public void SetAction(System.Action<string, object> action)
        {
            // Each call replaces ActionCommand and raises a change notification. The command
            // passes this banner's id and the command parameter to the action, and it does nothing
            // if action was null.
            ActionCommand = new RelayCommand<object>(obj => action?.Invoke(BannerId, obj));
        }

        public BannerItemViewModel(string bannerId)
        {
            BannerId = bannerId;
            CloseCommand = new RelayCommand(() => IsShown = false);
        }

        protected override void Unlink()
        {
        }
    }
}
