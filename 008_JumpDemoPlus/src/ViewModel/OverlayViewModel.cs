/*
 * Base for overlay views; each subclass reports its OverlayViewTypeEnum.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel;

public abstract class OverlayViewModel : BaseViewModel, IOverlayViewModel
{
  public abstract OverlayViewTypeEnum ViewType { get; }
}
