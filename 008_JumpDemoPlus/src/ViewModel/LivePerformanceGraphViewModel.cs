/*
 * Live-context view model for the performance graph; it passes the live view type and
 * "DisplayGraph" to the base and exposes a chart flag that starts true and is cleared on unlink.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel;

public class LivePerformanceGraphViewModel : BaseContextViewModel
{
  public bool IsChartEnabled
  {
    get => this._IsChartEnabled;
    private set => this.SetProperty<bool>(ref this._IsChartEnabled, value, nameof (IsChartEnabled));
  }

  private bool _IsChartEnabled = true;

  public LivePerformanceGraphViewModel(Context context)
    : base(context, ContextViewTypeEnum.Live, "DisplayGraph")
  {
  }

  protected override void Unlink()
  {
    this.IsChartEnabled = false;
  }
}
