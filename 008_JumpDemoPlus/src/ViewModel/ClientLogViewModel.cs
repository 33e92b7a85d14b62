/*
 * Window view model for the client log: it creates the library's log view model over the base
 * client service and disposes it on Unlink before the base cleanup runs.
 */
using ELTENOR.WPFClientLibrary;

using JumpDemoPlus.Service;


namespace JumpDemoPlus.ViewModel
{
  public class ClientLogViewModel : WindowViewModel
  {
    public override WindowTypeEnum ViewType
    {
      get { return WindowTypeEnum.ClientLog; }
    }

    public ClientLogViewModel()
      : base()
    {
      LogViewModel = new ELTENOR.WPFClientLibrary.ClientLogViewModel(ClientService);
    }

    public ELTENOR.WPFClientLibrary.ClientLogViewModel LogViewModel { get; private set; }

    #region BaseViewModel implementation

    protected override void Unlink()
    {
      LogViewModel?.Dispose();
      LogViewModel = null;
      base.Unlink();
    }

    #endregion

  }

}
