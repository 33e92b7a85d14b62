/*
 * Working-page content that shows client status through a ClientStatusViewModel on the wizard's
 * client service, and disposes it when the page is unlinked.
 */
namespace ELTENOR.WPFClientLibrary
{
    public class ClientDataMigratorWorkingContentViewModel : ClientDataMigratorContentViewModel
  {
    public ClientStatusViewModel StatusViewModel { get; }

    public ClientDataMigratorWorkingContentViewModel(ClientDataMigratorViewModel wizard) : base(wizard)
    {
      StatusViewModel = new ClientStatusViewModel(wizard.ClientService, false);
    }

    protected override void Unlink()
    {
      StatusViewModel.Dispose();

      base.Unlink();
    }


  }
}
