/*
 * Base for window view models. It registers itself with the navigate service on construction and
 * removes that registration on unlink.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel;

public abstract class WindowViewModel : BaseViewModel, IWindowViewModel
{
  public abstract WindowTypeEnum ViewType { get; }

  public WindowViewModel()
  {
    // Registration is skipped when no navigate service is available.
    this.NavigateService?.SetWindowViewModel((IWindowViewModel) this);
  }

  protected override void Unlink()
  {
    this.NavigateService?.ClearWindowViewModel((IWindowViewModel) this);
  }
}
