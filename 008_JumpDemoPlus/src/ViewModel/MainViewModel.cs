/*
 * Base for main views; each subclass reports its MainViewTypeEnum.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel;

public abstract class MainViewModel : BaseViewModel, IMainViewModel
{
  public abstract MainViewTypeEnum ViewType { get; }
}
