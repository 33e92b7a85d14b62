using ELTENOR.Client;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Extra options page (advanced mode): the migrator's import options, set before the run.
    /// </summary>
    public class ClientDataMigratorSourceOptionsContentViewModel
        : ClientDataMigratorContentViewModel
    {
        public IClientImportService MigratorService => Wizard.MigratorService;

        public ClientImportOptions Options => MigratorService.Options;
        //------------------------------------------------------------
        public ClientDataMigratorSourceOptionsContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard) { }
        //------------------------------------------------------------
    }
}
