using ELTENOR.Client;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Page shown while the migrator connects to the source: its state, information and progress.
    /// </summary>
    public class ClientDataMigratorSourceConnectingContentViewModel
        : ClientDataMigratorContentViewModel
    {
        public IClientImportService MigratorService => Wizard.MigratorService;
        //------------------------------------------------------------
        public ClientDataMigratorSourceConnectingContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard) { }
        //------------------------------------------------------------
    }
}
