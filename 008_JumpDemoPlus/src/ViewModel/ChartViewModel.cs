using System;

using ELTENOR.Model;
using ELTENOR.WPFLibrary;
using JumpDemoPlus.Model;


namespace JumpDemoPlus.ViewModel
{

  /// <summary>
  /// Base class for JumpDemo Chart view models.
  /// This class is responsible for determining suitable bounds for chart coordinates.
  /// The bounds are chosen a little wider than the strictly required limits in order to expedite
  /// the rendering of subsequent charts on a common scale (such as the history readouts in many
  /// of the individual chart displays).
  /// </summary>
  public class ChartViewModel : BaseViewModel
  {
    #region internal operations

    /// <summary>
    /// Owned by this view model and disposed on unlink.
    /// </summary>
    protected ChartData _ChartData;

    protected ChartViewModel(ChartData data,
                             int minticks = 10,
                             bool inczero = true,
                             bool incStdDev = true)
      : base()
    {
      _ChartData = data;
      // At least one tick, so the range is never divided by zero.
      _MinTicks = minticks < 1 ? 1 : minticks;
      _IncZero = inczero;
      _IncStdDev = incStdDev;

      _CalculateLimits();
      _CalculateFormat();

      _ChartData.Updated += _ChartData_Updated;
    }

    protected override void Unlink()
    {
      _ChartData.Updated -= _ChartData_Updated;

      // The field is cleared and the change raised before disposal, so bindings release the data
      // before it is disposed.
      var temp = _ChartData;
      _ChartData = null;
      OnPropertyChanged(nameof(ChartData));
      temp.Dispose();
    }

    private void _ChartData_Updated(object sender, EventArgs e)
    {
      OnChartDataUpdated();
    }

    // interval bands within each order of magnitude: 1, 2 and 5
    public static readonly double[] IntervalBands = new double[] { 0, Math.Log10(2), Math.Log10(5) };

    protected virtual void OnChartDataUpdated()
    {
      _CalculateLimits();
    }

    /// <summary>
    ///  Given a range of numbers from 0 (excluded) to the given value (included) 
    ///   with at least a minimum number of numbers in the range,
    ///  calculate the order of magnitude and general interval for the numbers.
    /// </summary>
    /// <returns>
    ///   The sum of the order of the range and the interval band (0, Log2, Log5).
    ///    The actual interval is 10 ^ (order, log2, log5)
    /// </returns>
    public static double CalculateOrder(double range, int least)
    {
      // A nonpositive range or tick count gives order 0, which is an interval of 1.
      if ((range <= 0) || (least < 1))
        return 0;

      // For a range of 37 with 10 ticks, the log of 3.7 is 0.568. The order is 0 and the band is
      // log 2, so the interval is 10^0.301, which is 2.
      var exact = Math.Log10(range / least);
      var order = Math.Floor(exact);
      var inter = exact - order;
      var upper = 0d;

      // look for the largest interval band less than or equal to the given fractional order
      for (int i = IntervalBands.Length - 1; i >= 0; i--)
      {
        upper = IntervalBands[i];
        if (inter >= upper)
          break;
      }

      // return order and corresponding band
      return order + upper;
    }

    /// <summary>
    ///   For a given value and an "interval",
    ///    calculate the lower boundary below the value that is an integer multiple of the interval.
    /// </summary>
    public static double CalculateLower(double value, double interval)
    {
      // Zero stays zero; with an interval of 2, -3.1 gives -4.
      if ((value == 0) || (interval <= 0))
        return value;

      return Math.Floor(value / interval) * interval;
    }

    /// <summary>
    ///   For a given value and an "interval",
    ///    calculate the upper boundary above the value that is an integer multiple of the interval.
    /// </summary>
    public static double CalculateUpper(double value, double interval)
    {
      // With an interval of 2, 7.3 gives 8.
      if (interval <= 0)
        return value;

      return Math.Ceiling(value / interval) * interval;
    }

    private void _CalculateLimits()
    {
      // The limits are left unchanged unless a valid result has both overall bounds.
      if ((_ChartData != null) && _ChartData.IsResultValid
            && _ChartData.UpperOverall != null && _ChartData.LowerOverall != null)
      {
        var upper = _ChartData.UpperOverall.ScaledValue;
        var lower = _ChartData.LowerOverall.ScaledValue;

        // in case we are sloppy
        if (lower > upper)
        {
          var tmp = lower; lower = upper; upper = tmp;
        }

        if (_IncStdDev && _ChartData.IsHistoryStdDev)
        {
          if (_ChartData.UpperStdDevHistory != null && _ChartData.UpperStdDevHistory.ScaledValue > upper)
            upper = _ChartData.UpperStdDevHistory.ScaledValue;

          if (_ChartData.LowerStdDevHistory != null && _ChartData.LowerStdDevHistory.ScaledValue < lower)
            lower = _ChartData.LowerStdDevHistory.ScaledValue;
        }

        // For an asymmetry, the range is made symmetric about zero; lower -3 and upper 7 give -7
        // and 7.
        if (_ChartData.IsResultAsymmetry)
        {
          upper = Math.Max(Math.Abs(upper), Math.Abs(lower));
          lower = -upper;
        }
        // result is all positive or all negative
        else if (_IncZero)
        {
          // unless we wish it otherwise (by setting _IncZero=false), we always want to include zero in the chart
          //  if _IncZero==false, we don't care about zeros, just include all the data as tightly as possible
          if (upper > 0 && lower > 0)
            lower = 0;
          else if (lower < 0 && upper < 0)
            upper = 0;
        }

        // Example: lower 0 and upper 37 with 10 ticks give an interval of 2 and limits 0 to 38.
        var O = CalculateOrder(upper - lower, _MinTicks);                 // logarithmic order
        var A = Math.Pow(10, O);                                          // absolute/linear order
        var mn = CalculateLower(lower, A);
        var mx = CalculateUpper(upper, A);

        // only update when the limits have changed
        if (mx != Maximum || mn != Minimum || A != Interval)
        {
          // IsValid is cleared while the limits change, so listeners can ignore values that are
          // only half updated.
          IsValid = false;
          Interval = A;
          Minimum = mn;
          Maximum = mx;
          BarZero = _CalculateBarZero(mn, mx);
          IsZeroShown = (mx > 0) && (mn < 0);
          IsValid = true;
        }
      }
    }

    private void _CalculateFormat()
    {
      var term = _ChartData?.ResultTerm;
      if (term == null)
        return;

      var decimals = term.ResultFormatDPs;
      var units = term.ResultUnit.UnitString(false);
      // The units are quoted so that the format string prints their characters literally.
      if (units.Length != 0)
        units = "'" + units + "'";

      // With no decimal places the value is shown as an integer; otherwise up to two decimal
      // places are shown.
      if (decimals < 1)
        Format = "#0#" + units;
      else
        Format = "#0.0#" + units;
    }

    /// <summary>
    /// Gives the baseline for bars: zero when the range spans it, otherwise the limit nearest zero.
    /// For an empty or inverted range it is the upper limit.
    /// </summary>
    private double _CalculateBarZero(double lower, double upper)
    {
      if (lower >= upper)
        return upper;
      if ((lower > 0) && (upper > 0))
        return lower;
      if ((lower < 0) && (upper < 0))
        return upper;
      return 0;
    }

    #endregion

    #region factory

    /// <summary>
    /// Returns null for missing data or an unknown chart type; the caller then still owns the data.
    /// </summary>
    public static ChartViewModel Create(ChartData data, bool isListed)
    {
      if (data == null || data.Chart == null)
        return null;

      ChartViewModel chart;

      switch (data.Chart.Type)
      {
        case DashboardChartEnum.None: chart = new ChartViewModel(data); break;
        case DashboardChartEnum.List: chart = new ListChartViewModel(data); break;
        case DashboardChartEnum.LineChart: chart = new LineChartViewModel(data); break;
        case DashboardChartEnum.BarChart: chart = new BarChartViewModel(data); break;
        case DashboardChartEnum.CircleGauge: chart = new CircleGaugeViewModel(data); break;
        case DashboardChartEnum.HemiGauge: chart = new HemiGaugeViewModel(data); break;
        case DashboardChartEnum.HorzBarGauge: chart = new HorzBarGaugeViewModel(data); break;
        case DashboardChartEnum.VertBarGauge: chart = new VertBarGaugeViewModel(data); break;
        default: return null;
      }

      chart.IsListed = isListed;

      return chart;
    }

    #endregion

    #region properties

    public ChartData ChartData { get { return _ChartData; } }

    private bool _IsValid;
    public bool IsValid { get { return _IsValid; } private set { SetProperty(ref _IsValid, value); } }

    private bool _IsListed;
    public bool IsListed { get { return _IsListed; } private set { SetProperty(ref _IsListed, value); } }

    private double _Minimum;
    public double Minimum { get { return _Minimum; } private set { SetProperty(ref _Minimum, value); } }

    private double _Maximum;
    public double Maximum { get { return _Maximum; } private set { SetProperty(ref _Maximum, value); } }

    private double _BarZero;
    public double BarZero { get { return _BarZero; } private set { SetProperty(ref _BarZero, value); } }

    private bool _IsZeroShown;
    public bool IsZeroShown { get { return _IsZeroShown; } private set { SetProperty(ref _IsZeroShown, value); } }

    private double _Interval;
    public double Interval { get { return _Interval; } private set { SetProperty(ref _Interval, value); } }

    private string _Format;
    public string Format { get { return _Format; } private set { SetProperty(ref _Format, value); } }

    private int _MinTicks;
    private bool _IncZero;
    private bool _IncStdDev;

    #endregion

  }

  /// <summary>
  /// Chart view model for displaying a list of values, optionally with history.
  /// </summary>
  public class ListChartViewModel : ChartViewModel
  {

    private bool _IsHistoryListWanted = true;
    private bool _IsHistoryListShown;

    public bool IsHistoryListWanted
    {
      set { if (SetProperty(ref _IsHistoryListWanted, value)) _updateIsHistoryListShown(); }
      get { return _IsHistoryListWanted; }
    }
    public bool IsHistoryListShown { get { return _IsHistoryListShown; } private set { SetProperty(ref _IsHistoryListShown, value); } }


    public ListChartViewModel(ChartData data)
      : base(data)
    {
      _updateIsHistoryListShown();
    }

    /// <summary>
    /// History may be wanted while none is loaded, so both conditions are needed.
    /// </summary>
    private void _updateIsHistoryListShown()
    {
      // IsHistoryListWanted might be true, but no history is loaded.
      IsHistoryListShown = IsHistoryListWanted && _ChartData?.IsHistoryValid == true;
    }

    protected override void OnChartDataUpdated()
    {
      // The limits are recalculated before this, so the history visibility follows the new data.
      base.OnChartDataUpdated();

      _updateIsHistoryListShown();
    }

  }

  /// <summary>
  /// Chart view model for showing an athlete's progress (such as session/history of trials).
  /// </summary>
  public class LineChartViewModel : ChartViewModel
  {
    public LineChartViewModel(ChartData data)
      : base(data)
    { }
  }

  /// <summary>
  /// Chart view model for showing an athlete's combined result
  /// as a percentage of their history and/or results of other athletes.
  /// </summary>
  public class BarChartViewModel : ChartViewModel
  {
    public BarChartViewModel(ChartData data)
      : base(data)
    { }
  }

  /// <summary>
  /// Chart view model for showing an athlete's combined result
  /// as an progress around a circle, showing a numeric reading in the center.
  /// </summary>
  public class CircleGaugeViewModel : ChartViewModel
  {
    public CircleGaugeViewModel(ChartData data)
      : base(data)
    { }
  }

  /// <summary>
  /// Chart view model for showing an athlete's combined result as an
  /// progress around a semi circle, showing a numeric reading, such as "2.0x" in the center.
  /// </summary>
  public class HemiGaugeViewModel : ChartViewModel
  {
    public HemiGaugeViewModel(ChartData data)
      : base(data, 6)
    { }
  }

  /// <summary>
  /// Chart view model for showing a progress bar relative to a maximum bar width
  /// that represents the athletes' combined result out of total demonstrated by the athlete and/or other athletes.
  /// </summary>
  public class HorzBarGaugeViewModel : ChartViewModel
  {
    public HorzBarGaugeViewModel(ChartData data)
      : base(data, 4)
    { }
  }

  /// <summary>
  /// Chart view model for showing a progress bar relative to a maximum bar height
  /// that represents the athletes' combined result out of total demonstrated by the athlete and/or other athletes.
  /// </summary>
  public class VertBarGaugeViewModel : ChartViewModel
  {
    public VertBarGaugeViewModel(ChartData data)
      : base(data, 4)
    { }
  }

}
