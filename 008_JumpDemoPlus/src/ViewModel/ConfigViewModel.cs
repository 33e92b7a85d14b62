/*
 * Backs the configuration screen: exposes the configuration as bindable properties, runs its
 * commands and keeps the dashboard list and chart selections in step with the data. The
 * constructor builds the child view models and a filtered, sorted and optionally grouped view over
 * the dashboard sources, then subscribes to service and model change events. Unlink removes those
 * subscriptions in reverse order and tears the rest down. Almost every state change ends in
 * UpdateCommand, which raises UpdateCommandSuggested so listeners can re-evaluate the commands.
 * Validation for the history count, the platform count and the auto-export path is reported
 * through INotifyDataErrorInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Data;
using ELTENOR.Client;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;
using ELTENOR.Measurement;
using JumpDemoPlus.Model;
using JumpDemoPlus.Properties;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
    public class ConfigViewModel : MainViewModel, INotifyDataErrorInfo
    {
        #region Constructor & Destructor & Members

        /// <summary>
        /// True while _Grouper is in DashboardSourceView.GroupDescriptions, so UpdateSourceGrouped
        /// adds it at most once and only removes it when it is present.
        /// </summary>
        private bool _IsGrouped;
        /// <summary>
        /// One object serves as the source view's filter, its custom sort comparer and, when
        /// grouping is on, its group description.
        /// </summary>
        private DashboardSourceGrouper _Grouper;

        /// <summary>
        /// Selection state for the list editor: the source picked in the source view and the entry
        /// picked in the selected jump type's Listed collection.
        /// </summary>
        private DashboardSource _SelectedListedSource;
        private DashboardItem _SelectedListed;

        /// <summary>
        /// Selection state for the chart editor, the counterpart of the list selections for the
        /// Charted collection.
        /// </summary>
        private DashboardSource _SelectedChartedSource;
        private DashboardChart _SelectedCharted;

        #region Commands

        /// <summary>
        /// Identifies this view model to the navigation that switches between main views.
        /// </summary>
        public override MainViewTypeEnum ViewType
        {
            get { return MainViewTypeEnum.Config; }
        }

        #region Reset

        /// <summary>
        /// Each command is a ConfigViewModelCommand built with this view model and a
        /// ConfigCommandEnum tag; the public method with the matching name does the work.
        /// </summary>
        public ICommand FactoryResetCommand { get; }
        public ICommand DefFullCommand { get; }
        public ICommand DefPlatformCommand { get; }
        public ICommand DefLayoutCommand { get; }
        public ICommand DefListsCommand { get; }
        public ICommand DefChartsCommand { get; }
        public ICommand DefWeightCommand { get; }
        public ICommand DefMiscCommand { get; }

        public ICommand UpdateFullCommand { get; }
        public ICommand UpdatePlatformCommand { get; }
        public ICommand UpdateLayoutCommand { get; }
        public ICommand UpdateListsCommand { get; }
        public ICommand UpdateChartsCommand { get; }
        public ICommand UpdateWeightCommand { get; }
        public ICommand UpdateMiscCommand { get; }

        public ICommand ExportCommand { get; }
        public ICommand ImportCommand { get; }
        /// <summary>
        /// Backing fields for IsExportDefault and IsImportDefault; Export and Import pass the
        /// negated value to ConfigService.
        /// </summary>
        bool _IsExportDefault;
        bool _IsImportDefault;

        public ICommand AutoExportPathCommand { get; }

        public ICommand ResetZoomCommand { get; }
        public ICommand ResetInitialTimeRangeCommand { get; }
        public ICommand ResetScrollTimeRangeCommand { get; }
        public ICommand ResetTrialSelectPausePeriodCommand { get; }
        #endregion
        #region List

        public ICommand DefListCommand { get; }

        /// <summary>
        /// Raised by UpdateCommand after almost any state change in this view model or in
        /// CommandService.
        /// </summary>
        public event EventHandler UpdateCommandSuggested;

        public ICommand AddListCommand { get; }
        public ICommand ToggleListCommand { get; }
        public ICommand DelListCommand { get; }
        public ICommand DropListCommand { get; }
        public ICommand DropAddListCommand { get; }
        public ICommand DropDelListCommand { get; }

        public ICommand DropSingleSourceCommand { get; }
        public ICommand DropLeaderboardSourceCommand { get; }
        #endregion
        #region Charted

        public ICommand DefChartCommand { get; }

        public ICommand AddChartCommand { get; }
        public ICommand ToggleChartCommand { get; }
        public ICommand CopyChartCommand { get; }
        public ICommand DelChartCommand { get; }
        public ICommand DropChartCommand { get; }
        public ICommand DropAddChartCommand { get; }
        public ICommand DropDelChartCommand { get; }
        #endregion

        public ICommand AnalysisResetCommand { get; }

        public ICommand ViewClientLogCommand { get; }
        public ICommand CompleteCommand { get; }
        #endregion

        #region Command Suggestion Handling

        public ProviderViewModel ProviderViewModel { get; }

        /// <summary>
        /// Funnel for all command re-evaluation; it is called at the end of nearly every mutating
        /// method and handler here.
        /// </summary>
        private void UpdateCommand()
        {
            UpdateCommandSuggested?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        public ClientSettingsViewModel ClientSettingsViewModel { get; private set; }

        public ClientStatusViewModel ClientStatusViewModel { get; private set; }

        public JumpTypeSelectViewModel JumpTypeSelectViewModel { get; }

        public TimeFilterViewModel HistoryTimeFilterViewModel { get; }

        /// <summary>
        /// Reorders or inserts within an observable collection for drag and drop and returns
        /// whether the list changed; on false the caller skips its own bookkeeping. With isNew, src
        /// is inserted at dest's index, so it lands just before dest: for [A,B,C], src X and dest B
        /// the result is [A,X,B,C]. Without isNew, src is moved to dest's index: for [A,B,C], src C
        /// and dest A, Move(2,0) gives [C,A,B]. A null argument, a dest not in the list, or a move
        /// whose src is missing or already at dest's index returns false.
        /// </summary>
        private bool ListDrop<T>(ObservableCollection<T> list, T src, T dest, bool isNew)
        {
            if (list == null || src == null || dest == null) { return false; }

            var destIndex = list.IndexOf(dest);
            if (destIndex < 0) { return false; }

            if (isNew) { list.Insert(destIndex, src); }
            else
            {
                var srcIndex = list.IndexOf(src);
                if (srcIndex < 0 || srcIndex == destIndex) { return false; }
                list.Move(srcIndex, destIndex);
            }

            UpdateCommand();
            return true;
        }

        /// <summary>
        /// Filtered and sorted view over Config.Dashboard.Sources; the filter and sort come from
        /// _Grouper, and grouping is added or removed by UpdateSourceGrouped.
        /// </summary>
        public ListCollectionView DashboardSourceView
        {
            get;
        }

        private SquatJumpEvaluatorOptions _squatJumpEvaluatorOptions;
        /// <summary>
        /// Set when the options object is replaced with a non-null one or raises a property change;
        /// Unlink saves the options to settings only when this is true.
        /// </summary>
        private bool _IsModifiedSquatJumpEvaluatorOptions;
        /// <summary>
        /// Makes the start-of-movement warning appear at most once for the lifetime of this view
        /// model.
        /// </summary>
        private bool _IsWarnedSquatJumpEvaluatorOptions;

        public SquatJumpEvaluatorOptions SquatJumpEvaluatorOptions
        {
            get { return _squatJumpEvaluatorOptions; }
            // The callback rewires the PropertyChanged subscription from the old options object to
            // the new one and updates the modified flag.
            set { SetPropertyWithOldValueCallback(ref _squatJumpEvaluatorOptions, value, UpdateSquatJumpEvaluatorOptions); }
        }

        /// <summary>
        /// Fixed choice lists offered to the view; some are deliberately narrower than their enum,
        /// for example LiveAsymChoices offers only Always and Never, and AthleteSelectShowChoices
        /// leaves out Active.
        /// </summary>
        public ModeTypeEnum[] ModeChoices { get; } = new[] { ModeTypeEnum.Shared, ModeTypeEnum.Multiple };
        public WhenConfigEnum[] LiveShowChoices { get; } = new[] { WhenConfigEnum.Always, WhenConfigEnum.Active, WhenConfigEnum.Inactive, WhenConfigEnum.Never };
        public PosConfigEnum[] LivePosChoices { get; } = new[] { PosConfigEnum.Top, PosConfigEnum.Bottom };
        public WhenConfigEnum[] LiveAsymChoices { get; } = new[] { WhenConfigEnum.Always, WhenConfigEnum.Never };
        public WhenConfigEnum[] ListShowChoices { get; } = new[] { WhenConfigEnum.Always, WhenConfigEnum.Active, WhenConfigEnum.Inactive, WhenConfigEnum.Never };
        public PosConfigEnum[] ListPosChoices { get; } = new[] { PosConfigEnum.Left, PosConfigEnum.Right };
        public WhenConfigEnum[] ChartShowChoices { get; } = new[] { WhenConfigEnum.Always, WhenConfigEnum.Active, WhenConfigEnum.Inactive, WhenConfigEnum.Never };
        public WhenConfigEnum[] AthleteSelectShowChoices { get; } = new[] { WhenConfigEnum.Always, WhenConfigEnum.Inactive, WhenConfigEnum.Never };
        public WhenConfigEnum[] SinglePanelShowChoices { get; } = new[] { WhenConfigEnum.Always, WhenConfigEnum.Active, WhenConfigEnum.Never };
        public DashboardChartEnum[] ChartTypeChoices { get; } = new[] {
            DashboardChartEnum.List, DashboardChartEnum.CircleGauge, DashboardChartEnum.HemiGauge, DashboardChartEnum.HorzBarGauge, DashboardChartEnum.VertBarGauge,
        };

        public int[] SamplingFrequencyChoices { get; } = new int[] { 100, 200, 400, 500, 600, 1000 };

        public PlatformAssignment[] PlatformAssignmentChoices { get; } = new PlatformAssignment[] { PlatformAssignment.LeftRight, PlatformAssignment.RightLeft };

        #endregion

        /// <summary>
        /// Order matters here: the commands and child view models exist before the handlers are
        /// attached, and _Grouper is created before DashboardSourceView so the view can take its
        /// filter and comparer.
        /// </summary>
        public ConfigViewModel()
        {
            #region Commands
            FactoryResetCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.FactoryReset);
            DefFullCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefFull);
            DefPlatformCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefPlatform);
            DefLayoutCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefLayout);
            DefListsCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefLists);
            DefChartsCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefCharts);
            DefWeightCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefWeight);
            DefMiscCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefMisc);
            UpdateFullCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.UpdateFull);
            UpdatePlatformCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.UpdatePlatform);
            UpdateLayoutCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.UpdateLayout);
            UpdateListsCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.UpdateLists);
            UpdateChartsCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.UpdateCharts);
            UpdateWeightCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.UpdateWeight);
            UpdateMiscCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.UpdateMisc);
            ExportCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.Export);
            ImportCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.Import);
            AutoExportPathCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.AutoExportPath);
            ResetZoomCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.ResetZoom);
            ResetInitialTimeRangeCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.ResetInitialTimeRange);
            ResetScrollTimeRangeCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.ResetScrollTimeRange);
            ResetTrialSelectPausePeriodCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.ResetTrialSelectPausePeriod);

            DefListCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefList);

            AddListCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.AddList);
            ToggleListCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.ToggleList);
            DelListCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DelList);
            DropListCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropList);
            DropAddListCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropAddList);
            DropDelListCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropDelList);

            DropSingleSourceCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropSingleSource);
            DropLeaderboardSourceCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropLeaderboardSource);

            DefChartCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DefChart);

            AddChartCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.AddChart);
            ToggleChartCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.ToggleChart);
            DelChartCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DelChart);
            DropChartCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropChart);
            DropAddChartCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropAddChart);
            DropDelChartCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.DropDelChart);

            AnalysisResetCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.AnalysisReset);

            ViewClientLogCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.ViewClientLog);
            CompleteCommand = new ConfigViewModelCommand(this, ConfigCommandEnum.Complete);
            #endregion

            // Create View Models
            ProviderViewModel = new ProviderViewModel(true);
            // The login types depend on extended mode; AppStateService_PropertyChanged recomputes
            // the same expression when that mode changes.
            ClientSettingsViewModel = new ClientSettingsViewModel(ClientSettingsService, ClientService, ClientConsoleService, DialogService,
                ClientSettingsViewModelFlag.ConfigLogin | ClientSettingsViewModelFlag.Import,
                AppStateService.IsExtendedMode ? ClientSettingsViewModelTypes.BasicLogin | ClientSettingsViewModelTypes.EngineerLogin : ClientSettingsViewModelTypes.BasicLogin,
                null);
            ClientSettingsViewModel.Title = Resources.ConfigViewTypeEnum_Client;
            ClientStatusViewModel = new ClientStatusViewModel(ClientService, false);

            HistoryTimeFilterViewModel = new TimeFilterViewModel(ConfigService.Config.HistoryTimeFilter);

            // The selector lists the jump types of the dashboard and starts on the configured
            // selection; later changes are mirrored both ways by the two PropertyChanged handlers.
            JumpTypeSelectViewModel = new JumpTypeSelectViewModel(
                Config.Dashboard.JumpTypes.Select(jt => jt.JumpType), null, true, null, false);
            JumpTypeSelectViewModel.SelectedId = Config.SelectedJumpTypeId;

            // Falls back to the client page when navigation holds no config page yet.
            if (View == ConfigViewTypeEnum.None) { View = ConfigViewTypeEnum.Client; }

            _UpdateProviders();

            //Charts
            _IsGrouped = false;
            _Grouper = new DashboardSourceGrouper(ConfigService);
            // Grouping is applied only after the filter and sort, and only once the view exists,
            // because UpdateSourceGrouped returns early while DashboardSourceView is null.
            DashboardSourceView = new ListCollectionView(Config.Dashboard.Sources);
            DashboardSourceView.Filter = _Grouper.Filter;
            DashboardSourceView.CustomSort = _Grouper;
            UpdateSourceGrouped(true);
            //Squat Jump Options
            SquatJumpEvaluatorOptions = SquatJumpEvaluatorOptions.ReadFromSettings();
            _IsModifiedSquatJumpEvaluatorOptions = false;
            //Register
            NavigateService.ConfigViewChanged += NavigateService_ConfigViewChanged;
            CommandService.UpdateCommandSuggested += CommandService_UpdateCommandSuggested;
            Config.PropertyChanged += Config_PropertyChanged;
            ConfigService.PropertyChanged += ConfigService_PropertyChanged;
            ClientService.PropertyChanged += ClientService_PropertyChanged;
            DataService.PropertyChanged += DataService_PropertyChanged;
            ProviderViewModel.PropertyChanged += ProviderViewModel_PropertyChanged;
            AppStateService.PropertyChanged += AppStateService_PropertyChanged;
            JumpTypeSelectViewModel.PropertyChanged += JumpTypeSelectViewModel_PropertyChanged;
        }

        /// <summary>
        /// Teardown counterpart of the constructor; the handlers are removed in the reverse order
        /// of their registration.
        /// </summary>
        protected override void Unlink()
        {
            #region Unregister
            JumpTypeSelectViewModel.PropertyChanged -= JumpTypeSelectViewModel_PropertyChanged;
            AppStateService.PropertyChanged -= AppStateService_PropertyChanged;
            ProviderViewModel.PropertyChanged -= ProviderViewModel_PropertyChanged;
            DataService.PropertyChanged -= DataService_PropertyChanged;
            ClientService.PropertyChanged -= ClientService_PropertyChanged;
            ConfigService.PropertyChanged -= ConfigService_PropertyChanged;
            Config.PropertyChanged -= Config_PropertyChanged;
            CommandService.UpdateCommandSuggested -= CommandService_UpdateCommandSuggested;
            NavigateService.ConfigViewChanged -= NavigateService_ConfigViewChanged;
            #endregion

            // Saving has to come before the null assignment, because setting the options to null
            // runs the callback, which clears the modified flag and detaches the handler from the
            // old options.
            if (_IsModifiedSquatJumpEvaluatorOptions) { SquatJumpEvaluatorOptions.SaveToSettings(); }
            SquatJumpEvaluatorOptions = null;

            // Passing false forces grouping off whatever IsSourceGrouped says, so the grouper
            // leaves GroupDescriptions before the filter, sort and _Grouper itself are released.
            UpdateSourceGrouped(false);
            DashboardSourceView.CustomSort = null;
            DashboardSourceView.Filter = null;
            _Grouper = null;
            // Going through the setters clears the selections and raises their change
            // notifications.
            SelectedListedSource = null;
            SelectedListed = null;
            SelectedChartedSource = null;
            SelectedCharted = null;

            JumpTypeSelectViewModel.Dispose();
            HistoryTimeFilterViewModel.Dispose();
            ClientStatusViewModel.Dispose();
            ClientSettingsViewModel.Dispose();
            ProviderViewModel.Dispose();
        }

        private void CommandService_UpdateCommandSuggested(object sender, EventArgs e)
        {
            UpdateCommand();
        }

        /// <summary>
        /// Navigation owns the current config page, so a page change has to be re-announced as this
        /// view model's View property.
        /// </summary>
        private void NavigateService_ConfigViewChanged(object sender, ConfigViewChangedEventArgs e)
        {
            UpdateCommand();
            OnPropertyChanged(nameof(View));
        }

        /// <summary>
        /// Reacts to configuration changes that affect bound wrapper properties, selections or
        /// validation.
        /// </summary>
        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A different jump type owns different Listed and Charted collections, so every
                // selection is dropped. The selector is synced, and the source view is refreshed
                // so its filter and sort run again. The selector handler writes the id back to
                // Config; that round trip stops only if the setters ignore a value that has not
                // changed.
                case nameof(Config.SelectedJumpTypeId):
                    SelectedListedSource = null;
                    SelectedListed = null;
                    SelectedChartedSource = null;
                    SelectedCharted = null;
                    OnPropertyChanged(nameof(SelectedJumpType));
                    JumpTypeSelectViewModel.SelectedId = Config.SelectedJumpTypeId;
                    DashboardSourceView.Refresh();
                    UpdateCommand();
                    return;
                case nameof(Config.AddChartType):
                    OnPropertyChanged(nameof(AddChartType));
                    UpdateCommand();
                    return;
                // These three names match the wrapper properties on this class, so the change is
                // forwarded under the same name, and ErrorsChanged makes validation query
                // GetErrors for that property again.
                case nameof(Config.AutoExportPath):
                case nameof(Config.PlatformCount):
                case nameof(Config.HistoryCount):
                    OnPropertyChanged(e.PropertyName);
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(e.PropertyName));
                    UpdateCommand();
                    return;
                // Mirror of ProviderViewModel_PropertyChanged, keeping the provider selector and
                // Config.PlatformProviderId in step.
                case nameof(Config.PlatformProviderId):
                    ProviderViewModel.SelectedProviderId = Config.PlatformProviderId;
                    break;
            }
        }

        private void ConfigService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Both the search text and the grouping switch change what the source view shows,
                // so it is refreshed; a grouping change also adds or removes the group description
                // first.
                case nameof(ConfigService.SourceSearch):
                    DashboardSourceView.Refresh();
                    break;
                case nameof(ConfigService.IsSourceGrouped):
                    UpdateSourceGrouped(true);
                    DashboardSourceView.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Adds or removes _Grouper as the view's group description so the view matches enabled
        /// &amp;&amp; IsSourceGrouped. Repeated calls with the same result do nothing: with
        /// IsSourceGrouped true and _IsGrouped false, a call with true adds the grouper, and a
        /// second call returns at the equality check. Removal clears every group description on the
        /// view.
        /// </summary>
        private void UpdateSourceGrouped(bool enabled)
        {
            if (DashboardSourceView == null || ConfigService == null) { return; }

            var isGrouped = enabled && ConfigService.IsSourceGrouped;
            if (isGrouped == _IsGrouped) { return; }
            if (isGrouped)
            {
                DashboardSourceView.GroupDescriptions.Add(_Grouper);
            }
            else
            {
                DashboardSourceView.GroupDescriptions.Clear();
            }
            _IsGrouped = isGrouped;
        }

        /// <summary>
        /// The available providers depend on the activation flags, so a new activation rebuilds the
        /// provider list.
        /// </summary>
        private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ClientService.CurrentActivation):
                    _UpdateProviders();
                    break;
            }
        }

        /// <summary>
        /// A changed provider collection in the data service also rebuilds the provider list.
        /// </summary>
        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DataService.Providers):
                    _UpdateProviders();
                    break;
            }
        }

        /// <summary>
        /// Writes the user's provider choice into the configuration; Config_PropertyChanged copies
        /// it back into the selector.
        /// </summary>
        private void ProviderViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ProviderViewModel.SelectedProviderId):
                    Config.PlatformProviderId = ProviderViewModel.SelectedProviderId;
                    break;
            }
        }

        private void AppStateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(AppStateService.IsExtendedMode):
                    // Must match the expression used when ClientSettingsViewModel is constructed.
                    // Extended mode adds the engineer locations to the basic ones.
                    ClientSettingsViewModel.Types = AppStateService.IsExtendedMode ? ClientSettingsViewModelTypes.BasicLogin | ClientSettingsViewModelTypes.EngineerLogin : ClientSettingsViewModelTypes.BasicLogin;
                    break;
            }
        }

        /// <summary>
        /// Writes the user's jump type choice into the configuration, which clears the selections
        /// through Config_PropertyChanged.
        /// </summary>
        private void JumpTypeSelectViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(JumpTypeSelectViewModel.SelectedId):
                    Config.SelectedJumpTypeId = JumpTypeSelectViewModel.SelectedId;
                    break;
            }
        }

        /// <summary>
        /// Runs after the options property changes. It moves the PropertyChanged subscription from
        /// the old object to the new one so changes are tracked only on the current options. A
        /// non-null replacement counts as a modification and null clears the flag.
        /// </summary>
        private void UpdateSquatJumpEvaluatorOptions(SquatJumpEvaluatorOptions oldSquatJumpEvaluatorOptions)
        {
            _IsModifiedSquatJumpEvaluatorOptions = SquatJumpEvaluatorOptions != null;
            if (oldSquatJumpEvaluatorOptions != null) { oldSquatJumpEvaluatorOptions.PropertyChanged -= SquatJumpEvaluatorOptions_PropertyChanged; }
            if (SquatJumpEvaluatorOptions != null) { SquatJumpEvaluatorOptions.PropertyChanged += SquatJumpEvaluatorOptions_PropertyChanged; }
            UpdateCommand();
        }

        /// <summary>
        /// Any option change marks the options for saving in Unlink. The first time the
        /// start-of-movement type becomes RectifiedYankInflection, a warning message is shown once;
        /// the flag stops it from repeating for later changes.
        /// </summary>
        private void SquatJumpEvaluatorOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _IsModifiedSquatJumpEvaluatorOptions = true;
            UpdateCommand();

            if (_IsWarnedSquatJumpEvaluatorOptions == false &&
                SquatJumpEvaluatorOptions?.StartOfMovementType == ELTENOR.Model.SquatJumpSoMType.RectifiedYankInflection)
            {
                _IsWarnedSquatJumpEvaluatorOptions = true;
                NavigateService.ShowMessage(CommandService,
                    "Warning",
                    Resources.WINDOW_TITLE_EVAL_OPTIONS_NOTE,
                    Resources.MESSAGE_WARNING_SQUATJUMP_SOMTYPE,
                    ProgressState.Warning);
            }
        }

        /// <summary>
        /// Rebuilds the provider choices from the configured enablers and the current activation
        /// flags, passing the configured provider id as the current selection. It runs at
        /// construction and whenever the activation or the provider collection changes.
        /// </summary>
        private void _UpdateProviders()
        {
            ProviderViewModel.UpdateProviders(Config.ProviderEnablers, ClientService.CurrentActivation.Flags, Config.PlatformProviderId);
        }

        #region e-com Commands

        #region Reset

        /// <summary>
        /// Each reset method copies one section of the factory or default configuration through
        /// ConfigService and then refreshes the commands; DefFull copies the whole default
        /// configuration.
        /// </summary>
        public void FactoryReset()
        {
            ConfigService.CopyFactoryConfig(); UpdateCommand();
        }
        public void DefFull()
        {
            ConfigService.CopyDefaultConfig(); UpdateCommand();
        }
        public void DefPlatform()
        {
            ConfigService.CopyDefaultConfigPlatform(); UpdateCommand();
        }
        public void DefLayout()
        {
            ConfigService.CopyDefaultConfigLayout(); UpdateCommand();
        }
        public void DefLists()
        {
            ConfigService.CopyDefaultConfigList(); UpdateCommand();
        }
        public void DefCharts()
        {
            ConfigService.CopyDefaultConfigChart(); UpdateCommand();
        }
        public void DefWeight()
        {
            ConfigService.CopyDefaultConfigWeight(); UpdateCommand();
        }
        public void DefMisc()
        {
            ConfigService.CopyDefaultConfigMisc(); UpdateCommand();
        }

        /// <summary>
        /// The Update methods call ConfigService's matching UpdateDefaultConfig variant for the
        /// whole configuration or for one section, then refresh the commands.
        /// </summary>
        public void UpdateFull()
        {
            ConfigService.UpdateDefaultConfig(); UpdateCommand();
        }
        public void UpdatePlatform()
        {
            ConfigService.UpdateDefaultConfigPlatform(); UpdateCommand();
        }
        public void UpdateLayout()
        {
            ConfigService.UpdateDefaultConfigLayout(); UpdateCommand();
        }
        public void UpdateLists()
        {
            ConfigService.UpdateDefaultConfigList(); UpdateCommand();
        }
        public void UpdateCharts()
        {
            ConfigService.UpdateDefaultConfigChart(); UpdateCommand();
        }
        public void UpdateWeight()
        {
            ConfigService.UpdateDefaultConfigWeight(); UpdateCommand();
        }
        public void UpdateMisc()
        {
            ConfigService.UpdateDefaultConfigMisc(); UpdateCommand();
        }

        /// <summary>
        /// Changing either flag refreshes the commands; setting the same value returns early
        /// because SetProperty reports no change.
        /// </summary>
        public bool IsExportDefault
        {
            get { return _IsExportDefault; }
            set
            {
                if (!SetProperty(ref _IsExportDefault, value)) { return; }
                UpdateCommand();
            }
        }

        /// <summary>
        /// Passes the negation of IsExportDefault to ConfigService.Export together with the dialog
        /// service.
        /// </summary>
        public void Export()
        {
            ConfigService.Export(DialogService, !IsExportDefault);
            UpdateCommand();
        }

        public bool IsImportDefault
        {
            get { return _IsImportDefault; }
            set
            {
                if (!SetProperty(ref _IsImportDefault, value)) { return; }
                UpdateCommand();
            }
        }

        /// <summary>
        /// Mirror of Export, passing the negation of IsImportDefault to ConfigService.Import.
        /// </summary>
        public void Import()
        {
            ConfigService.Import(DialogService, !IsImportDefault);
            UpdateCommand();
        }

        #endregion

        /// <summary>
        /// The list selections are cleared before the copy, so no selection refers to an entry of
        /// the list being reset for the selected jump type.
        /// </summary>
        public void DefList()
        {
            SelectedListedSource = null;
            SelectedListed = null;
            ConfigService.CopyDefaultJumpTypeConfigList(Config.SelectedJumpTypeId);
            UpdateCommand();
        }

        /// <summary>
        /// Chart counterpart of DefList: it clears the chart selections and then resets the
        /// selected jump type's charts from the defaults.
        /// </summary>
        public void DefChart()
        {
            SelectedChartedSource = null;
            SelectedCharted = null;
            ConfigService.CopyDefaultJumpTypeConfigChart(Config.SelectedJumpTypeId);
            UpdateCommand();
        }

        #endregion

        #region Element Properties
        /// <summary>
        /// Has no backing field; reads and writes go straight to NavigateService, whose
        /// ConfigViewChanged event raises the change notification for View.
        /// </summary>
        public ConfigViewTypeEnum View { get { return NavigateService.ConfigView; } set { NavigateService.ConfigView = value; } }
        /// <summary>
        /// Looked up on every read from the currently selected id; it is null when the dashboard
        /// has no jump type with that id, and every list and chart method checks for that case.
        /// </summary>
        public DashboardJumpType SelectedJumpType { get { return Config.Dashboard.FindJumpType(Config.SelectedJumpTypeId); } }

        public DashboardChartEnum AddChartType
        {
            // Notification for this property comes from Config_PropertyChanged forwarding
            // Config.AddChartType.
            get { return Config.AddChartType; }
            set { Config.AddChartType = value; }
        }

        #region Lists

        /// <summary>
        /// Each selection setter refreshes the commands only when the value really changes.
        /// </summary>
        public DashboardSource SelectedListedSource
        {
            get { return _SelectedListedSource; }
            set
            {
                if (!SetProperty(ref _SelectedListedSource, value)) { return; }
                UpdateCommand();
            }
        }

        public DashboardItem SelectedListed
        {
            get { return _SelectedListed; }
            set
            {
                if (!SetProperty(ref _SelectedListed, value)) { return; }
                UpdateCommand();
            }
        }

        #endregion

        #region Charts

        public DashboardSource SelectedChartedSource
        {
            get { return _SelectedChartedSource; }
            set
            {
                if (!SetProperty(ref _SelectedChartedSource, value)) { return; }
                UpdateCommand();
            }
        }

        public DashboardChart SelectedCharted
        {
            get { return _SelectedCharted; }
            set
            {
                if (!SetProperty(ref _SelectedCharted, value)) { return; }
                UpdateCommand();
            }
        }
        #endregion

        /// <summary>
        /// Works on a copy of the path; the configuration is written only if the folder dialog
        /// returns true, so a cancelled dialog leaves it unchanged. Writing it triggers
        /// Config_PropertyChanged, which re-validates the path.
        /// </summary>
        public void AutoExportPathDialog()
        {
            var autoExportPath = Config.AutoExportPath;
            if (!DialogService.ShowFolderDialog(Resources.AUTOEXPORT_FOLDER_BROWSER_DESC, ref autoExportPath)) { return; }
            Config.AutoExportPath = autoExportPath;
        }

        /// <summary>
        /// These wrappers rely on Config_PropertyChanged to raise both the property change and
        /// ErrorsChanged under the same names.
        /// </summary>
        public string AutoExportPath { get { return Config.AutoExportPath; } set { Config.AutoExportPath = value; } }

        public uint HistoryCount { get { return Config.HistoryCount; } set { Config.HistoryCount = value; } }

        public uint PlatformCount { get { return Config.PlatformCount; } set { Config.PlatformCount = value; } }
        #endregion

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Must state the same rules as GetErrors. HistoryCount may be at most 100, PlatformCount
        /// must lie between 1 and 8 inclusive, and ConfigService must accept the auto-export path.
        /// PlatformCount 0 or 9 makes this true, and so does HistoryCount 101.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if (HistoryCount > 100) { return true; }
                if (PlatformCount < 1 || PlatformCount > 8) { return true; }
                if (!ConfigService.IsAutoExportPathValid) { return true; }
                return false;
            }
        }

        /// <summary>
        /// Returns the messages for one property. Names other than the three validated ones,
        /// including null, give an empty list, so no entity-level errors are reported. Since
        /// PlatformCount is unsigned, the minimum check can fail only for 0.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            var errors = new List<string>();
            switch (propertyName)
            {
                case nameof(HistoryCount):
                    if (HistoryCount > 100) { errors.Add($"Maximum history of 100"); }
                    break;
                case nameof(PlatformCount):
                    if (PlatformCount < 1) { errors.Add($"Minimum platform count of 1"); }
                    if (PlatformCount > 8) { errors.Add($"Maximum platform count of {8}"); }
                    break;
                case nameof(AutoExportPath):
                    if (!ConfigService.IsAutoExportPathValid) { errors.Add($"Invalid export path"); }
                    break;
            }
            return errors;
        }

        /// <summary>
        /// Gathers the messages of all three validated properties in a fixed order: history,
        /// platform count, export path. Each result is cast to object and only string entries are
        /// kept.
        /// </summary>
        public List<string> GetAllErrors()
        {
            var errors = new List<string>();
            foreach (var error in GetErrors(nameof(HistoryCount)).Cast<object>().Where(a => a is string).Select(a => a as string)) { errors.Add(error); }
            foreach (var error in GetErrors(nameof(PlatformCount)).Cast<object>().Where(a => a is string).Select(a => a as string)) { errors.Add(error); }
            foreach (var error in GetErrors(nameof(AutoExportPath)).Cast<object>().Where(a => a is string).Select(a => a as string)) { errors.Add(error); }
            return errors;
        }
        #endregion


        /// <summary>
        /// ListedCount counts how many entries in the selected jump type's Listed collection refer
        /// to a source; each add raises it and each removal lowers it. A source that is already
        /// listed is not added again here. The new entry is appended at the end and becomes the
        /// selection.
        /// </summary>
        public void AddList(DashboardSource src)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || src == null || src.IsListed) { return; }

            var item = new DashboardItem(src);
            ++src.ListedCount;
            jumpType.Listed.Add(item);
            SelectedListedSource = src;
            SelectedListed = item;
            UpdateCommand();
        }

        /// <summary>
        /// The count drops only when Remove actually found the entry, so an entry that is no longer
        /// in the collection leaves ListedCount unchanged. The entry's source stays selected.
        /// </summary>
        public void DelList(DashboardItem item)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || item == null || !item.Src.IsListed) { return; }

            if (jumpType.Listed.Remove(item)) { --item.Src.ListedCount; }
            SelectedListedSource = item.Src;
            SelectedListed = null;
            UpdateCommand();
        }

        /// <summary>
        /// Removes every entry of the source and subtracts the number RemoveSource reports. For
        /// example, a source listed twice through drops goes from 2 to 0 in one call.
        /// </summary>
        public void DelList(DashboardSource src)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || src == null || !src.IsListed) { return; }

            src.ListedCount -= jumpType.Listed.RemoveSource(src);
            SelectedListedSource = src;
            SelectedListed = null;
            UpdateCommand();
        }

        /// <summary>
        /// Removes a listed source completely and adds one entry for a source that is not listed.
        /// </summary>
        public void ToggleList(DashboardSource src)
        {
            if (src == null) { return; }
            if (src.IsListed) { DelList(src); }
            else { AddList(src); }
        }

        /// <summary>
        /// Handles dragging an entry within the list or inserting a new one before dest. The count
        /// is raised only when isNew inserted an entry, since a move keeps the same number of
        /// entries. Commands are refreshed by ListDrop, and nothing changes when it returns false.
        /// </summary>
        public void DropList(DashboardItem src, DashboardItem dest, bool isNew)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null) { return; }

            if (!ListDrop(jumpType.Listed, src, dest, isNew)) { return; }

            if (isNew) { ++src.Src.ListedCount; }

            SelectedListedSource = src.Src;
            SelectedListed = src;
        }

        /// <summary>
        /// Handles dropping a source onto an existing entry: a new entry is built and counted, then
        /// inserted just before dest and selected.
        /// </summary>
        public void DropList(DashboardSource src, DashboardItem dest)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || src == null || dest == null) { return; }

            var item = new DashboardItem(src);
            ++src.ListedCount;

            if (!ListDrop(jumpType.Listed, item, dest, true)) { return; }

            SelectedListedSource = src;
            SelectedListed = item;
        }

        /// <summary>
        /// Unlike AddList there is no check for an already charted source, so one source can hold
        /// several charts and ChartedCount counts all of them. The new chart uses the chosen
        /// AddChartType. Its third argument is true only when ContainsMulti reports no multi entry
        /// in Charted.
        /// </summary>
        public void AddChart(DashboardSource src)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || src == null) { return; }

            var chart = new DashboardChart(AddChartType, src, !jumpType.Charted.ContainsMulti());
            ++src.ChartedCount;
            jumpType.Charted.Add(chart);
            SelectedChartedSource = src;
            SelectedCharted = chart;
            UpdateCommand();
        }

        /// <summary>
        /// The count drops only when the chart was really removed from Charted.
        /// </summary>
        public void DelChart(DashboardChart chart)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || chart == null || !chart.Src.IsCharted) { return; }

            if (jumpType.Charted.Remove(chart)) { --chart.Src.ChartedCount; }
            SelectedChartedSource = chart.Src;
            SelectedCharted = null;
            UpdateCommand();
        }

        /// <summary>
        /// Removes all charts of the source and subtracts the number RemoveSource reports, so the
        /// count goes back to zero.
        /// </summary>
        public void DelChart(DashboardSource src)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || src == null || !src.IsCharted) { return; }

            src.ChartedCount -= jumpType.Charted.RemoveSource(src);
            SelectedChartedSource = src;
            SelectedCharted = null;
            UpdateCommand();
        }

        /// <summary>
        /// Removes every chart of a charted source, or adds one chart for a source that has none.
        /// </summary>
        public void ToggleChart(DashboardSource src)
        {
            if (src == null) { return; }
            if (src.IsCharted) { DelChart(src); }
            else { AddChart(src); }
        }

        /// <summary>
        /// Chart counterpart of the entry drop: it moves a chart or inserts it before dest. The
        /// count is raised only for an insert, and the dropped chart becomes the selection.
        /// </summary>
        public void DropChart(DashboardChart src, DashboardChart dest, bool isNew)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null) { return; }

            if (!ListDrop(jumpType.Charted, src, dest, isNew)) { return; }

            if (isNew) { ++src.Src.ChartedCount; }

            SelectedChartedSource = src.Src;
            SelectedCharted = src;
        }

        /// <summary>
        /// Dropping a source onto a chart builds a new chart the same way AddChart does, counts it,
        /// inserts it before dest and selects it.
        /// </summary>
        public void DropChart(DashboardSource src, DashboardChart dest)
        {
            var jumpType = SelectedJumpType;
            if (jumpType == null || src == null || dest == null) { return; }

            var chart = new DashboardChart(AddChartType, src, !jumpType.Charted.ContainsMulti());
            ++src.ChartedCount;

            if (!ListDrop(jumpType.Charted, chart, dest, true)) { return; }

            SelectedChartedSource = src;
            SelectedCharted = chart;
        }
    }
}
