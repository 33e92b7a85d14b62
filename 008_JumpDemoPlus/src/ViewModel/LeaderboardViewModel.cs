/*
 * Builds a leaderboard for one jump type by fetching entries from the client service's Tests API
 * and merging them into RawItems, then publishes a Position-sorted copy as Items. Changes to
 * config, time filter, picker selection, result term, searched attribute, context athletes and
 * client updates all funnel into _PromptLeaderboard. It accumulates LeaderboardFlag bits and after
 * 100 ms lets _UpdateLeaderboard consume them in one pass. The constructor subscribes to each
 * source and seeds every derived property; Unlink removes the subscriptions and clears the rows.
 * IsRunning follows the service state, gates fetching, and empties the list when it turns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;
using ResultTerm = ELTENOR.Model.ResultTerm;

namespace JumpDemoPlus.ViewModel;

/// <summary>
/// One leaderboard row: the flags saying which data it came from, its rank, the athlete and the
/// score.
/// </summary>
public class LeaderboardItem
{
  public LeaderboardFlag Flags { get; set; }

  public bool IsHistory => Flags.HasFlag(LeaderboardFlag.History);

  public bool IsLive => Flags.HasFlag(LeaderboardFlag.Live);

  public int Position { get; set; }

  public Guid AthleteId { get; set; }

  public EvaluationResult Score { get; set; }

  public override string ToString()
  {
    return $"P{this.Position} {this.Flags} {this.AthleteId} {this.Score}";
  }
}

public class LeaderboardViewModel : ELTENOR.WPFLibrary.BaseViewModel
{
  private Dispatcher Dispatcher { get; }

  public Config Config { get; }

  private ICacheService CacheService { get; }

  public IAppStateService AppStateService { get; }

  public AppState AppState => this.AppStateService.AppState;

  private ObservableItemCollection<Context> Contexts => this.AppState.Contexts;

  public IAthleteSelectService AthleteSelectService { get; }

  public IClientService ClientService { get; }

  public List<LeaderboardItem> RawItems { get; } = new List<LeaderboardItem>();

  private bool _IsRunning = false;

  public bool IsRunning
  {
    get => this._IsRunning;
    // Returns early when the value is unchanged, so repeated service-state events do nothing.
    // Turning on requests a full refresh, and turning off empties RawItems and Items.
    private set
    {
      if (!this.SetProperty<bool>(ref this._IsRunning, value, nameof (IsRunning)))
        return;
      if (this.IsRunning)
        this._PromptLeaderboard(LeaderboardFlag.All);
      else
        this._Clear();
    }
  }

  private ResultTerm _ResultTerm;

  public JumpTypeSelectViewModel JumpTypeSelectViewModel { get; }

  public ResultTerm ResultTerm
  {
    get => this._ResultTerm;
    private set
    {
      // A null term, as when the selected jump type has no single source, is replaced by one built
      // from the zero Result and ResultLimb values, so this setter never stores null.
      if (value == null)
        value = new ResultTerm(Results.GetResultDefinition((Result) 0), (ResultLimb) 0);
      if (!this.SetProperty<ResultTerm>(ref this._ResultTerm, value, nameof (ResultTerm)))
        return;
      this._PromptLeaderboard(LeaderboardFlag.All);
    }
  }

  private int _LeaderCount = 10;

  public int LeaderCount
  {
    get => this._LeaderCount;
    set
    {
      // Only the fetched history depends on the count, so it requests History rather than All.
      if (!this.SetProperty<int>(ref this._LeaderCount, value, nameof (LeaderCount)))
        return;
      this._PromptLeaderboard(LeaderboardFlag.History);
    }
  }

  public int HistoryCount => (int) this.Config.HistoryCount;

  public TimeFilterModel TimeFilter => this.Config.HistoryTimeFilter;

  private List<EntityId> _ContextAthleteIds = new List<EntityId>();

  public List<EntityId> ContextAthleteIds
  {
    get => this._ContextAthleteIds;
    private set
    {
      if (value == null)
        value = new List<EntityId>();
      // Returns early when ContentEquals reports the same ids or the reference setter reports no
      // change; only a real change requests a Live refresh.
      if (value.ContentEquals<EntityId>((IReadOnlyList<EntityId>) this._ContextAthleteIds) || !this.SetPropertyOnReferenceChange<List<EntityId>>(ref this._ContextAthleteIds, value, nameof (ContextAthleteIds)))
        return;
      this._PromptLeaderboard(LeaderboardFlag.Live);
    }
  }

  private AttributeValue _AttributeValue;

  public AttributeValue AttributeValue
  {
    get => this._AttributeValue;
    private set
    {
      if (!this.SetProperty<AttributeValue>(ref this._AttributeValue, value, nameof (AttributeValue)))
        return;
      this._PromptLeaderboard(LeaderboardFlag.History);
    }
  }

  private List<LeaderboardItem> _Items = (List<LeaderboardItem>) null;

  public List<LeaderboardItem> Items
  {
    get => this._Items;
    private set
    {
      // _UpdateItems always assigns a newly built list, so each rebuild is a new reference here.
      this.SetPropertyOnReferenceChange<List<LeaderboardItem>>(ref this._Items, value, nameof (Items));
    }
  }

  public LeaderboardViewModel(
    JumpDemoPlus.Model.Config config,
    ICacheService cacheService,
    IAppStateService appStateService,
    IAthleteSelectService athleteSelectService,
    IClientService clientService)
  {
    // Captured so ClientService_Update can post its refresh back to the thread that created this
    // view model.
    this.Dispatcher = Dispatcher.CurrentDispatcher;
    this.Config = config;
    this.CacheService = cacheService;
    this.AppStateService = appStateService;
    this.AthleteSelectService = athleteSelectService;
    this.ClientService = clientService;
    // The picker lists the jump types configured on the dashboard. Its SelectedId changes are
    // later written back to Config.LeaderboardJumpTypeId.
    this.JumpTypeSelectViewModel = new JumpTypeSelectViewModel(this.Config.Dashboard.JumpTypes.Select<DashboardJumpType, JumpType>(jt => jt.JumpType), (JumpType) null, true, (JumpType) null, false);
    this.Config.PropertyChanged += new PropertyChangedEventHandler(this.Config_PropertyChanged);
    this.Config.Dashboard.PropertyChanged += new PropertyChangedEventHandler(this.Dashboard_PropertyChanged);
    this.TimeFilter.PropertyChanged += new PropertyChangedEventHandler(this.TimeFilter_PropertyChanged);
    this.AppState.PropertyChanged += new PropertyChangedEventHandler(this.AppState_PropertyChanged);
    this.Contexts.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Contexts_CollectionChanged);
    this.Contexts.ItemPropertyChanged += new PropertyChangedEventHandler(this.Contexts_ItemPropertyChanged);
    // Hooks the Trials of contexts already present; later additions and removals are handled in
    // Contexts_CollectionChanged.
    this._LinkContexts((IEnumerable<Context>) this.Contexts, true);
    this.AthleteSelectService.PropertyChanged += new PropertyChangedEventHandler(this.AthleteSelectService_PropertyChanged);
    this.ClientService.PropertyChanged += new PropertyChangedEventHandler(this.ClientService_PropertyChanged);
    this.ClientService.Update += new EventHandler<UpdateEventArgs>(this.ClientService_Update);
    this.JumpTypeSelectViewModel.PropertyChanged += new PropertyChangedEventHandler(this.JumpTypeSelectViewModel_PropertyChanged);
    // Order matters. IsRunning is set first so the prompts raised by later setters can fetch, and
    // _UpdateJumpType sets the picker before _UpdateResultTerm looks the id up. The final
    // _UpdateLeaderboard consumes the accumulated flags at once, so the delayed prompt then finds
    // None and returns. When not running, that call simply discards the flags.
    this._UpdateRunning();
    this._UpdateJumpType();
    this._UpdateResultTerm();
    this._UpdateAthletes();
    this._UpdateAttributeValue();
    this._UpdateTrials();
    this._UpdateItems();
    this._UpdateLeaderboard();
  }

  protected override void Unlink()
  {
    this.JumpTypeSelectViewModel.PropertyChanged -= new PropertyChangedEventHandler(this.JumpTypeSelectViewModel_PropertyChanged);
    this.ClientService.Update -= new EventHandler<UpdateEventArgs>(this.ClientService_Update);
    this.ClientService.PropertyChanged -= new PropertyChangedEventHandler(this.ClientService_PropertyChanged);
    this.AthleteSelectService.PropertyChanged -= new PropertyChangedEventHandler(this.AthleteSelectService_PropertyChanged);
    // Unhooks the Trials of each current context while the collection is still reachable,
    // mirroring the constructor in reverse.
    this._LinkContexts((IEnumerable<Context>) this.Contexts, false);
    this.Contexts.ItemPropertyChanged -= new PropertyChangedEventHandler(this.Contexts_ItemPropertyChanged);
    this.Contexts.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.Contexts_CollectionChanged);
    this.AppState.PropertyChanged -= new PropertyChangedEventHandler(this.AppState_PropertyChanged);
    this.TimeFilter.PropertyChanged -= new PropertyChangedEventHandler(this.TimeFilter_PropertyChanged);
    this.Config.Dashboard.PropertyChanged -= new PropertyChangedEventHandler(this.Dashboard_PropertyChanged);
    this.Config.PropertyChanged -= new PropertyChangedEventHandler(this.Config_PropertyChanged);
    // Empties the rows and notifies bindings before the picker is disposed.
    this._Clear();
    this.JumpTypeSelectViewModel.Dispose();
  }

  private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    // A new leaderboard jump type id is pushed into the picker first, so that _UpdateResultTerm
    // looks up the right dashboard jump type.
    if (e.PropertyName == "LeaderboardJumpTypeId")
    {
      this._UpdateJumpType();
      this._UpdateResultTerm();
    }
    else
    {
      // HistoryCount only forwards to Config, so its change is re-raised here for bindings and
      // also triggers a full refresh.
      if (!(e.PropertyName == "HistoryCount"))
        return;
      this.OnPropertyChanged("HistoryCount");
      this._PromptLeaderboard(LeaderboardFlag.All);
    }
  }

  private void Dashboard_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!(e.PropertyName == "JumpTypes"))
      return;
    this._UpdateResultTerm();
  }

  private void TimeFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    this._PromptLeaderboard(LeaderboardFlag.All);
  }

  private void AppState_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!(e.PropertyName == "ContextAthletes"))
      return;
    this._UpdateAthletes();
  }

  private void Contexts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    // Unhooks removed contexts before hooking added ones. On a Reset, OldItems is null, so this
    // step unhooks nothing.
    this._LinkContexts(e.OldItems?.SelectObject<Context>(item => item as Context), false);
    this._LinkContexts(e.NewItems?.SelectObject<Context>(item => item as Context), true);
  }

  private void _LinkContexts(IEnumerable<Context> contexts, bool link)
  {
    if (contexts == null)
      return;
    using (IEnumerator<Context> enumerator = contexts.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Context current = enumerator.Current;
        this._LinkContext(current, link);
      }
    }
  }

  private void _LinkContext(Context context, bool link)
  {
    if (context == null)
      return;
    // Trials is watched both for property changes (JumpType) and for collection changes. The same
    // handlers are added and removed, so link and unlink must be paired for each context.
    if (link)
    {
      ((INotifyPropertyChanged) context.Trials).PropertyChanged += new PropertyChangedEventHandler(this.Trials_PropertyChanged);
      ((INotifyCollectionChanged) context.Trials).CollectionChanged += new NotifyCollectionChangedEventHandler(this.Trials_CollectionChanged);
    }
    else
    {
      ((INotifyPropertyChanged) context.Trials).PropertyChanged -= new PropertyChangedEventHandler(this.Trials_PropertyChanged);
      ((INotifyCollectionChanged) context.Trials).CollectionChanged -= new NotifyCollectionChangedEventHandler(this.Trials_CollectionChanged);
    }
  }

  private void Contexts_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!(e.PropertyName == "Athlete"))
      return;
    this._UpdateTrials();
  }

  private void Trials_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!(e.PropertyName == "JumpType"))
      return;
    this._UpdateTrials();
  }

  private void Trials_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    this._UpdateTrials();
  }

  private void AthleteSelectService_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!(e.PropertyName == "SearchValue"))
      return;
    this._UpdateAttributeValue();
  }

  private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!(e.PropertyName == "ServiceState"))
      return;
    this._UpdateRunning();
  }

  private void ClientService_Update(object sender, UpdateEventArgs e)
  {
    // Acts only on updates whose flags match the EntityTypeFlag value tested here; all others are
    // ignored.
    if (!e.Flags.MatchOne((EntityTypeFlag) 8))
      return;
    // Posts the work to the captured dispatcher and rechecks IsRunning there, because the service
    // may have stopped before the callback runs.
    this.Dispatcher.BeginInvoke((Action) (() =>
    {
      if (!this.IsRunning)
        return;
      this._PromptLeaderboard(LeaderboardFlag.History);
    }));
  }

  private void JumpTypeSelectViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!(e.PropertyName == "SelectedId"))
      return;
    // Stores the user's choice in Config and requests a full refresh.
    this.Config.LeaderboardJumpTypeId = this.JumpTypeSelectViewModel.SelectedId;
    this._PromptLeaderboard(LeaderboardFlag.All);
  }

  private void _UpdateRunning()
  {
    this.IsRunning = this.ClientService.ServiceState.IsRunning();
  }

  private void _UpdateJumpType()
  {
    this.JumpTypeSelectViewModel.SelectedId = this.Config.LeaderboardJumpTypeId;
  }

  private void _UpdateResultTerm()
  {
    this.ResultTerm = this.Config.Dashboard.FindJumpType(this.JumpTypeSelectViewModel.SelectedId)?.SingleSource?.ResultTerm;
  }

  private void _UpdateAttributeValue()
  {
    this.AttributeValue = this.AthleteSelectService.SearchValue?.AttributeValue;
  }

  private void _UpdateAthletes()
  {
    // Sorting with EntityIdComparer makes the setter's content check independent of the order
    // AppState lists athletes. A null ContextAthletes yields null, which the setter turns into an
    // empty list.
    this.ContextAthleteIds = this.AppState.ContextAthletes?.Select<Athlete, EntityId>(a => a.EntityId).OrderBy<EntityId, EntityId>(id => id, new EntityIdComparer()).ToList<EntityId>();
  }

  private void _UpdateTrials()
  {
  }

  /// <summary>
  /// Flags waiting for the next _UpdateLeaderboard pass; None means no refresh is pending.
  /// </summary>
  private LeaderboardFlag _promptLeaderboardFlag = LeaderboardFlag.None;

  /// <summary>
  /// Debounces refresh requests. The first call stores its flags and waits 100 ms, and calls during
  /// that window only OR in their bits. For example, History followed by Live within 100 ms gives
  /// one pass with History|Live. If the flags were consumed during the wait, the call finds None
  /// and returns.
  /// </summary>
  private async void _PromptLeaderboard(LeaderboardFlag flags)
  {
    if (flags == LeaderboardFlag.None)
      return;
    if (this._promptLeaderboardFlag != LeaderboardFlag.None)
    {
      this._promptLeaderboardFlag |= flags;
    }
    else
    {
      this._promptLeaderboardFlag = flags;
      await Task.Delay(100);
      if (this._promptLeaderboardFlag == LeaderboardFlag.None)
        return;
      this._UpdateLeaderboard();
    }
  }

  private async void _UpdateLeaderboard()
  {
    // Takes and resets the pending flags before any await, so requests made while the fetch runs
    // start a new debounce cycle.
    LeaderboardFlag flags = this._promptLeaderboardFlag;
    this._promptLeaderboardFlag = LeaderboardFlag.None;
    if (flags == LeaderboardFlag.None || !this.IsRunning)
      return;
    if (flags.HasFlag(LeaderboardFlag.History))
    {
      // An open start falls back to DateTimeExtensions.MinValue; End is passed through unchanged.
      TimeFilterValue timeFilterValue = this.TimeFilter.Value;
      IList<LeaderboardEntry> entries;
      try
      {
        // Queries with the picker's selected jump type, the current result term, the searched
        // attribute's id (null when none) and LeaderCount.
        entries = await this.ClientService.Tests.GetLeaderboardAsync((JumpType) this.JumpTypeSelectViewModel.SelectedItem, this.ResultTerm, this.AttributeValue?.Id, this.LeaderCount, timeFilterValue.Start ?? DateTimeExtensions.MinValue, timeFilterValue.End);
      }
      catch (Exception)
      {
        // A failed fetch leaves RawItems and Items untouched and raises no change.
        return;
      }
      // Drops rows that came only from history. Rows with other bits stay but lose History and
      // have Position reset to 0; for example, a History|Live row becomes Live at position 0.
      this.RawItems.RemoveWhereReverse<LeaderboardItem>(item => item.Flags == LeaderboardFlag.History);
      foreach (LeaderboardItem leaderboardItem in this.RawItems)
      {
        leaderboardItem.Flags &= ~LeaderboardFlag.History;
        leaderboardItem.Position = 0;
      }
      using (IEnumerator<LeaderboardEntry> enumerator = entries.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          LeaderboardEntry entry = enumerator.Current;
          // An athlete already present is re-flagged and rescored in place and keeps the Position
          // of 0 set above; only new rows take the entry's Position.
          LeaderboardItem leaderboardItem = this.RawItems.Where<LeaderboardItem>(item => item.AthleteId == entry.AthleteId).FirstOrDefault<LeaderboardItem>();
          if (leaderboardItem != null)
          {
            leaderboardItem.Flags |= LeaderboardFlag.History;
            leaderboardItem.Score = entry.Score;
          }
          else
            this.RawItems.Add(new LeaderboardItem()
            {
              Flags = LeaderboardFlag.History,
              AthleteId = entry.AthleteId,
              Score = entry.Score,
              Position = entry.Position
            });
        }
      }
    }
    // RawItems is edited in place, so the change is announced by name. With only Live pending,
    // this pass just re-announces the rows and rebuilds Items.
    this.OnPropertyChanged("RawItems");
    this._UpdateItems();
  }

  private void _UpdateItems()
  {
    // Builds a new list in ascending Position. OrderBy is stable, so rows with equal positions,
    // such as 0, keep their RawItems order.
    this.Items = this.RawItems.Where<LeaderboardItem>(item => true).OrderBy<LeaderboardItem, int>(item => item.Position).ToList<LeaderboardItem>();
  }

  private void _Clear()
  {
    // Skips the notifications when there is nothing to clear.
    if (this.RawItems.Count <= 0)
      return;
    this.RawItems.Clear();
    this.OnPropertyChanged("RawItems");
    this._UpdateItems();
  }
}
