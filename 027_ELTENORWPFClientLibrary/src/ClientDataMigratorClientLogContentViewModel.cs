/*
 * Wizard page content that owns a ClientLogViewModel built from the wizard's client service. When
 * unlinked, it disposes that log model before running the base unlink, so the log model lives
 * exactly as long as this content.
 */
using ELTENOR.Client;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientDataMigratorClientLogContentViewModel
        : ClientDataMigratorContentViewModel
    {
        public ClientLogViewModel LogViewModel { get; }
        //------------------------------------------------------------
        public ClientDataMigratorClientLogContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard) {
            LogViewModel = new ClientLogViewModel(wizard.ClientService);
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            LogViewModel.Dispose();
            base.Unlink();
        }
        //------------------------------------------------------------
    }
}
