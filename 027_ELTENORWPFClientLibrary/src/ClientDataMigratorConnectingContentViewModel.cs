/*
 * Wizard page content that owns a ClientStatusViewModel built from the wizard's client service,
 * with false as its second argument. When unlinked, it disposes that status model before running
 * the base unlink, so the status model lives exactly as long as this content.
 */
using ELTENOR.Client;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientDataMigratorConnectingContentViewModel
        : ClientDataMigratorContentViewModel
    {
        public ClientStatusViewModel StatusViewModel { get; }
        //------------------------------------------------------------
        public ClientDataMigratorConnectingContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard)
        {
            StatusViewModel = new ClientStatusViewModel(wizard.ClientService, false);
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            StatusViewModel.Dispose();
            base.Unlink();
        }
        //------------------------------------------------------------
    }
}
