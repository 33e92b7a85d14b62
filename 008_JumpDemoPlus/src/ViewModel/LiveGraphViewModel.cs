/*
 * Owns the graph area for one context: a main graph, which is a force or a performance graph, and
 * an optional asymmetry graph. Showing a graph creates its view model, and hiding it sets the
 * property to null. The private setters dispose the replaced instance. Performance mode hides the
 * asymmetry graph and swaps a main graph already shown for the other kind. Unlink drops both
 * children.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
public class LiveGraphViewModel : BaseContextViewModel
{

  #region Properties

  private bool _IsPerformance;
  public bool IsPerformance
  {
    get { return _IsPerformance; }
    set
    {
      // The early exit stops an unchanged value from rebuilding the graph below.
      if (value == _IsPerformance)
        return;
      SetProperty(ref _IsPerformance, value);
      // Performance mode excludes the asymmetry graph, so turning it on hides that graph; turning
      // it off does not bring it back.
      if (value)
        IsLiveAsymGraphShown = false;
      // Only a graph already shown is rebuilt, so it picks up the new mode; the setter disposes
      // the old one.
      if (IsLiveGraphShown)
        LiveForceGraphViewModel = CreateLiveGraph();
    }
  }

  private IBaseContextViewModel _LiveForceGraphViewModel;
  public IBaseContextViewModel LiveForceGraphViewModel
  {
    get { return _LiveForceGraphViewModel; }
    private set
    {
      var priorVM = _LiveForceGraphViewModel;
      // The prior instance is disposed only when the reference really changes, so assigning the
      // same view model again leaves it alive.
      if (!SetPropertyOnReferenceChange(ref _LiveForceGraphViewModel, value))
        return;
      priorVM?.Dispose();
    }
  }

  private IBaseContextViewModel _LiveAsymmetryGraphViewModel;
  public IBaseContextViewModel LiveAsymmetryGraphViewModel
  {
    get { return _LiveAsymmetryGraphViewModel; }
    private set
    {
      var priorVM = _LiveAsymmetryGraphViewModel;
      if (!SetPropertyOnReferenceChange(ref _LiveAsymmetryGraphViewModel, value))
        return;
      priorVM?.Dispose();
    }
  }

  public bool IsLiveGraphShown
  {
    get { return LiveForceGraphViewModel != null; }
    set
    {
      // After Unlink nothing may be shown, so every request becomes a hide.
      if (IsUnlinked)
        value = false;
      if (value == IsLiveGraphShown)
        return;
      LiveForceGraphViewModel = value ? CreateLiveGraph() : null;
      OnPropertyChanged("IsLiveGraphShown");
    }
  }

  public bool IsLiveAsymGraphShown
  {
    get { return LiveAsymmetryGraphViewModel != null; }
    set
    {
      // The asymmetry graph needs the main graph and is not allowed in performance mode; in those
      // cases, as after Unlink, the request becomes a hide.
      if (IsUnlinked || !IsLiveGraphShown || IsPerformance)
        value = false;
      if (value == IsLiveAsymGraphShown)
        return;
      LiveAsymmetryGraphViewModel = value ? new LiveAsymmetryGraphViewModel(Context) : null;
      OnPropertyChanged("IsLiveAsymGraphShown");
    }
  }

  #endregion
  //============================================================================
  #region Construction

  public LiveGraphViewModel(Context context)
    : base(context, ContextViewTypeEnum.Live, "Graph")
  {
  }

  #endregion
  //============================================================================
  #region Unlink

  protected override void Unlink()
  {
    // Both setters dispose their old instances, so this releases every child graph.
    LiveAsymmetryGraphViewModel = null;
    LiveForceGraphViewModel = null;
  }

  #endregion
  //============================================================================
  #region Methods

  private IBaseContextViewModel CreateLiveGraph()
  {
    // Read when the graph is created; changing IsPerformance recreates a graph already shown.
    if (IsPerformance)
      return new LivePerformanceGraphViewModel(Context);
    else
      return new LiveForceGraphViewModel(Context);
  }

  #endregion
  //============================================================================
}
}
