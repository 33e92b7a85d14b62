/*
 * Keeps a list of chart view models for the selected trial in step with the shared Context. When
 * the trial's dashboard jump type changes, the list is torn down and rebuilt from that jump type's
 * Charted collection. Athlete, repeat and test-attribute changes are pushed into the existing
 * charts' ChartData without a rebuild. Each outside object it listens to (Context, selected trial,
 * test attributes, Charted) is held in a field so its handler can be removed before a replacement
 * is attached, and Unlink removes them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;

using JumpDemoPlus.Model;
using JumpDemoPlus.Service;



namespace JumpDemoPlus.ViewModel
{

  /// <summary>
  /// List entry that owns one chart view model: Unlink disposes the wrapped chart, so removing and
  /// disposing the item releases its ChartData too.
  /// </summary>
  public class ChartListItemViewModel : BaseViewModel
  {

    public ChartViewModel Chart { get; }

    public ChartListItemViewModel(ChartViewModel chartViewModel)
    {
      Chart = chartViewModel;
    }

    protected override void Unlink()
    {
      Chart?.Dispose();
    }

  }



  public class ChartListViewModel : BaseViewModel
  {

    /// <summary>
    /// Backing store for the list; it is never null, but it is only exposed through Charts while
    /// IsCharts is true.
    /// </summary>
    private ObservableCollection<ChartListItemViewModel> _Charts { get; } = new ObservableCollection<ChartListItemViewModel>();
    private bool _IsCharts;
    private DashboardJumpType _DashboardJumpType;
    private TrialSelect _SelectedTrial;
    private Attributes _TestAttributes;

    public ICommand SingleChartCommand { get; }
    public ICommand ChartDoubleClickCommand { get; }

    public ICommand DragChartCommand { get; }
    public ICommand DropChartCommand { get; }

    public bool IsCharts
    {
      // Setting true only sticks when at least one chart exists, so after a rebuild that found no
      // charts IsCharts stays false and Charts reads null; Charts is named as a dependant so
      // bindings re-read it.
      set => SetPropertyWithDependants(ref _IsCharts, value && _Charts.Count > 0, nameof(Charts), nameof(IsCharts));
      get => _IsCharts;
    }

    /// <summary>
    /// Null rather than an empty list when there is nothing to show.
    /// </summary>
    public IList Charts => IsCharts ? _Charts : null;

    private Context Context { get; }
    private Config Config { get; }
    private ICacheService CacheService { get; }
    private IAppStateService AppStateService { get; }

    /// <summary>
    /// Entity ids of the loaded test-attribute values in OrderedLoadedItems order, skipping items
    /// with no value or id; null when no attributes are attached. The Select and Where run lazily,
    /// each time a chart enumerates the result.
    /// </summary>
    private IEnumerable<EntityId> _TestAttributeValueIds => _TestAttributes?.OrderedLoadedItems.
                                                              Select(item => item.Value?.EntityId).Where(id => id != null);

    /// <summary>
    /// When true, only charts flagged IsMulti are built.
    /// </summary>
    public bool IsListed { get; }

    public ChartListViewModel(
      Context context,
      Config config,
      ICommandService commandService,
      ICacheService cacheService,
      IAppStateService appStateService,
      bool isListed)
      : base()
    {
      Context = context;
      Config = config;
      CacheService = cacheService;
      AppStateService = appStateService;

      IsListed = isListed;

      // Single and double click share the command service's single-chart action.
      SingleChartCommand = ChartDoubleClickCommand = commandService.ActionSingleChartCommand;

      DragChartCommand = DragDropBehaviour.CreateListReorderDragCommand<ChartListItemViewModel>(_Charts);
      // Both commands work over _Charts; the drop callback also moves the matching chart
      // definition in the jump type's Charted collection.
      DropChartCommand = DragDropBehaviour.CreateListReorderDropCommand<ChartListItemViewModel>(_Charts, _DropChartCommandExecuted);

      Context.PropertyChanged += Context_PropertyChanged;

      // Test attributes must be bound before _UpdateCharts, because new ChartData reads
      // _TestAttributeValueIds from that field.
      _UpdateTestAttributes();
      _UpdateSelectedTrial();
      _UpdateCharts();
    }

    protected override void Unlink()
    {
      // Charts is hidden first so bindings drop the list before its items are disposed.
      IsCharts = false;

      _ClearSelectedTrial();
      _ClearTestAttributes();
      _ClearCharts();
      // Needed separately because _ClearCharts only releases the jump type when charts existed.
      _ClearJumpType();

      Context.PropertyChanged -= Context_PropertyChanged;

      DragDropBehaviour.UnlinkListReorderDropCommand<ChartListItemViewModel>(DropChartCommand);
      DragDropBehaviour.UnlinkListReorderDragCommand<ChartListItemViewModel>(DragChartCommand);
    }

    /// <summary>
    /// Any change to the charted definitions rebuilds the whole list rather than patching it.
    /// </summary>
    private void Charted_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      _UpdateCharts();
    }

    private void Charted_ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      _UpdateCharts();
    }

    private void Context_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // A new selected trial moves the RepeatIdx subscription, then decides between an in-place
      // update and a rebuild.
      if (e.PropertyName == nameof(Context.SelectedTrial))
      {
        _UpdateSelectedTrial();
        _UpdateChartTrials();
      }
      else if (e.PropertyName == nameof(Context.Athlete))
        _UpdateChartAthletes();
      else if (e.PropertyName == nameof(Context.SequenceDefn))
      {
        // A new sequence definition brings its own attribute collection, so the subscription is
        // moved before values are pushed.
        _UpdateTestAttributes();

        _UpdateChartTestAttributes();
      }
    }

    private void _TestAttributes_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(Attributes.OrderedLoadedItems))  // we are not interested in the individual Attribute properties
        _UpdateChartTestAttributes();
    }

    private void _SelectedTrial_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only the repeat index matters; other trial properties reach the charts through Context.
      if (e.PropertyName == nameof(TrialSelect.RepeatIdx))
        _UpdateChartReps();
    }

    private void _ClearCharts()
    {
      IsCharts = false;

      if (_Charts.Count != 0)
      {
        // Copied so the collection is emptied, and bindings detached, before each item is
        // disposed.
        var temp = _Charts.ToArray();

        _Charts.Clear();

        foreach (var chart in temp)
          chart.Dispose();

        // Releasing the jump type makes the next _UpdateTrial see a change and subscribe again.
        _ClearJumpType();
      }
    }

    private void _ClearJumpType()
    {
      if (_DashboardJumpType != null)
      {
        _DashboardJumpType.Charted.ItemPropertyChanged -= Charted_ItemPropertyChanged;

        _DashboardJumpType.Charted.CollectionChanged -= Charted_CollectionChanged;

        _DashboardJumpType = null;
      }
    }

    private void _ClearTestAttributes()
    {
      if (_TestAttributes != null)
      {
        _TestAttributes.PropertyChanged -= _TestAttributes_PropertyChanged;

        _TestAttributes = null;
      }
    }

    private void _UpdateTestAttributes()
    {
      _ClearTestAttributes();

      // Null when there is no sequence definition, leaving no attribute subscription.
      _TestAttributes = Context.SequenceDefn?.TestAttributes;

      if (_TestAttributes != null)
        _TestAttributes.PropertyChanged += _TestAttributes_PropertyChanged;
    }

    private void _ClearSelectedTrial()
    {
      if (_SelectedTrial != null)
      {
        _SelectedTrial.PropertyChanged -= _SelectedTrial_PropertyChanged;

        _SelectedTrial = null;
      }
    }

    private void _UpdateSelectedTrial()
    {
      _ClearSelectedTrial();

      _SelectedTrial = Context.SelectedTrial;

      if (_SelectedTrial != null)
        _SelectedTrial.PropertyChanged += _SelectedTrial_PropertyChanged;
    }

    /// <summary>
    /// Returns the trial data and repeat index and rebinds the jump type when the looked-up
    /// dashboard jump type is a different instance. For example, a move to another trial of the
    /// same jump type gives refill false, so charts are updated in place.
    /// </summary>
    private Trial _UpdateTrial(
      out bool refill,      // chart data need to be reset and filled
      out int? rep)         // repeat index (or null if no repeat selected)
    {
      var selectedTrial = Context.SelectedTrial;
      var trial = selectedTrial?.ItemData;
      var jump = selectedTrial?.Jump;
      // A repeat index is only passed when the trial is a repeat.
      rep = selectedTrial?.IsRepeat == true ? (int?)selectedTrial.RepeatIdx : null;

      // With no jump, t is null, which detaches any current jump type below.
      var t = jump == null ? null : Config.Dashboard.FindJumpType(jump.JumpType.TypeId);

      var r = !Object.ReferenceEquals(t, _DashboardJumpType);

      // Without trial data nothing is refilled, even if the jump type changed.
      refill = trial != null && r;

      if (r)
      {
        _ClearJumpType();

        if (t != null)
        {
          _DashboardJumpType = t;

          _DashboardJumpType.Charted.CollectionChanged += Charted_CollectionChanged;

          _DashboardJumpType.Charted.ItemPropertyChanged += Charted_ItemPropertyChanged;
        }
      }

      return trial;
    }

    private void _UpdateCharts()
    {
      _ClearCharts();

      var trial = _UpdateTrial(
        out bool refill,        // chart data need to be reset and filled
        out int? rep);          // repeat index (or null if no repeat selected)

      // No trial or no configured jump type leaves the list empty and IsCharts false.
      if (trial == null || _DashboardJumpType == null)
        return;

      foreach (var chart in _DashboardJumpType.Charted)
        if (!IsListed || chart.IsMulti)
        {
          var data = new ChartData(
            Context.Index,
            Context.Athlete,
            Context.SelectedTrial?.Jump,
            trial, rep,
            _TestAttributeValueIds,
            chart,
            CacheService.HistoryCache
            );

          // Create returns null for chart types it has no view model for; the data is then
          // disposed here because nothing else owns it.
          var chartVm = ChartViewModel.Create(data, true);
          if (chartVm != null)
            _Charts.Add(new ChartListItemViewModel(chartVm));
          else
            data.Dispose();
        }

      // Stays false if every chart was skipped.
      IsCharts = true;
    }

    private void _UpdateChartTrials()
    {
      var trial = _UpdateTrial(
        out bool refill,      // chart data need to be reset and filled
        out int? rep);        // repeat index (or null if no repeat selected)

      // Losing the trial empties the list; a changed jump type rebuilds it; otherwise existing
      // charts just take the new jump, trial and repeat.
      if (trial == null)
        _ClearCharts();
      else if (refill)
        _UpdateCharts();
      else
      {
        var jump = Context.SelectedTrial?.Jump;
        foreach (var item in _Charts)
          item.Chart.ChartData.SetJumpTrialRep(jump, trial, rep);
      }
    }

    private void _UpdateChartReps()
    {
      // Same repeat rule as in _UpdateTrial: null unless the trial is a repeat.
      var repetition = Context.SelectedTrial?.IsRepeat == true ? (int?)Context.SelectedTrial.RepeatIdx : null;

      foreach (var item in _Charts)
        item.Chart.ChartData.Rep = repetition;
    }

    private void _UpdateChartAthletes()
    {
      var athlete = Context.Athlete;

      foreach (var item in _Charts)
        item.Chart.ChartData.Athlete = athlete;
    }

    private void _UpdateChartTestAttributes()
    {
      var attrValIds = _TestAttributeValueIds;

      foreach (var item in _Charts)
        item.Chart.ChartData.TestAttributes = attrValIds;
    }

    /// <summary>
    /// Only the chart definitions are used; the indices are ignored, and nothing happens when no
    /// jump type is bound.
    /// </summary>
    private void _DropChartCommandExecuted(ChartListItemViewModel src, ChartListItemViewModel dest, int sidx, int didx)
    {
      if (_DashboardJumpType == null)
        return;

      // move the chart in the DashboardJumpType
      _DashboardJumpType.Charted.MoveObject(src.Chart.ChartData.Chart, dest.Chart.ChartData.Chart);
    }

  }

}
