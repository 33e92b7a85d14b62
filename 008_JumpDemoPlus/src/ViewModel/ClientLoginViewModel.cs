/*
 * Main view for client login. It builds a client settings view model in basic-login mode over
 * local, engineer-login, database-service and testing locations, titles it Credentials, and
 * disposes it on Unlink.
 */
using ELTENOR.Client;
using ELTENOR.WPFClientLibrary;

using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
  public class ClientLoginViewModel : MainViewModel
  {

    public override MainViewTypeEnum ViewType
    {
      get { return MainViewTypeEnum.ClientLogin; }
    }

    public ClientSettingsViewModel ClientSettingsViewModel { get; private set; }

    public ClientLoginViewModel()
      : base()
    {
      // Every location type is shown, and the login and connection controls are enabled through
      // the flag.
      ClientSettingsViewModel = new ClientSettingsViewModel(
        ClientSettingsService,
        ClientService,
        null,
        DialogService,
        ClientSettingsViewModelFlag.BasicLogin,
        ClientSettingsViewModelTypes.Local | ClientSettingsViewModelTypes.EngineerLogin | ClientSettingsViewModelTypes.DatabaseService | ClientSettingsViewModelTypes.Testing,
        null
        );
      ClientSettingsViewModel.Title = "Credentials";
    }

    /// <summary>
    /// Disposes the settings view model created in the constructor.
    /// </summary>
    protected override void Unlink()
    {
      ClientSettingsViewModel.Dispose();
    }
    
  }

}
