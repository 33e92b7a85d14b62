/*
 * Main window view model: builds the client status bar and banner child view models from services
 * supplied by the base WindowViewModel, and drives UI start-up and shutdown through
 * AppInitService. The app state's IsClosing is exposed and re-raised as a change on this view
 * model, and Unlink removes that subscription and disposes both children.
 */
using System.ComponentModel;
using System.Windows;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFClientLibrary;
using JumpDemoPlus.Service;


using AppSettings = ELTENOR.WPFLibrary.AppSettings;


namespace JumpDemoPlus.ViewModel
{
    //##########################################################################
    //*************************** MainWindow ***************************
    //##########################################################################

    public class MainWindowViewModel : WindowViewModel
    {
        public override Service.WindowTypeEnum ViewType => Service.WindowTypeEnum.Main;

        //==================================================

        public ClientStatusBarViewModel ClientStatusBarViewModel { get; }

        public BannerViewModel BannerViewModel { get; }

        //==================================================

        public MainWindowViewModel() : base()
        {
            ClientStatusBarViewModel = new ClientStatusBarViewModel(ClientService, ClientActionLogService, ClientProblemService, DebugService, ClientPendingService);

            BannerViewModel = new BannerViewModel(BannerService);
        }
        
        public void InitialiseUI()
        {
            // Subscribed before InitialiseUI so an IsClosing change raised during initialisation
            // already reaches bindings.
            AppStateService.PropertyChanged += AppStateService_PropertyChanged;

            AppInitService.InitialiseUI();
        }

        public bool IsClosing => AppStateService.IsClosing;

        public void Close()
        {
            AppInitService.ClosingUI();
        }

        protected override void Unlink()
        {
            AppStateService.PropertyChanged -= AppStateService_PropertyChanged;

            // Both child view models are created and owned here, so they are disposed along with
            // this one before the base unlinks.
            BannerViewModel.Dispose();
            ClientStatusBarViewModel.Dispose();

            base.Unlink();
        }

        private void AppStateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsClosing is forwarded, under the same name because this class exposes
            // IsClosing itself; other app state changes are ignored here.
            if (e.PropertyName == nameof(IAppStateService.IsClosing))
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

    }
}
