using System.ComponentModel;
using ELTENOR.Client;
using ELTENOR.Core;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;

namespace Leaderboard.ViewModel
{
    /// <summary>
    /// The main window's view model: the client services the window monitors (taken from Services,
    /// so Services.Init must have run), the line that tells which result, attribute and time range
    /// are shown, and whether the client's data can be shown at all. While it cannot, the window
    /// shows the client settings (location, login, activation) as 008's login view does; the
    /// client log is shown in extended mode (CTRL+SHIFT+E).
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        public IClientService ClientService { get; }

        public IClientDownloadTestService DownloadTestService { get; }

        public IAppStateService AppStateService { get; }

        public ClientSettingsViewModel ClientSettingsViewModel { get; }

        public ClientLogViewModel ClientLogViewModel { get; }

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
            AppStateService = Services.AppStateService;

            // The flags, location types and title of 008's login view (its ClientLoginViewModel):
            // location, login, connection and the activation code.
            ClientSettingsViewModel = new ClientSettingsViewModel(
                Services.ClientSettingsService,
                ClientService,
                null,
                Services.FileDialogService,
                ClientSettingsViewModelFlag.BasicLogin,
                ClientSettingsViewModelTypes.Local | ClientSettingsViewModelTypes.EngineerLogin | ClientSettingsViewModelTypes.DatabaseService | ClientSettingsViewModelTypes.Testing,
                null);
            ClientSettingsViewModel.Title = "Credentials";

            if (ClientService != null)
            {
                ClientLogViewModel = new ClientLogViewModel(ClientService);
                ClientService.PropertyChanged += ClientService_PropertyChanged;
            }
        }

        protected override void Unlink()
        {
            if (ClientService != null)
                ClientService.PropertyChanged -= ClientService_PropertyChanged;

            ClientLogViewModel?.Dispose();
            ClientSettingsViewModel.Dispose();

            base.Unlink();
        }

        private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IClientService.ServiceState))
                OnPropertyChanged(nameof(IsContentShown));
        }
    }
}
