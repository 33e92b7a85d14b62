/*
 * Base for view models tied to one Context: the constructor sets the context, a view kind and a
 * usage label once, and ToString appends all three to the base text.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;

namespace JumpDemoPlus.ViewModel
{
public abstract class BaseContextViewModel : BaseViewModel, IBaseContextViewModel
{
  protected ContextViewTypeEnum _View;

  public Context Context { get; }
  public string Usage { get; }

  public BaseContextViewModel(Context context, ContextViewTypeEnum view, string usage)
  {
    Context = context;
    _View = view;
    Usage = usage;
  }

  public override string ToString()
  {
    return base.ToString() + ", " + Usage + " " + _View.ToValueString() + " " + Context.GetInfo();
  }
}
}
