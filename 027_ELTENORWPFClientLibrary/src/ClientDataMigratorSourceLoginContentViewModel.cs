using System.ComponentModel;
using ELTENOR.Client;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Source selection page: edits the migrator's source location through a settings sub view and
    /// starts the migration with its "connect" button. The wizard moves on by itself once the
    /// migrator runs.
    /// </summary>
    public class ClientDataMigratorSourceLoginContentViewModel
        : ClientDataMigratorContentHandlerViewModel
    {
        public IClientImportService MigratorService => Wizard.MigratorService;

        public ClientSettingsViewModel SourceClientSettingsViewModel { get; }
        //------------------------------------------------------------
        public ClientDataMigratorSourceLoginContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard)
        {
            AddButton(new ClientDataMigratorButtonViewModel(this, "connect", "Connect", "Connect to the source and start copying", "AppCommandButtonStyle")
                {
                    IsAutoHide = false
                },
                ButtonPosition.Footer);

            // The sub view edits a copy of the source location, which is written back on every
            // change, so the migrator's location always holds what the page shows.
            SourceClientSettingsViewModel = new ClientSettingsViewModel(null, null, null, wizard.DialogService,
                ClientSettingsViewModelFlag.Import, ClientSettingsViewModelTypes.Import, null);
            MigratorService.Location.DeepCopyTo(SourceClientSettingsViewModel.Settings.Current, true, true, true);

            SourceClientSettingsViewModel.Settings.Current.PropertyChanged += Current_PropertyChanged;
            MigratorService.PropertyChanged += MigratorService_PropertyChanged;
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            MigratorService.PropertyChanged -= MigratorService_PropertyChanged;
            SourceClientSettingsViewModel.Settings.Current.PropertyChanged -= Current_PropertyChanged;
            SourceClientSettingsViewModel.Dispose();
            base.Unlink();
        }
        //------------------------------------------------------------
        private void Current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SourceClientSettingsViewModel.Settings.Current.DeepCopyTo(MigratorService.Location, true, true, true);
            _UpdateCommands();
        }
        //------------------------------------------------------------
        private void MigratorService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IClientImportService.IsRunning))
                _UpdateCommands();
        }
        //------------------------------------------------------------
        public override bool CanCommand(string id)
        {
            switch (id)
            {
                case "connect":
                    return !MigratorService.IsRunning && SourceClientSettingsViewModel.Settings.Current.IsSet;
                default:
                    return false;
            }
        }
        //------------------------------------------------------------
        public override void RunCommand(string id)
        {
            if (!CanCommand(id))
                return;

            switch (id)
            {
                case "connect":
                    // IsRunning going true takes the wizard to the source connecting page; a
                    // failure shows in the migrator's progress.
                    MigratorService.PerformUpload().FireAndForget();
                    break;
            }
        }
        //------------------------------------------------------------
    }
}
