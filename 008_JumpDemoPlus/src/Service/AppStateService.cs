/*
 * Derives UI-facing state from an AppState and a Config. It tracks which contexts are visible,
 * which panels are shown, which jump-detection parameters and platform indices each context uses,
 * and runs a roughly 30 Hz scroll timer. The constructor subscribes to change events on AppState,
 * its Contexts collection and items, and Config, then runs the _Update methods once so the derived
 * values start out consistent. Each handler reruns only the _Update methods that depend on the
 * changed property. Unlink removes all of these subscriptions, disposes AppState, and leaves
 * Config and the timer null.
 */
using JumpDemoPlus.Model;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Threading;


namespace JumpDemoPlus.Service
{
    public class AppStateService : BaseService, IAppStateService
    {
        public AppStateService(Config config, IClientService clientService)
        {
            AssemblyName assemblyName = Assembly.GetCallingAssembly().GetName();
            AppVersion = assemblyName.Version.ToString(3);
            AppState = new AppState(config, clientService);
            Config = config;
            // Seeded before subscribing, so the first IsLiveOrMonitoring notification is compared
            // against the real starting value rather than false.
            _IsLiveOrMonitoring = AppState.IsLiveOrMonitoring;

            AppState.PropertyChanged += AppState_PropertyChanged;
            AppState.Contexts.CollectionChanged += Contexts_CollectionChanged;
            AppState.Contexts.ItemPropertyChanged += Contexts_ItemPropertyChanged;
            Config.PropertyChanged += Config_PropertyChanged;

            // Handlers fire only on later changes, so each derived value is computed here once.
            // _UpdateSelectedPlatforms runs before _UpdatePlatformMultiplexor because the
            // multiplexor list is read from the PlatformMultiplexIndex values that it writes.
            _UpdateWhenShown();
            _UpdateVisibleContexts();
            _UpdateDetectJumpTypeParams();
            _UpdateSelectedPlatforms();
            _UpdatePlatformMultiplexor();

            // The timer is built here but not started; it runs only while ScrollTimer has at least
            // one subscriber.
            _ScrollTicks = new TickTimer();
            _ScrollDispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal) { Interval = TimeSpan.FromSeconds(ScrollPeriod) };
            _ScrollDispatcherTimer.Tick += _ScrollDispatcherTimer_Tick;
        }

        /// <summary>
        /// Stops the timer before detaching it, so no tick fires during teardown. Nulling
        /// _ScrollDispatcherTimer turns later _StartScrollTimer and _StopScrollTimer calls into
        /// no-ops.
        /// </summary>
        protected override void Unlink()
        {
            _StopScrollTimer();
            _ScrollDispatcherTimer.Tick -= _ScrollDispatcherTimer_Tick;
            _ScrollDispatcherTimer = null;

            Config.PropertyChanged -= Config_PropertyChanged;
            Config = null;

            AppState.Contexts.ItemPropertyChanged -= Contexts_ItemPropertyChanged;
            AppState.Contexts.CollectionChanged -= Contexts_CollectionChanged;
            AppState.PropertyChanged -= AppState_PropertyChanged;
            AppState.Dispose();
        }


        public string AppVersion { get; }
        public AppState AppState { get; }

        Config Config;
        /// <summary>
        /// Last seen value of AppState.IsLiveOrMonitoring, so the handler can ignore notifications
        /// in which the value did not actually change.
        /// </summary>
        bool _IsLiveOrMonitoring;

        /// <summary>
        /// Kept in ascending Context.Index order, because every insertion goes before the first
        /// context with a larger Index.
        /// </summary>
        public List<Context> VisibleContexts { get; } = new List<Context>();
        /// <summary>
        /// Tracks the visible contexts by recency, with the selected context kept at position 0 and
        /// filler contexts appended. It is only used to choose which contexts to drop when too many
        /// are visible.
        /// </summary>
        List<Context> VisibleContextOrder { get; } = new List<Context>();
        

        #region Mode Extended

        public bool IsExtendedMode
        {
            get => _IsExtendedMode;
            set => SetProperty(ref _IsExtendedMode, value);
        }
        bool _IsExtendedMode;

        #endregion
        #region Selected Context

        public int SelectedContextIndex
        {
            get => _SelectedContextIndex;
            set
            {
                // SelectedContext is passed as a dependant. When the setter reports no change,
                // visibility is not recomputed.
                if (!SetPropertyWithDependants(ref _SelectedContextIndex, value, nameof(SelectedContext), nameof(SelectedContextIndex)))
                    return;
                _UpdateVisibleContexts();
            }
        }
        int _SelectedContextIndex;

        /// <summary>
        /// Looked up on every read, so it follows whichever context currently sits at the index.
        /// _UpdateVisibleContexts treats a null result as no selection.
        /// </summary>
        public Context SelectedContext => AppState.Contexts.IndexedItem(SelectedContextIndex);

        #endregion
        #region Window Closing

        public bool IsClosing
        {
            get => _IsClosing;
            set => SetProperty(ref _IsClosing, value);
        }
        bool _IsClosing;

        #endregion

        #region Clearable

        /// <summary>
        /// Computed on each read. Example: with LowerContextCount 2 and three contexts, this is
        /// true even with no jumps, trials, athletes or weights recorded.
        /// </summary>
        public bool IsClearable
        {
            get
            {
                return (AppState.JumpCount > 0) ||
                       (AppState.TrialCount > 0) ||
                       (AppState.AthleteCount > 0) ||
                       (AppState.AcceptedWeightCount > 0) ||
                       (AppState.ContextCount > Config.LowerContextCount);
            }
        }

        /// <summary>
        /// Both variants clear the data, return to Ready with no activity, zero the timebases and
        /// value ranges, and drop any athlete-panel override. clearAll additionally resets the
        /// selection to 0, empties the visible lists, cuts back to one context outside
        /// multi-platform modes, and calls SetAthlete.
        /// </summary>
        public void ClearState(bool clearAll)
        {
            if (clearAll)
            {
                SelectedContextIndex = 0;
                if (VisibleContexts.Count > 0)
                {
                    // Emptying both lists makes the _UpdateVisibleContexts call at the end rebuild
                    // them from the lowest-index contexts, starting with the selected one.
                    VisibleContexts.Clear();
                    VisibleContextOrder.Clear();
                    OnPropertyChanged(nameof(VisibleContexts));
                }
                if (!AppState.Mode.IsMultiPlatform())
                    AppState.ContextCount = 1;
            }
            AppState.ClearData();
            if (clearAll)
                AppState.SetAthlete();
            AppState.Activity = ActivityTypeEnum.None;
            AppState.State = StateTypeEnum.Ready;
            AppState.ResetTimebases(0.0d);
            AppState.ResetValueRanges(0.0d);
            // Going through the setter also runs _UpdateWhenShown, so panel visibility reflects
            // the Ready state set above.
            IsAthleteSelectShowOverride = null;
            _UpdateVisibleContexts();
        }
        #endregion
        #region Scrollers

        /// <summary>
        /// Plain auto-properties with no change notification; this service only stores the values.
        /// </summary>
        public double ScrolledContextPanelListY { get; set; }
        public double ScrolledContextSideListY { get; set; }

        #endregion
        #region Event Handlers

        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Config.AthleteSelectShow):
                    {
                        // A new AthleteSelectShow setting discards any manual override, so the new
                        // setting takes effect immediately.
                        if (IsAthleteSelectShowOverridden)
                            IsAthleteSelectShowOverride = null;
                        _UpdateWhenShown();
                        break;
                    }

                case nameof(Config.LiveShow):
                case nameof(Config.ModeLiveAsym):
                case nameof(Config.ListShow):
                case nameof(Config.ChartShow):
                case nameof(Config.SinglePanelShow):
                    {
                        _UpdateWhenShown();
                        break;
                    }
                case nameof(Config.IsPlatformMultiplexed):
                    {
                        _UpdatePlatformMultiplexor();
                        break;
                    }
                case nameof(Config.PlatformCount):
                    {
                        _UpdateSelectedPlatforms();
                        break;
                    }
            }
        }

        private void AppState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A mode change can switch between single- and multi-platform, which changes the
                // visible-context rules, the platform mapping, the multiplexor and whether the
                // asymmetry graph may show.
                case nameof(AppState.Mode):
                    {
                        _UpdateVisibleContexts();
                        _UpdateSelectedPlatforms();
                        _UpdatePlatformMultiplexor();
                        _UpdateWhenShown();
                        break;
                    }
                case nameof(AppState.IsLiveOrMonitoring):
                    {
                        // Only a real transition is acted on; a repeated notification with the
                        // same value is ignored.
                        if (_IsLiveOrMonitoring != AppState.IsLiveOrMonitoring)
                        {
                            _IsLiveOrMonitoring = AppState.IsLiveOrMonitoring;
                            // On leaving live/monitoring, an override is dropped for every setting
                            // except Never.
                            if (Config.AthleteSelectShow != WhenConfigEnum.Never &&
                                !AppState.IsLiveOrMonitoring &&
                                IsAthleteSelectShowOverridden)
                                IsAthleteSelectShowOverride = null;
                            // On entering live/monitoring, an override is dropped for Inactive and
                            // Never. With Inactive the override is therefore cleared in both
                            // directions, and with Never only when going live.
                            if (Config.AthleteSelectShow == WhenConfigEnum.Inactive ||
                                Config.AthleteSelectShow == WhenConfigEnum.Never)
                            {
                                if (AppState.IsLiveOrMonitoring &&
                                    IsAthleteSelectShowOverridden)
                                    IsAthleteSelectShowOverride = null;
                            }
                            _UpdateWhenShown();
                        }
                        break;
                    }
            }
        }

        #endregion
        #region Visible Contexts

        private void Contexts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A selection above removed contexts moves down with its context; otherwise the
            // selection is clamped. If the collection becomes empty, the index becomes -1.
            // SelectedContext is raised either way, because the item at the same index may have
            // changed.
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && SelectedContextIndex >= e.OldStartingIndex + e.OldItems.Count)
                SelectedContextIndex -= e.OldItems.Count;
            else if (SelectedContextIndex >= AppState.ContextCount)
                SelectedContextIndex = AppState.ContextCount - 1;
            // Example: with selection 3, removing one context at index 3 leaves ContextCount 3, so
            // the selection is clamped to 2. With selection 5, removing two contexts starting at
            // index 1 gives 3 (5 >= 1 + 2).
            OnPropertyChanged(nameof(SelectedContext));
            // Adding or removing contexts changes both positions and count, so every per-context
            // derived value is rebuilt.
            _UpdateVisibleContexts();
            _UpdateDetectJumpTypeParams();
            _UpdateSelectedPlatforms();
            _UpdatePlatformMultiplexor();
        }

        /// <summary>
        /// Each context property maps to the single derived value that reads it.
        /// </summary>
        private void Contexts_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Context.SequenceItem):
                    _UpdateDetectJumpTypeParams();
                    break;
                case nameof(Context.SequenceIndex):
                    _UpdateSelectedPlatforms();
                    break;
                case nameof(Context.PlatformMultiplexIndex):
                    _UpdatePlatformMultiplexor();
                    break;
            }
        }

        /// <summary>
        /// Shows up to max(1, min(LowerContextCount, Contexts.Count)) contexts and includes the
        /// selected one whenever it exists. VisibleContexts is raised at most once, and only if its
        /// membership changed. Example: with LowerContextCount 2 and five contexts, the selected
        /// context plus the lowest-index other context are shown.
        /// </summary>
        private void _UpdateVisibleContexts()
        {
            ObservableItemCollection<Context> contexts = AppState.Contexts;
            int visibleCount = Config.LowerContextCount;
            if (visibleCount > contexts.Count)
                visibleCount = contexts.Count;
            // At least one slot, so the selected context fits even when LowerContextCount is 0 or
            // there are no contexts.
            int visibleMaxCount = 1;
            if (visibleMaxCount < visibleCount)
                visibleMaxCount = visibleCount;

            bool contextsUpdated = false;
            // Contexts that no longer exist in the collection are dropped first, so later steps
            // only see live items.
            if (VisibleContexts.RemoveWhereReverse((context) => !contexts.Contains(context)) > 0)
                contextsUpdated = true;

            VisibleContextOrder.RemoveWhereReverse((context) => !contexts.Contains(context));

            Context selectedContext = SelectedContext;
            if ((selectedContext != null) &&
                (!VisibleContexts.Contains(selectedContext)))
            {
                // Inserted before the first context with a larger Index, which keeps the list
                // sorted; it goes to the front of the recency order.
                int i = VisibleContexts.FindItemIndex((context) => (context.Index > selectedContext.Index));
                if (i < 0)
                {
                    VisibleContexts.Add(selectedContext);
                }
                else
                {
                    VisibleContexts.Insert(i, selectedContext);
                }
                VisibleContextOrder.Insert(0, selectedContext);
                contextsUpdated = true;
            }

            // The predicate rechecks the count on every call, so removal stops exactly at the
            // limit. The selected context is never removed, and each removal in the order list is
            // mirrored in VisibleContexts by the callback.
            if ((VisibleContexts.Count > visibleMaxCount) &&
                VisibleContextOrder.RemoveWhereReverse(
                    (context) => (VisibleContexts.Count > visibleMaxCount) && (context != selectedContext),
                    (i, context) =>
                    {
                        VisibleContexts.Remove(context);
                    }) > 0)
            {
                contextsUpdated = true;
            }

            // Fills empty slots with the lowest-index missing contexts and appends them to the end
            // of the recency order, then stops once visibleCount is reached.
            if (VisibleContexts.Count < visibleCount)
            {
                foreach (Context testContext in contexts)
                {
                    if (!VisibleContexts.Contains(testContext))
                    {
                        int i = VisibleContexts.FindItemIndex((context) => (context.Index > testContext.Index));

                        if (i < 0)
                        {
                            VisibleContexts.Add(testContext);
                        }
                        else
                        {
                            VisibleContexts.Insert(i, testContext);
                        }
                        VisibleContextOrder.Add(testContext);
                        contextsUpdated = true;

                        if (VisibleContexts.Count == visibleCount)
                            break;
                    }
                }
            }

            // Moves an already-visible selected context to the front of the recency order. The
            // order list alone does not affect the VisibleContexts notification.
            if ((selectedContext != null) &&
                (VisibleContextOrder.IndexOf(selectedContext) != 0))
            {
                VisibleContextOrder.RemoveWhereReverse((context) => context == selectedContext);
                VisibleContextOrder.Insert(0, selectedContext);
            }

            if (contextsUpdated)
                OnPropertyChanged(nameof(VisibleContexts));
        }
        #endregion

        #region Athlete Select Override

        /// <summary>
        /// Null means follow Config.AthleteSelectShow, while true or false forces the panel. Under
        /// Always, any value is coerced to null, so the panel stays shown. The setter always
        /// recomputes visibility.
        /// </summary>
        public bool? IsAthleteSelectShowOverride
        {
            get => _IsAthleteSelectShowOverride;
            set
            {
                if (Config.AthleteSelectShow == WhenConfigEnum.Always)
                    value = null;
                SetPropertyWithDependants(ref _IsAthleteSelectShowOverride, value, nameof(IsAthleteSelectShowOverridden), nameof(IsAthleteSelectShowOverride));
                _UpdateWhenShown();
            }
        }
        bool? _IsAthleteSelectShowOverride;

        public bool IsAthleteSelectShowOverridden => IsAthleteSelectShowOverride.HasValue;

        #endregion

        #region Show Item Tracking

        /// <summary>
        /// An override value wins over the setting. Results counts both the Results and Saved
        /// states, and an unrecognised setting hides the item.
        /// </summary>
        private bool WhenShown(WhenConfigEnum when, bool? overrideValue = null)
        {
            if (overrideValue.HasValue)
                return overrideValue.Value;
            switch (when)
            {
                case WhenConfigEnum.Never:
                    return false;
                case WhenConfigEnum.Always:
                    return true;
                case WhenConfigEnum.Results:
                    {
                        StateTypeEnum state = AppState.State;
                        return state == StateTypeEnum.Results || state == StateTypeEnum.Saved;
                    }
                case WhenConfigEnum.Active:
                    return AppState.IsLiveOrMonitoring;
                case WhenConfigEnum.Inactive:
                    return !AppState.IsLiveOrMonitoring;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The asymmetry graph is also suppressed in multi-platform modes, whatever ModeLiveAsym
        /// says.
        /// </summary>
        private void _UpdateWhenShown()
        {
            IsAthleteSelectShown = WhenShown(Config.AthleteSelectShow, IsAthleteSelectShowOverride);
            IsSinglePanelShown = WhenShown(Config.SinglePanelShow);
            IsLiveGraphShown = WhenShown(Config.LiveShow);
            IsLiveAsymGraphShown = !AppState.Mode.IsMultiPlatform() && WhenShown(Config.ModeLiveAsym);
            IsResultListShown = WhenShown(Config.ListShow);
            IsChartListShown = WhenShown(Config.ChartShow);
        }

        /// <summary>
        /// Private setters: these six flags are written only by _UpdateWhenShown.
        /// </summary>
        public bool IsAthleteSelectShown
        {
            get => _IsAthleteSelectShown;
            private set => SetProperty(ref _IsAthleteSelectShown, value);
        }
        bool _IsAthleteSelectShown;
        public bool IsSinglePanelShown
        {
            get => _IsSinglePanelShown;
            private set => SetProperty(ref _IsSinglePanelShown, value);
        }
        bool _IsSinglePanelShown;
        public bool IsLiveGraphShown
        {
            get => _IsLiveGraphShown;
            private set => SetProperty(ref _IsLiveGraphShown, value);
        }
        bool _IsLiveGraphShown;
        public bool IsLiveAsymGraphShown
        {
            get => _IsLiveAsymGraphShown;
            private set => SetProperty(ref _IsLiveAsymGraphShown, value);
        }
        bool _IsLiveAsymGraphShown;
        public bool IsResultListShown
        {
            get => _IsResultListShown;
            private set => SetProperty(ref _IsResultListShown, value);
        }
        bool _IsResultListShown;
        public bool IsChartListShown
        {
            get => _IsChartListShown;
            private set => SetProperty(ref _IsChartListShown, value);
        }
        bool _IsChartListShown;

        #endregion

       #region Detect Jump Type Params

        /// <summary>
        /// A non-null list equal in content to the current one is ignored, so a rebuild with the
        /// same entries flags nothing. After a real change, contexts are compared by position, and
        /// a context holding raw unsaved data is flagged IsRedetect when its parameter differs.
        /// Example: old [A, B] and new [A, C] flag only context 1.
        /// </summary>
        public List<JumpTypeParam> DetectJumpTypeParams
        {
            get => _DetectJumpTypeParams;
            private set
            {
                if ((value != null) && (value.ContentEquals(_DetectJumpTypeParams)))
                    return;
                // Captured before the assignment, because the per-context comparison needs the
                // previous list.
                var oldValue = _DetectJumpTypeParams;
                if (!SetPropertyOnReferenceChange(ref _DetectJumpTypeParams, value, nameof(DetectJumpTypeParams)))
                    return;

                for (int i = 0; i < AppState.Contexts.Count; i++)
                {
                    // With no previous list, the old entry is null, so switching from null to a
                    // list flags every eligible context whose new entry is non-null.
                    JumpTypeParam oldJumpTypeParam = oldValue?.IndexedItem(i);
                    JumpTypeParam newJumpTypeParam = _DetectJumpTypeParams?.IndexedItem(i);
                    if (!Equals(oldJumpTypeParam, newJumpTypeParam))
                    {
                        Context context = AppState.Contexts[i];
                        if (context.IsRawData && !context.IsSaved)
                            context.IsRedetect = true;
                    }
                }
            }
        }
        List<JumpTypeParam> _DetectJumpTypeParams;

        private void _UpdateDetectJumpTypeParams()
        {
            // One entry per context in collection order, with null where a context has no
            // SequenceItem.
            List<JumpTypeParam> jumpTypeParams = AppState.Contexts.Select(context => context.SequenceItem?.DetectJumpTypeParam).ToList();
            if (jumpTypeParams.Any(v => v != null))
            {
                DetectJumpTypeParams = jumpTypeParams;
            }
            else
            {
                // An all-null list is stored as null, so "no detection parameters" has a single
                // representation.
                DetectJumpTypeParams = null;
            }
        }
        #endregion
        #region Selected Platforms

        /// <summary>
        /// In multi-platform mode, each context uses its own Index as its platform. Otherwise
        /// contexts cycle through platforms by sequence index: with PlatformCount 3, sequence
        /// indices 0 to 4 map to 0, 1, 2, 0, 1.
        /// </summary>
        private void _UpdateSelectedPlatforms()
        {
            bool isMultiPlatform = AppState.Mode.IsMultiPlatform();
            foreach (Context context in AppState.Contexts)
            {
                if (isMultiPlatform)
                {
                    context.PlatformMultiplexIndex = context.Index;
                }
                else
                {
                    // -1 marks no platform. The PlatformCount check also keeps the modulo from
                    // dividing by zero.
                    if ((context.SequenceIndex < 0) || (Config.PlatformCount < 1))
                        context.PlatformMultiplexIndex = -1;
                    else
                        context.PlatformMultiplexIndex = context.SequenceIndex % (int)Config.PlatformCount;
                }
            }
        }

        public List<int> PlatformMultiplexor
        {
            get => _PlatformMultiplexor;
            private set
            {
                // Content-equal lists are skipped, so PlatformMultiplexor is raised only when some
                // context's platform actually changes.
                if ((_PlatformMultiplexor != null) && _PlatformMultiplexor.ContentEquals(value))
                    return;
                SetPropertyOnReferenceChange(ref _PlatformMultiplexor, value, nameof(PlatformMultiplexor));
            }
        }
        List<int> _PlatformMultiplexor;

        /// <summary>
        /// Null when multiplexing is off, in a multi-platform mode, or when no context has a
        /// platform. Example: [-1, 0, 1] is kept as is, -1 entries included, while [-1, -1] gives
        /// null.
        /// </summary>
        private void _UpdatePlatformMultiplexor()
        {
            if ((!Config.IsPlatformMultiplexed) || AppState.Mode.IsMultiPlatform())
                PlatformMultiplexor = null;
            else
            {
                List<int> platformDisplay = AppState.Contexts.Select(context => context.PlatformMultiplexIndex).ToList();
                if (platformDisplay.Any(v => (v >= 0)))
                {
                    PlatformMultiplexor = platformDisplay;
                }
                else
                {
                    PlatformMultiplexor = null;
                }
            }
        }

        #endregion
        #region Scroll Timer

        /// <summary>
        /// The custom accessors tie the timer to subscribers: adding a handler starts it, and
        /// removing the last one stops it.
        /// </summary>
        public event EventHandler ScrollTimer
        {
            add
            {
                _ScrollTimer += value;
                if (_ScrollTimer != null)
                    _StartScrollTimer();
            }
            remove
            {
                _ScrollTimer -= value;
                if (_ScrollTimer == null)
                    _StopScrollTimer();
            }
        }
        event EventHandler _ScrollTimer;

        /// <summary>
        /// Does nothing after Unlink, when the timer is null, or when it is already running.
        /// </summary>
        private void _StartScrollTimer()
        {
            if (_ScrollDispatcherTimer == null)
                return;
            if (_ScrollDispatcherTimer.IsEnabled)
                return;
            _ScrollDispatcherTimer.Start();
        }

        private void _StopScrollTimer()
        {
            if (_ScrollDispatcherTimer == null)
                return;
            if (!_ScrollDispatcherTimer.IsEnabled)
                return;
            _ScrollDispatcherTimer.Stop();
        }

        /// <summary>
        /// Resets the tick timer each period, then raises ScrollTimer to every subscriber on the
        /// dispatcher thread that owns the timer.
        /// </summary>
        private void _ScrollDispatcherTimer_Tick(object sender, EventArgs e)
        {
            _ = _ScrollTicks.DiffSeconds;
            _ScrollTicks.Reset();
            _ScrollTimer?.Invoke(this, EventArgs.Empty);
        }
        DispatcherTimer _ScrollDispatcherTimer;
        TickTimer _ScrollTicks;
        /// <summary>
        /// Interval in seconds, which gives about 30 ticks per second.
        /// </summary>
        const double ScrollPeriod = 0.033;

        #endregion
    }
}
