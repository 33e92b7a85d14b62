using System.ComponentModel;
using ELTENOR.Client;
using ELTENOR.WPFLibrary;

namespace Leaderboard.ViewModel
{
    /// <summary>
    /// The main window's view model: the client services the window monitors (taken from Services,
    /// so Services.Init must have run), the line that tells which result, attribute and time range
    /// are shown, and whether the client's data can be shown at all.
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        public IClientService ClientService { get; }

        public IClientDownloadTestService DownloadTestService { get; }

        private string _TextBlockExtra;
        /// <summary>
        /// Result name, with the attribute value and the history range where they are set.
        /// </summary>
        public string TextBlockExtra
        {
            get => _TextBlockExtra;
            set => SetProperty(ref _TextBlockExtra, value);
        }

        /// <summary>
        /// True while the client has a data source open (online, local, offline or busy), so that
        /// leaderboards can be read and a result selected.
        /// </summary>
        public bool IsContentShown => ClientService?.ServiceState.IsAvailable() ?? false;

        public MainWindowViewModel()
        {
            ClientService = Services.ClientService;
            DownloadTestService = Services.DownloadTestService;

            if (ClientService != null)
                ClientService.PropertyChanged += ClientService_PropertyChanged;
        }

        protected override void Unlink()
        {
            if (ClientService != null)
                ClientService.PropertyChanged -= ClientService_PropertyChanged;

            base.Unlink();
        }

        private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IClientService.ServiceState))
                OnPropertyChanged(nameof(IsContentShown));
        }
    }
}
