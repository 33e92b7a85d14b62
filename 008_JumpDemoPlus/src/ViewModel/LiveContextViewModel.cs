/*
 * Backs the live tab of one context. It owns a live graph view model, a chart list created on
 * demand, an optional sequence control and a scroll-timer subscription, and keeps each in line
 * with changes from Config, AppStateService, AppState, Context and DataService. When IsListed is
 * false every display flag is forced on and Zoom is 1; when it is true they follow the app-wide
 * toggles and Config.Zoom. _UpdateWhenShown is the central refresh: it re-derives the graph mode,
 * the visibility flags and whether a chart list exists, then resyncs the scroll timer. Unlink
 * reverses the subscriptions, releases the sequence control and disposes the owned children.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Properties;
using JumpDemoPlus.Service;
using System;
using System.ComponentModel;
using System.Linq;

namespace JumpDemoPlus.ViewModel
{
    public class LiveContextViewModel : BaseContextViewModel
    {
        public LiveGraphViewModel LiveGraphViewModel { get; }

        private SequenceControlViewModel _SequenceControlViewModel;
        /// <summary>
        /// The previous control is disposed only after the new reference has been stored and
        /// announced.
        /// </summary>
        public SequenceControlViewModel SequenceControlViewModel { get { return _SequenceControlViewModel; } private set { var old = _SequenceControlViewModel; SetPropertyOnReferenceChange(ref _SequenceControlViewModel, value); old?.Dispose(); } }

        private bool _IsResultListShown;
        public bool IsResultListShown { get { return _IsResultListShown; } private set { SetProperty(ref _IsResultListShown, value); } }

        private ChartListViewModel _chartListViewModel;
        public ChartListViewModel ChartListViewModel { get { return _chartListViewModel; } private set { SetProperty(ref _chartListViewModel, value); } }

        public bool IsListed { get; }

        /// <summary>
        /// Listed contexts scale by Config.Zoom, and a single unlisted view always renders at 1.
        /// </summary>
        public double Zoom { get { return IsListed ? Config.Zoom : 1; } }

        private bool _IsScrollTimerActive;
        public bool IsScrollTimerActive
        {
            get
            {
                return _IsScrollTimerActive;
            }

            private set
            {
                // The timer handler is attached or detached only on a real change, so it is never
                // attached twice or detached without having been attached.
                if (!SetProperty(ref _IsScrollTimerActive, value))
                {
                    return;
                }

                if (IsScrollTimerActive)
                {
                    AppStateService.ScrollTimer += AppStateService_ScrollTimer;
                }
                else
                {
                    AppStateService.ScrollTimer -= AppStateService_ScrollTimer;
                }
            }
        }

        private bool _IsPlatformValid;
        public bool IsPlatformValid { get { return _IsPlatformValid; } private set { SetProperty(ref _IsPlatformValid, value); } }

        public LiveContextViewModel(Context context, string usage, bool isListed) : base(context, ContextViewTypeEnum.Live, usage)
        {
            IsListed = isListed;
            // This must exist before _UpdateWhenShown runs, because that method writes its flags.
            LiveGraphViewModel = new LiveGraphViewModel(context);

            Config.PropertyChanged += Config_PropertyChanged;

            AppStateService.PropertyChanged += AppStateService_PropertyChanged;
            AppState.PropertyChanged += AppState_PropertyChanged;

            // _UpdateWhenShown also creates the chart list if it should be visible, and syncs the
            // scroll timer.
            _UpdateWhenShown();

            _UpdateSequenceControlViewModel();

            Context.PropertyChanged += Context_PropertyChanged;

            _UpdateScrollTimerActive();

            _UpdatePlatform();

            DataService.PropertyChanged += DataService_PropertyChanged;
        }

        protected override void Unlink()
        {
            // Going through the setter detaches the ScrollTimer handler.
            IsScrollTimerActive = false;

            DataService.PropertyChanged -= DataService_PropertyChanged;

            Context.PropertyChanged -= Context_PropertyChanged;

            // Sets the sequence control to null, and so disposes it, when IsUnlinked is true or
            // multiplexing is off.
            _UpdateSequenceControlViewModel();

            AppState.PropertyChanged -= AppState_PropertyChanged;
            AppStateService.PropertyChanged -= AppStateService_PropertyChanged;
            Config.PropertyChanged -= Config_PropertyChanged;

            ChartListViewModel?.Dispose();
            LiveGraphViewModel?.Dispose();
        }

        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Config.Zoom))
            {
                OnPropertyChanged(nameof(Zoom));
            }
            else if (e.PropertyName == nameof(Config.IsPlatformMultiplexed))
            {
                // Turning multiplexing on or off creates or drops the sequence control.
                _UpdateSequenceControlViewModel();
            }
            else if (e.PropertyName == nameof(Config.IsPreferPerformanceGraph))
            {
                _UpdateWhenShown();
            }
        }

        private void AppStateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any of the four app-wide visibility toggles triggers a full refresh.
            if (e.PropertyName == nameof(AppStateService.IsLiveGraphShown) || e.PropertyName == nameof(AppStateService.IsLiveAsymGraphShown) || e.PropertyName == nameof(AppStateService.IsResultListShown) || e.PropertyName == nameof(AppStateService.IsChartListShown))
            {
                _UpdateWhenShown();
            }
        }

        private void AppState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppState.Mode))
            {
                // The mode takes part in choosing the performance graph.
                _UpdateWhenShown();
            }
        }

        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Context.IsScrollTimerActive))
            {
                _UpdateScrollTimerActive();
            }
            else if (e.PropertyName == nameof(Context.PlatformMultiplexIndex))
            {
                _UpdatePlatform();
            }
        }

        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DataService.PlatformList))
            {
                _UpdatePlatform();
            }
        }

        private void AppStateService_ScrollTimer(object sender, EventArgs e)
        {
            // While the timer is active, each tick advances the context's scrolling.
            Context.ScrollTimer();
        }

        private void _UpdateWhenShown()
        {
            // The performance graph is used when it is preferred in Config, or when the context is
            // listed and the mode is multi-platform. For example, preference off, listed and
            // multi-platform gives true.
            LiveGraphViewModel.IsPerformance = Config.IsPreferPerformanceGraph || (IsListed && AppState.Mode.IsMultiPlatform());
            // The "!IsListed ||" pattern forces each part on for an unlisted view, whatever the
            // global toggle says.
            LiveGraphViewModel.IsLiveGraphShown = !IsListed || AppStateService.IsLiveGraphShown;
            LiveGraphViewModel.IsLiveAsymGraphShown = !IsListed || AppStateService.IsLiveAsymGraphShown;
            IsResultListShown = !IsListed || AppStateService.IsResultListShown;

            var isChartListShown = !IsListed || AppStateService.IsChartListShown;

            // The chart list is created only when it becomes visible and disposed when it is
            // hidden. It is cleared from the property before Dispose, so bindings let go of it
            // first.
            if (isChartListShown && ChartListViewModel == null)
            {
                ChartListViewModel = new ChartListViewModel(Context, Config, CommandService, CacheService, AppStateService, IsListed);
            }
            else if (!isChartListShown && ChartListViewModel != null)
            {
                var old = ChartListViewModel;
                ChartListViewModel = null;
                old.Dispose();
            }

            // Runs after a visibility change so the scroll timer subscription matches the context
            // again.
            _UpdateScrollTimerActive();
        }

        private void _UpdateSequenceControlViewModel()
        {
            // Once created, the control is kept for as long as multiplexing stays on.
            if (!Config.IsPlatformMultiplexed || IsUnlinked)
            {
                SequenceControlViewModel = null;
            }
            else if (SequenceControlViewModel == null)
            {
                SequenceControlViewModel = new SequenceControlViewModel(Context);
            }
        }

        private void _UpdateScrollTimerActive()
        {
            IsScrollTimerActive = Context.IsScrollTimerActive;
        }

        private void _UpdatePlatform()
        {
            var platformList = DataService.PlatformList;
            // platform is null when the list is null or no item matches the index, and in that
            // case IsPlatformValid becomes false.
            var platform = platformList?.FirstOrDefault(item => item.PlatformIdx == Context.PlatformMultiplexIndex);

            IsPlatformValid = platform?.IsValid ?? false;
        }
    }
}
