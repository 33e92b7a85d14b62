/*
 * Builds and connects the application's services, and also serves as its action dispatcher and
 * disconnect guard. The constructor creates each service in dependency order, publishes it through
 * a static property and subscribes to its events. Unlink, reached from Dispose, removes those
 * handlers and disposes and nulls the services in roughly reverse order. Change events from the
 * navigation, app state, config, client and data services feed handlers that keep AppState,
 * DataService and the shown views in step, and most handlers end by refreshing commands. User
 * commands pass through CanAction and DoAction, while DataService events fill the per-platform
 * contexts with recordings, live points, weights and detected jumps.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using JumpDemoPlus.Properties;
using ELTENOR.Client;
using ELTENOR.Core;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;
using ELTENOR.Measurement;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using ELTENOR.DataClient;
using ELTENOR.WebClient;
using ELTENOR.Evaluation;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;

using static ELTENOR.Library.EnumUtils;
using static ELTENOR.Library.StringExtensions;
using static ELTENOR.Library.TaskUtils;
using AppStateService = JumpDemoPlus.Service.AppStateService;
using IAppStateService = JumpDemoPlus.Service.IAppStateService;

namespace JumpDemoPlus.ViewModel
{
    /// <summary>
    /// Every service is held in a static property. A second instance would therefore overwrite this
    /// one's services, and either instance's Unlink would null them for both. Handlers that may run
    /// after Unlink use null-conditional access or explicit null checks.
    /// </summary>
    internal class AppControl : IAppInitService, IActionService, IClientCheckDisconnect, IDisposable
    {
        /// <summary>
        /// Holds the persist flag recorded on entering the Config view, so it can be restored on
        /// leaving. It is false when there is nothing to restore.
        /// </summary>
        private bool _ConfigPersistReEnable;
        /// <summary>
        /// Holds the state from before the Save context page opened. StateTypeEnum.None means no
        /// restore is due.
        /// </summary>
        private StateTypeEnum _PreSaveState;
        /// <summary>
        /// Passed to DataService.InitPlatform as its reuse argument. It becomes true after a
        /// successful initialisation. It is reset to false when PlatformInitialiseAll or the
        /// provider enablers change, so the next start initialises without reuse.
        /// </summary>
        private bool _ConfigPlatformReuse;
        /// <summary>
        /// Makes Dispose run Unlink at most once, however many times it is called.
        /// </summary>
        private bool disposedValue;

        private Dispatcher Dispatcher { get; }
        /// <summary>
        /// Each service is set in the constructor, and Unlink sets most of them back to null. Other
        /// code reaches them through these static properties without holding a reference to this
        /// object.
        /// </summary>
        public static IDispatcherService DispatcherService { get; private set; }

        public static IClientSettingsService ClientSettingsService { get; private set; }
        public static ELTENOR.Library.Interfaces.ISettings ClientSharedSettings { get; private set; }
        public static IClientService ClientService { get; private set; }
        public static IClientActionLogService ClientActionLogService { get; private set; }
        public static IClientProblemService ClientProblemService { get; private set; }
        public static IClientPendingService ClientPendingService { get; private set; }
        public static IClientConsoleService ClientConsoleService { get; private set; }
        public static IClientDebugService DebugService { get; private set; }
        public static IBannerService BannerService { get; private set; }

        public static IMonitorService MonitorService { get; private set; }
        public static INavigateService NavigateService { get; private set; }
        public static IConfigService ConfigService { get; private set; }
        public static ICacheService CacheService { get; private set; }
        public static IAppStateService AppStateService { get; private set; }
        public static IAppInitService AppInitService { get; private set; }
        public static ICommandService CommandService { get; private set; }
        public static IActionService ActionService { get; private set; }
        public static IDataService DataService { get; private set; }
        /// <summary>
        /// These two have public setters and are not created in the constructor. The Load,
        /// ExportContext and OpenUrl actions check DialogService for null before using it.
        /// </summary>
        public static IWindowService WindowService { get; set; }
        public static IDialogService DialogService { get; set; }
        public static IAthleteSelectService AthleteSelectService { get; private set; }
        public static IRecordingExporter ExportService { get; private set; }
        public static ICsvRecordingService CsvRecordingSerivce { get; private set; }
        public static IAttributesService AttributesService { get; private set; }

        /// <summary>
        /// The shared application trace source, used for action logging and export errors.
        /// </summary>
        public static TraceSource Trace => AppTrace.Source;

        /// <summary>
        /// The order of construction matters. ConfigService comes early because its Config supplies
        /// the export path, mode, context bounds and platform settings used further down.
        /// ClientService has to exist before every client-dependent service. The AppState handlers
        /// are attached before Mode and ContextCount are assigned, so those first assignments pass
        /// through the same handlers as later changes.
        /// </summary>
        public AppControl()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;

            // The client provider types are registered before ClientService is constructed below.
            ClientProviderRegister.RegisterDataClient(typeof(DataClient));
            ClientProviderRegister.RegisterWebClient(typeof(WebClient));

            DispatcherService = new DispatcherService();
            ConfigService = new ConfigService(true);
            ClientSharedSettings = new ClientSharedSettings();
            // ClientService is built over the shared settings and the dispatcher service. Its
            // initializer sets the read permissions and the recording-data flag before any other
            // service receives it.
            ClientService = new ClientService(ClientSharedSettings, DispatcherService)
            {
                ReadAthletePermission = (Permission)0x3100,
                ReadTestPermission = (Permission)0x3100,
                IsRemoveRecordingData = true
            };
            ClientSettingsService = new ClientSettingsService(ClientService, new ClientSettingsStore(), DispatcherService);
            ClientActionLogService = new ClientActionLogService(true, false, ClientService);
            ClientProblemService = new ClientProblemService(ClientService);
            ClientPendingService = new ClientPendingService(DispatcherService);

            // These handlers are attached before the settings location is loaded. Unlink removes
            // them only just before the client-dependent services and ClientService itself are
            // disposed.
            ClientService.Activation += ClientService_Activation;
            ClientService.Available += ClientService_Available;
            ClientService.Unavailable += ClientService_Unavailable;

            ClientSettingsService.LoadLocation(false, ConfigService.Config.AutoExportPath);

            ClientConsoleService = new ClientConsoleService(ClientService);
            DebugService = new ClientDebugService();
            BannerService = new BannerService(DispatcherService);

            // The platform layer keeps its own reference to the banner service. Unlink clears that
            // reference before disposing the banner service.
            Platform.BannerService = BannerService;

            MonitorService = new MonitorService(ClientService);
            NavigateService = new NavigateService();
            AppStateService = new AppStateService(ConfigService.Config, ClientService);

            // This object acts as both the init service and the action service. ActionService must
            // be set before CommandService is constructed, because CommandService takes it as its
            // argument.
            AppInitService = this;
            ActionService = this;
            CommandService = new CommandService(ActionService);
            CacheService = new CacheService(ClientService, ConfigService);
            AthleteSelectService = new AthleteSelectService(ClientService);
            DataService = new DataService(MonitorService, ConfigService);

            ExportService = new RecordingExporter { ExportFolder = ConfigService.Config.AutoExportPath };
            CsvRecordingSerivce = new CsvRecordingService();
            // DataClient finds recordings through the CSV recording service's finder.
            DataClient.RecordingFinder = CsvRecordingSerivce.Finder;
            AttributesService = new AttributesService(ClientService, ConfigService.Config);
            SquatJumpEvaluatorOptions.SettingsSource = ClientSharedSettings;

            // Contexts created when ContextCount is assigned get their handlers through
            // Contexts_CollectionChanged. The Mode and ContextCount cases of
            // AppState_PropertyChanged then pass those values on to MonitorService and
            // DataService.
            AppState.PropertyChanged += AppState_PropertyChanged;
            AppState.Contexts.CollectionChanged += Contexts_CollectionChanged;
            AppState.Mode = ConfigService.Config.Mode;
            AppState.ContextCount = ConfigService.Config.LowerContextCount;

            ConfigService.ConfigChanged += ConfigService_ConfigChanged;
            ConfigService.Config.PropertyChanged += Config_PropertyChanged;
            ConfigService.Config.ProviderEnablers.Changed += ProviderEnablers_Changed;

            AppStateService.PropertyChanged += AppStateService_PropertyChanged;
            AthleteSelectService.PropertyChanged += AthleteSelectService_PropertyChanged;
            ClientService.PropertyChanged += ClientService_PropertyChanged;
            ClientService.DisconnectAccepted += ClientService_DisconnectAccepted;
            DataService.PropertyChanged += DataService_PropertyChanged;
            DataService.RecordingStarted += DataService_RecordingStarted;
            DataService.SamplingAction += DataService_SamplingAction;
            DataService.PointsReceived += DataService_PointsReceived;
            DataService.RawBuffer += DataService_RawBuffer;
            DataService.Action += DataService_Action;
            DataService.PlatformError += DataService_PlatformError;
            DataService.JumpDetected += DataService_JumpDetected;
            DataService.WeightUpdate += DataService_WeightUpdate;

            // DataService receives a copy of the platform config. Later edits to the config object
            // reach it only when Config_PropertyChanged copies PlatformConfig again.
            DataService.PlatformConfig = ConfigService.Config.PlatformConfig.Copy();
            DataService.WeightDetectorOptions = ConfigService.Config.WeightDetectorOptions;
            // DataService starts with the app-state service's detection parameters and
            // multiplexor. AppStateService_PropertyChanged forwards later changes to both.
            DataService.DetectJumpTypeParams = AppStateService.DetectJumpTypeParams;
            DataService.PlatformMultiplexor = AppStateService.PlatformMultiplexor;

            // Each navigation change refreshes commands. The main-view and multi-context handlers
            // also manage config persistence and the Save state.
            NavigateService.WindowChanged += NavigateService_WindowChanged;
            NavigateService.MainViewChanged += NavigateService_MainViewChanged;
            NavigateService.OverlayViewChanged += NavigateService_OverlayViewChanged;
            NavigateService.MultiContextViewChanged += NavigateService_MultiContextViewChanged;
            NavigateService.ConfigViewChanged += NavigateService_ConfigViewChanged;
        }

        /// <summary>
        /// Reverses the constructor. Navigation is cleared and the exporter dropped first, then
        /// each subscription is removed and each service is disposed and set to null. DataService
        /// is disposed before MonitorService and ConfigService, which it was built from.
        /// ClientService is disposed last, after the services built over it. DispatcherService is
        /// only nulled.
        /// </summary>
        private void Unlink()
        {
            NavigateService.Clear();
            // Dropping the exporter first means the AutoExportPath handler skips it if the config
            // changes during teardown.
            ExportService = null;

            NavigateService.ConfigViewChanged -= NavigateService_ConfigViewChanged;
            NavigateService.MultiContextViewChanged -= NavigateService_MultiContextViewChanged;
            NavigateService.OverlayViewChanged -= NavigateService_OverlayViewChanged;
            NavigateService.MainViewChanged -= NavigateService_MainViewChanged;
            NavigateService.WindowChanged -= NavigateService_WindowChanged;

            DataService.WeightUpdate -= DataService_WeightUpdate;
            DataService.JumpDetected -= DataService_JumpDetected;
            DataService.PlatformError -= DataService_PlatformError;
            DataService.Action -= DataService_Action;
            DataService.RawBuffer -= DataService_RawBuffer;
            DataService.PointsReceived -= DataService_PointsReceived;
            DataService.RecordingStarted -= DataService_RecordingStarted;
            DataService.SamplingAction -= DataService_SamplingAction;
            DataService.PropertyChanged -= DataService_PropertyChanged;
            // DataService is disposed as soon as its handlers are removed, ahead of the services
            // it was constructed with.
            DataService.Dispose();
            DataService = null;

            ClientService.DisconnectAccepted -= ClientService_DisconnectAccepted;
            ClientService.PropertyChanged -= ClientService_PropertyChanged;
            AthleteSelectService.PropertyChanged -= AthleteSelectService_PropertyChanged;
            AppStateService.PropertyChanged -= AppStateService_PropertyChanged;

            ConfigService.Config.ProviderEnablers.Changed -= ProviderEnablers_Changed;
            ConfigService.Config.PropertyChanged -= Config_PropertyChanged;
            ConfigService.ConfigChanged -= ConfigService_ConfigChanged;

            AppState.Contexts.CollectionChanged -= Contexts_CollectionChanged;
            // Handlers are removed from the contexts still in the collection. Contexts removed
            // earlier already lost theirs in Contexts_CollectionChanged.
            foreach (var context in AppState.Contexts)
            {
                context.Trials.PropertyChanged -= Trials_PropertyChanged;
                context.Jumps.PropertyChanged -= Jumps_PropertyChanged;
                context.PropertyChanged -= Context_PropertyChanged;
            }
            AppState.PropertyChanged -= AppState_PropertyChanged;

            AthleteSelectService.Dispose();
            AthleteSelectService = null;
            ClientSharedSettings = null;
            AttributesService.Dispose();
            AttributesService = null;
            CacheService.Dispose();
            CacheService = null;
            CommandService.Dispose();
            CommandService = null;
            ActionService = null;
            AppInitService = null;
            AppStateService.Dispose();
            AppStateService = null;
            NavigateService.Dispose();
            NavigateService = null;
            // Persistence is switched back on before disposal, because showing the Config view
            // turns it off (see NavigateService_MainViewChanged).
            ConfigService.IsPersistEnabled = true;
            ConfigService.Dispose();
            ConfigService = null;
            MonitorService.Dispose();
            MonitorService = null;
            DebugService.Dispose();
            DebugService = null;
            Platform.BannerService = null;
            (BannerService as IDisposable)?.Dispose();
            BannerService = null;
            ClientConsoleService.Dispose();
            ClientConsoleService = null;
            ClientSettingsService.Dispose();
            ClientSettingsService = null;
            ClientService.Unavailable -= ClientService_Unavailable;
            ClientService.Available -= ClientService_Available;
            ClientService.Activation -= ClientService_Activation;

            ClientPendingService.Dispose();
            ClientPendingService = null;
            ClientProblemService.Dispose();
            ClientProblemService = null;
            ClientActionLogService.Dispose();
            ClientActionLogService = null;
            ClientService.Dispose();
            ClientService = null;
            DispatcherService = null;
        }

        /// <summary>
        /// Bit mask that the activation flags must contain in full.
        /// </summary>
        private const ushort APP_FLAGS = 512;

        /// <summary>
        /// Checks an activation update before passing it to DataService.
        /// </summary>
        private static void ClientService_Activation(object sender, ActivationUpdate e)
        {
            // Deactivation updates are ignored, so nothing is checked or forwarded for them.
            if (!e.IsActivated)
            {
                return;
            }

            // Every bit set in APP_FLAGS must also be set in e.Flags; a partial match fails like
            // no match. The ClientException is thrown from inside the handler, so it goes back to
            // whatever raised Activation. On failure DataService never receives the update.
            if ((e.Flags & APP_FLAGS) != APP_FLAGS)
            {
                throw new ClientException($"'{AppInfo.Info.AppName}' is not included with your current LorreTra licence");
            }

            // DataService is null after Unlink, so a late activation does nothing.
            DataService?.SetActivation(e);
        }

        /// <summary>
        /// Delegate given to the firmware source. It reads the client identity again on every call
        /// instead of keeping a token. It returns null once ClientService has been cleared or when
        /// no identity is returned.
        /// </summary>
        private static async Task<string> GetAccessToken()
        {
            if (ClientService == null)
            {
                return null;
            }

            var identity = await ClientService.Activations.GetClientIdentityAsync().ConfigureAwait(false);
            return identity?.AccessToken;
        }

        /// <summary>
        /// Installs a firmware source built from the current client identity whenever the client
        /// becomes available. If ClientService is already gone, the source is cleared instead.
        /// </summary>
        private async void ClientService_Available(object sender, EventArgs e)
        {
            if (ClientService == null)
            {
                Platform.SetProviderFirmwareSource(null);
                return;
            }

            var location = await ClientService.Activations.GetClientIdentityAsync().ConfigureAwait(false);

            // With no identity, the data URI is null and the team id takes its default.
            // GetAccessToken is passed as a delegate, so the token is fetched whenever the source
            // asks for it.
            Platform.SetProviderFirmwareSource(ProviderFirmwareSource.Create(location?.DataUri, GetAccessToken, location?.TeamId ?? default));
        }

        /// <summary>
        /// Losing availability always removes the firmware source.
        /// </summary>
        private void ClientService_Unavailable(object sender, EventArgs e) => Platform.SetProviderFirmwareSource(null);

        /// <summary>
        /// Null once Unlink has cleared AppStateService.
        /// </summary>
        private AppState AppState => AppStateService?.AppState;

        /// <summary>
        /// Nearly every state or view change ends here. The null-conditional call makes events that
        /// arrive after Unlink do nothing.
        /// </summary>
        private void UpdateCommand() => CommandService?.UpdateCommand();

        /// <summary>
        /// Keeps a single pending item, keyed "IsSaveable", in step with the unsaved state. For
        /// example, 1 saveable context reads "1 unsaved panel" and 3 read "3 unsaved panels".
        /// ClosingUI and CheckDisconnect list these pending messages when warning about data loss.
        /// </summary>
        private void _UpdatePending()
        {
            if (AppState.IsSaveable)
            {
                var saveableContextCount = AppState.SaveableContextCount;
                // The fixed key lets RemovePendingItem find this item once nothing is saveable.
                ClientPendingService?.AddPendingItem("IsSaveable", $"{saveableContextCount} unsaved panel{(saveableContextCount == 1 ? "" : "s")}");
            }
            else
            {
                ClientPendingService?.RemovePendingItem("IsSaveable");
            }
        }

        /// <summary>
        /// Passes true. That is the value SetLiveViewModelCheck passes when no "CheckOptions"
        /// message needs to stay shown.
        /// </summary>
        private void SetLiveViewModel() => NavigateService.SetLiveViewModel(AppState, true);

        /// <summary>
        /// Returns to the live view only when the auto-export path is valid, because CheckConfig
        /// warns and returns false otherwise. If the startup sequence message from CheckOptions is
        /// still showing, it is kept.
        /// </summary>
        private void SetLiveViewModelCheck()
        {
            if (!CheckConfig())
            {
                return;
            }
            var preserveMessage = NavigateService.MessageId() == "CheckOptions";
            NavigateService.SetLiveViewModel(AppState, !preserveMessage);
        }

        private void NavigateService_WindowChanged(object sender, WindowChangedEventArgs e) => UpdateCommand();

        /// <summary>
        /// Runs for every main view switch. It resets the context page, manages config persistence
        /// around the Config view and refreshes commands.
        /// </summary>
        private void NavigateService_MainViewChanged(object sender, MainViewChangedEventArgs e)
        {
            // Leaving both context views sends the multi-context page back to Live. If that page
            // was Save, this also triggers the state restore in
            // NavigateService_MultiContextViewChanged.
            if (e.View != MainViewTypeEnum.MultiContext && e.View != MainViewTypeEnum.SingleContext)
            {
                NavigateService.MultiContextView = ContextViewTypeEnum.Live;
            }

            // Entering Config records the persist flag and turns persistence off. Leaving Config
            // turns it back on only if it was on at entry. Example: persistence on, open Config
            // (now off), go back to the main view: it is on again and the field is cleared. If
            // persistence was off at entry, nothing changes on leaving.
            if (e.View == MainViewTypeEnum.Config)
            {
                _ConfigPersistReEnable = ConfigService.IsPersistEnabled;
                ConfigService.IsPersistEnabled = false;
            }
            else if (_ConfigPersistReEnable && e.Last == MainViewTypeEnum.Config)
            {
                ConfigService.IsPersistEnabled = _ConfigPersistReEnable;
                _ConfigPersistReEnable = false;
            }

            UpdateCommand();
        }

        private void NavigateService_OverlayViewChanged(object sender, OverlayViewChangedEventArgs e) => UpdateCommand();

        /// <summary>
        /// Shows the unsaved-tests warning. ignore is the command bound to Continue, so the caller
        /// decides what continuing does; StartBlank passes StartBlankReady, which skips this check.
        /// A null or blank message falls back to the default overwrite text.
        /// </summary>
        private void UnsavedMessage(ICommand ignore, string message = null)
        {
            if (message.IsEmptyOrWhiteSpace())
            {
                message = "Continuing to start a new recording will overwrite all current tests, including those that are unsaved.";
            }

            var jumpCount = AppState.JumpCount;
            var trialCount = AppState.TrialCount;
            // The wording follows the counts. For example, 1 trial in 2 tests reads "There is 1
            // unsaved trial within 2 tests." Save Tests opens the save page, and Cancel closes the
            // message.
            NavigateService.ShowMessage(new MessageContext("Warning", "Unsaved Tests", $"There {(trialCount == 1 ? "is" : "are")} {trialCount} unsaved trial{(trialCount == 1 ? "" : "s")} within {jumpCount} test{(jumpCount == 1 ? "" : "s")}.\n\n{message}", ProgressState.Cancel, new MessageContextButton("Save Tests", CommandService.ActionBeginSaveCommand, MessageContextButtonTypeEnum.Primary), new MessageContextButton("Continue", ignore, MessageContextButtonTypeEnum.Remove), new MessageContextButton("Cancel", CommandService.ActionCancelCommand)));
        }

        /// <summary>
        /// True only when AppState is ready and there is something to clear: app-state data, an
        /// athlete selection, or a configured data service. The Clear, ClearAll and ClearData
        /// actions all use this test.
        /// </summary>
        public bool IsClearable => AppState.IsReady && (AppStateService.IsClearable || AthleteSelectService.IsClearable || DataService.IsConfigured);

        private void AppState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Commands are refreshed for every AppState property, before the specific cases below
            // are handled.
            UpdateCommand();

            switch (e.PropertyName)
            {
                case "Mode":
                    // The mode is written back to the config, so it persists with the other
                    // settings.
                    ConfigService.Config.Mode = AppState.Mode;
                    // In Shared mode, the virtual platform count is matched to the context count
                    // by adding or removing platforms at the end. For example, 4 contexts and 2
                    // virtual platforms add 2 starting at index 2. With 1 context and 3 virtual
                    // platforms, 2 are removed starting at index 1. Any other mode removes all
                    // virtual platforms.
                    if (AppState.Mode == ModeTypeEnum.Shared)
                    {
                        var count = AppState.ContextCount;
                        var vcount = DataService.VirtualPlatformCount;
                        if (count > vcount)
                        {
                            DataService.AddVirtualPlatforms(vcount, count - vcount);
                        }
                        else if (count < vcount)
                        {
                            DataService.RemoveVirtualPlatforms(count, vcount - count);
                        }
                    }
                    else
                    {
                        DataService.RemoveVirtualPlatforms(0, DataService.VirtualPlatformCount);
                    }
                    break;

                case "ContextCount":
                    // MonitorService and DataService both track the number of contexts.
                    MonitorService.JumpCount = AppState.ContextCount;
                    DataService.ContextCount = AppState.ContextCount;
                    break;

                // The inactivity warning is shown with the id "InactiveRecording". When the flag
                // clears, the overlay is closed only if that same message is still the one shown,
                // so other messages are left alone.
                case "IsShowInactive":
                    if (AppState.IsShowInactive)
                    {
                        NavigateService.ShowMessage(new MessageContext("Warning", ContextActivityTypeEnum.Inactive.ToValueString(), "Recording is still active, but without any platform activity.\n\nPlease stop or pause the recording.", ProgressState.Cancel, new MessageContextButton("Stop", CommandService.ActionStopCommand, MessageContextButtonTypeEnum.Primary), new MessageContextButton("Pause", CommandService.ActionPauseCommand, MessageContextButtonTypeEnum.Primary), new MessageContextButton("Ignore", CommandService.ActionIgnoreInactiveCommand)), "InactiveRecording");
                    }
                    else if (NavigateService.MessageId() == "InactiveRecording")
                    {
                        NavigateService.OverlayViewModel = null;
                    }
                    break;

                // Both saveable properties refresh the single "IsSaveable" pending item.
                case "IsSaveable":
                case "SaveableContextCount":
                    _UpdatePending();
                    break;
            }
        }

        /// <summary>
        /// The selected context index is forwarded to DataService before the command refresh. The
        /// remaining forwarded properties are handled after it.
        /// </summary>
        private void AppStateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedContextIndex":
                    DataService.VirtualPlatformIndex = AppStateService.SelectedContextIndex;
                    break;
            }

            UpdateCommand();

            switch (e.PropertyName)
            {
                case "IsExtendedMode":
                    // Extended mode is what shows the client console.
                    ClientConsoleService.IsConsoleShown = AppStateService.IsExtendedMode;
                    break;

                case "DetectJumpTypeParams":
                    DataService.DetectJumpTypeParams = AppStateService.DetectJumpTypeParams;
                    break;

                case "PlatformMultiplexor":
                    DataService.PlatformMultiplexor = AppStateService.PlatformMultiplexor;
                    break;
            }
        }

        private void AthleteSelectService_PropertyChanged(object sender, PropertyChangedEventArgs e) => UpdateCommand();

        /// <summary>
        /// Follows the client connection, keeps the view suited to it and finishes a close that was
        /// waiting for uploads.
        /// </summary>
        private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateCommand();

            switch (e.PropertyName)
            {
                case "ServiceState":
                    // When the service closes, an open Config view switches to its Client page;
                    // any other view goes to the login view. A startup "CheckOptions" message that
                    // is still showing is kept.
                    if (ClientService.ServiceState.IsClose())
                    {
                        if (NavigateService.MainView == MainViewTypeEnum.Config)
                        {
                            NavigateService.ConfigView = ConfigViewTypeEnum.Client;
                        }
                        else
                        {
                            var preserveMessage = NavigateService.MessageId() == "CheckOptions";
                            NavigateService.SetView(MainViewTypeEnum.ClientLogin, !preserveMessage);
                        }
                    }
                    else if (ClientService.ServiceState.IsOpen() && (NavigateService.MainView == MainViewTypeEnum.ClientLogin || NavigateService.MainView == MainViewTypeEnum.Config && NavigateService.ConfigView == ConfigViewTypeEnum.Client))
                    {
                        SetLiveViewModelCheck();
                    }
                    break;

                case "IsUploadPending":
                    // Once uploads have finished while the close-with-uploads warning
                    // ("CloseUploadsPending") is showing, the app closes by itself, as that
                    // warning's text says it will.
                    if (!ClientService.IsUploadPending && NavigateService.MessageId() == "CloseUploadsPending")
                    {
                        _CloseUI();
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves AppState into and out of the Save state as the multi-context page enters and
        /// leaves Save.
        /// </summary>
        private void NavigateService_MultiContextViewChanged(object sender, ContextViewChangedEventArgs e)
        {
            // On entering Save, the current state is remembered, and it becomes Save only if
            // AppState is ready. On leaving Save, the remembered state comes back only if the
            // state is still Save, and the marker then returns to None. Example: Results, open
            // Save (state Save), return to Live (state Results). A remembered None restores
            // nothing.
            if (e.View == ContextViewTypeEnum.Save)
            {
                _PreSaveState = AppState.State;
                if (AppState.IsReady)
                {
                    AppState.State = StateTypeEnum.Save;
                }
            }
            else if (e.Last == ContextViewTypeEnum.Save && _PreSaveState != StateTypeEnum.None)
            {
                if (AppState.State == StateTypeEnum.Save)
                {
                    AppState.State = _PreSaveState;
                }
                _PreSaveState = StateTypeEnum.None;
            }

            UpdateCommand();
        }

        private void NavigateService_ConfigViewChanged(object sender, ConfigViewChangedEventArgs e) => UpdateCommand();

        private void ConfigService_ConfigChanged(object sender, EventArgs e) => UpdateCommand();

        /// <summary>
        /// Clamps the context count into the configured bounds. For example, with bounds 1 to 4, a
        /// count of 6 becomes 4 and a count of 0 becomes 1. A count already within the bounds is
        /// left as it is.
        /// </summary>
        private void UpdateContextCount()
        {
            var count = AppState.ContextCount;
            var config = ConfigService.Config;
            if (count > config.UpperContextCount)
            {
                AppState.ContextCount = config.UpperContextCount;
            }
            else if (count < config.LowerContextCount)
            {
                AppState.ContextCount = config.LowerContextCount;
            }
        }

        /// <summary>
        /// Each context relinks its sequence, so a new sequence selection in the config takes
        /// effect on existing contexts.
        /// </summary>
        private void UpdateContextSequences()
        {
            foreach (var context in AppState.Contexts)
            {
                context.LinkSequence();
            }
        }

        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Mode":
                    // The mode set in the config is copied into AppState, then the count is
                    // clamped again.
                    AppState.Mode = ConfigService.Config.Mode;
                    UpdateContextCount();
                    break;

                case "LowerContextCount":
                case "UpperContextCount":
                    UpdateContextCount();
                    break;

                // A change to the initialise-all option forces the next start to initialise
                // without reuse.
                case "PlatformInitialiseAll":
                    _ConfigPlatformReuse = false;
                    break;

                case "PlatformConfig":
                    // Copied again, so DataService never shares the config's instance.
                    DataService.PlatformConfig = ConfigService.Config.PlatformConfig.Copy();
                    break;

                case "AutoExportPath":
                    // ExportService is null after Unlink.
                    if (ExportService != null)
                    {
                        ExportService.ExportFolder = ConfigService.Config.AutoExportPath;
                    }
                    break;

                case "SelectedSequenceDefns":
                    UpdateContextSequences();
                    break;
            }
        }

        /// <summary>
        /// Any change in the provider enablers also forces a start without reuse.
        /// </summary>
        private void ProviderEnablers_Changed(object sender, ProviderEnablerCollectionChangedEventArgs e) => _ConfigPlatformReuse = false;

        /// <summary>
        /// Keeps per-context subscriptions and, in Shared mode, the virtual platforms in step with
        /// the context collection.
        /// </summary>
        private void Contexts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers are removed from the old items before they are added to the new ones. A
            // Replace of a context with itself therefore ends with that context subscribed once.
            // Each item is cast with as, so the collection is expected to hold Context objects
            // only.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    var context = item as Context;
                    context.Trials.PropertyChanged -= Trials_PropertyChanged;
                    context.Jumps.PropertyChanged -= Jumps_PropertyChanged;
                    context.PropertyChanged -= Context_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    var context = item as Context;
                    context.PropertyChanged += Context_PropertyChanged;
                    context.Jumps.PropertyChanged += Jumps_PropertyChanged;
                    context.Trials.PropertyChanged += Trials_PropertyChanged;
                }
            }

            // In Shared mode, additions and removals of contexts are mirrored as virtual platforms
            // at the same index and count. For example, removing 2 contexts at index 3 removes
            // virtual platforms 3 and 4. Reset removes all of them. Move and Replace leave the
            // virtual platforms unchanged.
            if (AppState.Mode == ModeTypeEnum.Shared)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        DataService.AddVirtualPlatforms(e.NewStartingIndex, e.NewItems?.Count ?? 0);
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        DataService.RemoveVirtualPlatforms(e.OldStartingIndex, e.OldItems?.Count ?? 0);
                        break;

                    case NotifyCollectionChangedAction.Reset:
                        DataService.RemoveVirtualPlatforms(0, DataService.VirtualPlatformCount);
                        break;
                }
            }

            UpdateCommand();
        }

        /// <summary>
        /// Changes to a context or to its jump and trial lists only refresh commands.
        /// </summary>
        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e) => UpdateCommand();

        private void Jumps_PropertyChanged(object sender, PropertyChangedEventArgs e) => UpdateCommand();

        private void Trials_PropertyChanged(object sender, PropertyChangedEventArgs e) => UpdateCommand();

        /// <summary>
        /// The context used by the StartExport action.
        /// </summary>
        public Context FirstContext => AppState.FirstContext;

        /// <summary>
        /// Startup sequence: the login view, the Live context page, and then state Ready, below
        /// which CanAction refuses everything but None. Then the sequence and export-path checks
        /// run. This object is registered as the disconnect check last, so disconnect prompts begin
        /// only after this setup.
        /// </summary>
        public void InitialiseUI()
        {
            NavigateService.SetView(MainViewTypeEnum.ClientLogin);
            NavigateService.MultiContextView = ContextViewTypeEnum.Live;
            AppState.State = StateTypeEnum.Ready;
            CheckOptions();
            CheckConfig();

            ClientService.CheckDisconnect = this;
        }

        /// <summary>
        /// Handles a close request. It warns instead of closing while recording, or while uploads
        /// or other operations are pending. It closes at once only when there is nothing to lose.
        /// </summary>
        public void ClosingUI()
        {
            // Closing is refused while live, while DataService is recording, or while the Starting
            // overlay is shown.
            if (AppState.IsLive || DataService.IsRecording || NavigateService.OverlayView == OverlayViewTypeEnum.Starting)
            {
                NavigateService.ShowMessage(CommandService, "Warning", "Recording Active", "Please stop recording before closing the application.", ProgressState.Cancel);
            }
            else
            {
                // Messages of the pending items, such as the unsaved-panel entry from
                // _UpdatePending.
                var pendingItems = ClientPendingService.PendingItems.Select(r => r.Message).ToArray();
                var hasPending = pendingItems.Length != 0;
                var singlePending = pendingItems.Length == 1;

                if (ClientService.IsUploadPending)
                {
                    // Empty when nothing is pending, a single item in a one-operation sentence, or
                    // every item on its own line.
                    var pendingDesc = hasPending ?
                                      singlePending ?
                                                      $"\n\nThere is also one operation pending, whose data will be lost if you do not cancel:\n{pendingItems[0]}" :
                                                      $"\n\nThere are also operations pending, whose data will be lost if you do not cancel:\n{string.Join("\n", pendingItems)}" :
                                      "";

                    // Go Online is offered only when the client can change online mode and is
                    // currently offline.
                    if (ClientService.IsOnlineModeChangeable && ClientService.IsOfflineMode)
                    {
                        NavigateService.ShowMessage(new MessageContext("Warning", "Close - Uploads Pending", $"LorreTra Jump has made changes that need uploading to the cloud.\n\nClick 'Close' to close the application without uploading, 'Go Online' to connect to the cloud for uploading, or 'Cancel' to keep the application open without going online.\n\nNote that any pending uploads will be resumed when the application is next online.{pendingDesc}", ProgressState.Cancel, new MessageContextButton("Close", CommandService.ActionCloseReadyCommand, MessageContextButtonTypeEnum.Remove), new MessageContextButton("Go Online", CommandService.ActionOnlineCommand, MessageContextButtonTypeEnum.Primary), new MessageContextButton("Cancel", CommandService.ActionCancelCommand)), "CloseUploadsPending");
                    }
                    else
                    {
                        NavigateService.ShowMessage(new MessageContext("Warning", "Close - Uploads Pending", $"LorreTra Jump has made changes that need uploading to the cloud.\n\nClick 'Close' to close the application without waiting for the pending uploads to complete, or 'Cancel' to keep the application open.\n\nThe application will close automatically once all uploads have completed successfully.\n\nNote that any pending uploads will be resumed when the application is next online.{pendingDesc}", ProgressState.Cancel, new MessageContextButton("Close", CommandService.ActionCloseReadyCommand, MessageContextButtonTypeEnum.Remove), new MessageContextButton("Cancel", CommandService.ActionCancelCommand)), "CloseUploadsPending");
                    }
                }
                else if (hasPending)
                {
                    // This warning reuses the id "CloseUploadsPending". Its Close button leads to
                    // CloseReady, which calls _CloseUI.
                    NavigateService.ShowMessage(new MessageContext("Warning", $"Close - Operation{(singlePending ? "" : "s")} Pending", $"LorreTra Jump has {(singlePending ? "one operation" : "operations")} pending:\n{string.Join("\n", pendingItems)}\n\nClick 'Close' to close the application, or 'Cancel' to keep the application open.\n\nPending data will be lost if the application is closed.", ProgressState.Cancel, new MessageContextButton("Close", CommandService.ActionCloseReadyCommand, MessageContextButtonTypeEnum.Remove), new MessageContextButton("Cancel", CommandService.ActionCancelCommand)), "CloseUploadsPending");
                }
                else
                {
                    _CloseUI();
                }
            }
        }

        /// <summary>
        /// Closes the application session. Setting IsClosing marks the close. Clearing
        /// CheckDisconnect first stops the disconnect from asking again through CheckDisconnect.
        /// Unlink may run during the await and null NavigateService, so it is checked before the
        /// views are cleared.
        /// </summary>
        private async void _CloseUI()
        {
            AppStateService.IsClosing = true;

            ClientService.CheckDisconnect = null;
            await ClientService.Disconnect(false);
            if (NavigateService == null)
            {
                return;
            }

            NavigateService.Clear();
            NavigateService.MultiContextView = ContextViewTypeEnum.None;
        }

        /// <summary>
        /// Decides whether a disconnect, logout or location change may go ahead. The answer comes
        /// back as a task. It is true at once when nothing would be lost. Otherwise it completes
        /// only when the user presses one of the buttons on the shown message.
        /// </summary>
        public Task<bool> CheckDisconnect(ClientDisconnectReason reason, ClientLocation location)
        {
            if (ClientService == null || NavigateService == null)
            {
                return FromBool(true);
            }

            // With no location given, the current client location is checked.
            if (location == null)
            {
                location = ClientService.CurrentLocation;
            }

            // fullRefill means the location is set to refill-sync and the reason is not a
            // disconnect. That is the delete-and-refill case of the local database. cached covers
            // uploads pending for the service, locationCached those for the target location.
            // locationActive means the target is the same team as the connected location.
            var fullRefill = location?.IsRefillSync == true && !reason.IsDisconnect();
            var cached = ClientService.IsUploadPending;
            var locationCached = location?.GetIsUploadPending() == true;
            var locationActive = ClientLocation.TeamEquals(location, ClientService.ConnectLocation);

            var pendingItems = ClientPendingService.PendingItems.Select(r => r.Message).ToArray();
            var hasPending = pendingItems.Length != 0;
            var singlePending = pendingItems.Length == 1;

            if (!fullRefill)
            {
                // Without a refill, and with no pending operations, the request proceeds when
                // nothing is cached, when the reason is Logout or None, or when it goes online to
                // the active team. For example, a logout with uploads queued but no pending items
                // is not questioned.
                if ((!hasPending && (!(locationCached || cached) || reason == ClientDisconnectReason.Logout || reason == ClientDisconnectReason.None || (locationActive && reason.IsOnline()))))
                {
                    return FromBool(true);
                }
            }

            // The reason's text is both the title prefix and the confirm button label.
            var resultTitle = reason.ToValueString("");
            var pendingText = hasPending ?
                              singlePending ?
                                              $"\n\nThere is also one operation pending, whose data will be lost if you continue:\n{pendingItems[0]}" :
                                              $"\n\nThere are also operations pending, whose data will be lost if you continue:\n{string.Join("\n", pendingItems)}" :
                              "";

            string type, title, message;

            // Cases are tried in order. Uploads pending for the service, or an active running or
            // starting connection with no pending items, come first. Uploads cached for another
            // location come next when not going online, then pending operations only. A refill is
            // a warning when uploads would be erased, and otherwise a question.
            if (!fullRefill)
            {
                type = "Warning";
                if (cached || (locationActive && !hasPending && (ClientService.CurrentState.IsRunning() || ClientService.CurrentState.IsStarting())))
                {
                    title = $"{resultTitle} - Uploads Pending";
                    message = $"LorreTra Jump has made changes that need uploading to the cloud.\n\nClick '{resultTitle}' to continue without uploading, or you may cancel the operation.\n\nNote that any pending uploads will be resumed when the application next connects{(locationActive ? "" : " to the previously specified location")}.{pendingText}";
                }
                else if (locationCached && !reason.IsOnline())
                {
                    title = $"{resultTitle} - Uploads Pending";
                    message = $"LorreTra Jump has made changes to the specified location that need uploading to the cloud.\n\nClick '{resultTitle}' to continue without uploading, or you may cancel the operation.\n\nNote that any pending uploads will be resumed when the application next connects to the specified location.{pendingText}";
                }
                else if (hasPending)
                {
                    title = $"{resultTitle} - Operation{(singlePending ? "" : "s")} Pending";
                    message = $"LorreTra Jump has {(singlePending ? "one operation" : "operations")} pending:\n{string.Join("\n", pendingItems)}\n\nClick '{resultTitle}' to continue, or you may cancel the operation.\n\nPending data will be lost if you continue.";
                }
                else
                {
                    return FromBool(true);
                }
            }
            else if (locationCached || (locationActive && cached))
            {
                type = "Warning";
                title = "Delete Local Database - Uploads Pending";
                message = $"LorreTra Jump has made changes that need uploading to the cloud, but you have chosen to delete and refill the local database.\n\nClick '{resultTitle}' to continue with the deletion, or you may cancel the operation.\n\nAll pending uploads will be ERASED PERMANENTLY if you do not cancel.{pendingText}";
            }
            else
            {
                type = "Question";
                title = "Delete Local Database";
                message = $"Are you sure that you want to delete the local database, used for offline storage?\n\nClick '{resultTitle}' to continue with the deletion, or you may cancel the operation.\n\nNote that a refill will take some time for the local database to be fully synchronised with the cloud data.{pendingText}";
            }

            // The task is created cold and is started only inside complete, after res holds the
            // user's choice. Until a button is pressed, whoever awaits the returned task keeps
            // waiting. Confirming also clears every pending item, since the message warns that
            // their data is lost.
            var res = true;
            var task = new Task<bool>(() => res);
            Action<bool> complete = (r) =>
            {
                NavigateService.OverlayViewModel = null;
                res = r;
                if (res)
                {
                    ClientPendingService.ClearPendingItems();
                }
                task.Start();
            };

            // Shown with the id "CheckDisconnect". Both buttons close the overlay through complete
            // before the task completes.
            NavigateService.ShowMessage(new MessageContext(type, title, message, ProgressState.Cancel, new MessageContextButton(resultTitle, new RelayCommand(() => complete.Invoke(true)), MessageContextButtonTypeEnum.Remove), new MessageContextButton("Cancel", new RelayCommand(() => complete.Invoke(false)))), "CheckDisconnect");
            return task;
        }

        /// <summary>
        /// Once a disconnect has been accepted, the login view is shown, unless the user is already
        /// on it or on the Client config page.
        /// </summary>
        private void ClientService_DisconnectAccepted(object sender, ClientDisconnectAcceptedEventArgs e)
        {
            if (NavigateService.MainView == MainViewTypeEnum.ClientLogin || NavigateService.MainView == MainViewTypeEnum.Config && NavigateService.ConfigView == ConfigViewTypeEnum.Client)
            {
                return;
            }
            NavigateService?.SetView(MainViewTypeEnum.ClientLogin);
        }

        /// <summary>
        /// Startup check of the test detection settings. More than one distinct sequence gives the
        /// Multi Detection question. A single sequence that is not None gives a question naming it.
        /// Reset clears the selected sequences and closes the overlay. Both messages use the id
        /// "CheckOptions", which the live-view and connection handlers look for so they keep the
        /// message shown.
        /// </summary>
        private void CheckOptions()
        {
            var count = ConfigService.DistinctSequenceCount;
            if (count > 1)
            {
                NavigateService.ShowMessage(new MessageContext("Question", "Multi Detection", $"LorreTra Jump is currently configured to detect {count} test sequences.\n\nClick 'Reset' to set the test detection options back to automatic, or 'Ok' to continue unchanged.", ProgressState.Cancel, new MessageContextButton("Reset", new RelayCommand(() =>
                { ConfigService.Config.ClearSelectedSequences(); NavigateService.OverlayViewModel = null; }), MessageContextButtonTypeEnum.Remove), new MessageContextButton("Ok", CommandService.ActionCancelCommand)), "CheckOptions");
                return;
            }

            var sequence = ConfigService.SingleSequenceDefn;
            if (sequence == null || sequence.IsNone)
            {
                return;
            }

            // The test noun follows the sequence: a single one reads "tests" and others read "test
            // sequences".
            NavigateService.ShowMessage(new MessageContext("Question", $"{sequence.Name} Detection", $"LorreTra Jump is currently configured to detect '{sequence.Name}' test{(sequence.IsSingle ? "s" : " sequences")}.\n\nClick 'Reset' to set the test detection options back to automatic, or 'Ok' to continue unchanged.", ProgressState.Cancel, new MessageContextButton("Reset", new RelayCommand(() =>
            { ConfigService.Config.ClearSelectedSequences(); NavigateService.OverlayViewModel = null; }), MessageContextButtonTypeEnum.Remove), new MessageContextButton("Ok", CommandService.ActionCancelCommand)), "CheckOptions");
        }

        /// <summary>
        /// Returns true when the auto-export path is valid. Otherwise it returns false, and outside
        /// the Config view it shows a warning whose Settings button opens Config. The config page
        /// is set to Platform first, so Config opens on that page.
        /// </summary>
        private bool CheckConfig()
        {
            if (ConfigService.IsAutoExportPathValid)
            {
                return true;
            }

            if (NavigateService.MainView == MainViewTypeEnum.Config)
            {
                return false;
            }

            NavigateService.ShowMessage(new MessageContext("Warning", Resources.WINDOW_TITLE_NO_AUTOEXPORT_FOLDER, Resources.MESSAGE_NO_AUTOEXPORT_FOLDER, ProgressState.Cancel, new MessageContextButton("Settings", CommandService.ActionConfigCommand)));
            NavigateService.ConfigView = ConfigViewTypeEnum.Platform;
            return false;
        }

        /// <summary>
        /// Merges the info of the physical platforms a context recorded from. With none recorded,
        /// it falls back to the platform at the context's own index. With one, that platform's info
        /// is used. With several, the types and outputs are OR-ed together and the text fields
        /// joined. Example: names "A","A", serials "1","2" give name "A" and serials "1, 2". Names
        /// and sources are de-duplicated, serials are not.
        /// </summary>
        private PlatformInfo GetPlatformInfo(Context context)
        {
            if (context == null)
            {
                return null;
            }

            var infos = context.RecordedPlatformIndexes.Select(i => DataService.GetPlatformInfo(i, true)).Where(i => i != null).ToList();
            if (infos.Count == 0)
            {
                return DataService.GetPlatformInfo(context.Index, false);
            }

            if (infos.Count == 1)
            {
                return infos[0];
            }

            var type = RecordingType.None;
            var output = RecordingOutput.None;
            foreach (var value in infos)
            {
                type |= value.PlatformType;
                output |= value.PlatformOutput;
            }
            return new PlatformInfo(string.Join(", ", infos.Where(info => !info.Name.IsEmptyOrWhiteSpace()).Select(info => info.Name).Distinct()), string.Join(", ", infos.Where(info => !info.SerialNumber.IsEmptyOrWhiteSpace()).Select(info => info.SerialNumber)), string.Join(", ", infos.Where(info => !info.DataSource.IsEmptyOrWhiteSpace()).Select(info => info.DataSource).Distinct()), type, output);
        }

        /// <summary>
        /// Writes one context's recording and the given jumps to a CSV file through the exporter.
        /// The athlete's source id, the sampling frequency, the data source, the current zero and
        /// the accepted weight go with it. Errors are traced. ExportException is rethrown
        /// unchanged, and any other exception is wrapped in one with "Export error - " and the
        /// original message.
        /// </summary>
        private RecordingFile _ExportContext(string filePath, Context context, List<Jump> jumps)
        {
            try
            {
                if (context == null)
                {
                    throw new Exception("Invalid context");
                }

                var source = DataService.PointSource;
                if (source is null)
                {
                    throw new Exception("Invalid data source");
                }

                var info = GetPlatformInfo(context);
                return ExportService.ExportRecording(filePath, null, context.Recording, jumps, context.Athlete?.SourceId ?? default, source?.SamplingFrequency ?? 0, info?.DataSource, null, info?.CurrentZero, context.AcceptedWeight);
            }
            catch (ExportException e)
            {
                Trace.TraceError($"Export exception - {e.DetailedMessage()}");
                throw;
            }
            catch (Exception e)
            {
                Trace.TraceError($"Export exception - {e.DetailedMessage()}");
                throw new ExportException($"Export error - {e.Message}", e);
            }
        }

        /// <summary>
        /// Builds a save group from each context and saves them together. Contexts that
        /// _GetSaveJumpContext rejects yield null.
        /// </summary>
        private Task<bool> SaveAll()
        {
            var saveJumpGroups = new List<ClientSaveJumpGroup>();

            foreach (var context in AppState.Contexts)
            {
                saveJumpGroups.AddCheck(_GetSaveJumpContext(context));
            }

            return _SaveJumps(saveJumpGroups);
        }

        /// <summary>
        /// Saves a single context through the same path as SaveAll.
        /// </summary>
        private Task<bool> SaveContext(Context context)
        {
            var sts = new List<ClientSaveJumpGroup>();
            sts.AddCheck(_GetSaveJumpContext(context));
            return _SaveJumps(sts);
        }

        /// <summary>
        /// Turns a context into a save group, or returns null when there is nothing to save. That
        /// is the case for a null context, one already saved or saving, one with no athlete, no
        /// saveable jumps, or no recording.
        /// </summary>
        private ClientSaveJumpGroup _GetSaveJumpContext(Context context)
        {
            if (context == null)
            {
                return null;
            }

            if (context.IsSaved || context.IsSaving)
            {
                return null;
            }

            if (context.Athlete == null)
            {
                return null;
            }

            // Each saveable jump is copied, and only its selected trials are appended and
            // renumbered. A copy with no selected trials is still kept when it names an athlete.
            var jumps = new List<Jump>();
            foreach (var js in context.Jumps)
            {
                if (!js.IsSaveable)
                {
                    continue;
                }

                var jump = js.ItemData.DuplicateJump(false);
                foreach (var ts in js.Trials)
                {
                    if (ts.IsSelected)
                    {
                        jump.Trials.Add(ts.ItemData);
                    }
                }
                jump.RenumberTrials();
                if (jump.Trials.Count == 0 && jump.Athlete == null)
                {
                    continue;
                }

                jumps.Add(jump);
            }
            if (jumps.Count == 0)
            {
                return null;
            }

            // A full copy with its embedded links; it keeps the live recording's id, which the
            // jumps' recording links refer to.
            var recording = context.Recording?.CopyRecord(EntityParts.All | EntityPart.Embedded);
            if (recording == null)
            {
                return null;
            }

            // The recording copy records the merged platform source, type and output. Missing info
            // leaves None for both type and output.
            var info = GetPlatformInfo(context);
            recording.DataSource = info?.DataSource;
            recording.RecordingType = info?.PlatformType ?? RecordingType.None;
            recording.RecordingOutput = info?.PlatformOutput ?? RecordingOutput.None;

            // The group reference is the context's index as text. _SaveGroupToContext parses it
            // back after the save.
            return new ClientSaveJumpGroup(context.Index.ToString(), recording, jumps, info?.CurrentZero, context.AcceptedWeight);
        }

        /// <summary>
        /// Maps a group reference back to its context. Text that doesn't parse, or any exception
        /// from the lookup, gives null.
        /// </summary>
        private Context _SaveGroupToContext(string groupRef)
        {
            try
            {
                var index = int.Parse(groupRef);
                return AppState.GetContext(index);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the groups with progress, records the saved athletes, settles the saving flags and
        /// reports the result. It returns true only when no group failed. An empty list shows an
        /// error and returns false.
        /// </summary>
        private async Task<bool> _SaveJumps(List<ClientSaveJumpGroup> groups)
        {
            if (groups.Count == 0)
            {
                NavigateService.ShowMessage(CommandService, "Error", "Save Failed", "No tests selected for saving", ProgressState.Error);
                return false;
            }

            // SetLiveViewModel is the progress's follow-on action, returning to the live view.
            var progress = NavigateService.ShowProgress(CommandService, "Saving Tests", $"Saving tests for {groups.Count} platform{(groups.Count == 1 ? "" : "s")}", SetLiveViewModel);
            // Groups whose reference doesn't resolve to a context are dropped. The rest are
            // flagged as saving for the length of the call.
            var contexts = groups.Select(group => Tuple.Create(group.GroupRef, _SaveGroupToContext(group.GroupRef))).Where(v => v.Item2 != null).ToDictionaryDistinct(kv => kv.Item1, kv => kv.Item2);
            foreach (var kv in contexts)
            {
                kv.Value.IsSaving = true;
            }

            var result = await ClientService.SaveJumps(new ClientSaveJumpInput(groups, ExportService), progress);
            // If any context has lost its saving flag during the await because it was reset
            // elsewhere, this call leaves the flags and the state as they are.
            var cleared = contexts.Any(kv => !kv.Value.IsSaving);
            foreach (var groupResult in result.Groups)
            {
                // Failed groups and contexts no longer saving are skipped. Each remaining context
                // records the athlete the save assigned, fetched by id.
                if (groupResult.IsError)
                {
                    continue;
                }

                var context = contexts.FindValue(groupResult.GroupRef);
                if (context == null || !context.IsSaving)
                {
                    continue;
                }

                context.SavedAthlete = await ClientService.Athletes.GetByIdAsync(groupResult.AthleteId, RegisterType.Basic);
            }
            if (!cleared)
            {
                foreach (var kv in contexts)
                {
                    kv.Value.IsSaving = false;
                }
                // The state becomes Saved only when everything is saved and AppState is still
                // saveable.
                if (AppState.IsFullySaved && AppState.IsSaveable)
                {
                    AppState.State = StateTypeEnum.Saved;
                }
            }
            NavigateService.ShowMessage(CommandService, result.Type, result.Title, result.FullMessage, result.Result.ToState());
            // The cache is flushed when at least one group succeeded. For example, 1 failure out
            // of 3 still flushes, but this call returns false.
            if (result.GroupFailed < result.GroupCount)
            {
                CacheService.Flush();
            }

            return result.GroupFailed == 0;
        }

        /// <summary>
        /// A new non-null point source starts a fresh data set, so the existing app data is
        /// cleared.
        /// </summary>
        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateCommand();

            switch (e.PropertyName)
            {
                case "PointSource":
                    if (DataService.PointSource != null)
                    {
                        AppState.ClearData();
                    }
                    break;
            }
        }

        /// <summary>
        /// The recording started on a platform is attached to the context at that index. Platforms
        /// without a context are ignored.
        /// </summary>
        private void DataService_RecordingStarted(object sender, DataServiceRecordingEventArgs e)
        {
            var context = AppState.GetContext(e.PlatformRecording.PlatformIdx);
            if (context == null)
            {
                return;
            }

            context.Recording = e.PlatformRecording.Recording;
        }

        /// <summary>
        /// Sampling actions are appended to the matching context and timed under
        /// "Context-AppendAction".
        /// </summary>
        private void DataService_SamplingAction(object sender, MuxedSamplingActionEventArgs e)
        {
            var context = AppState.GetContext(e.PlatformIdx);
            if (context == null)
            {
                return;
            }

            using (TimerStats.Monitor("Context-AppendAction"))
            {
                context.AppendAction(e.Action);
            }
        }

        /// <summary>
        /// The physical platform index is recorded before the points are appended. GetPlatformInfo
        /// later uses these indexes to describe where the recording came from.
        /// </summary>
        private void DataService_PointsReceived(object sender, DataServicePointsReceivedEventArgs e)
        {
            var context = AppState.GetContext(e.PlatformIdx);
            if (context == null)
            {
                return;
            }

            context.AddRecordedPlatform(e.PhysicalPlatformIdx);
            using (TimerStats.Monitor("Context-AppendLiveData"))
            {
                context.AppendLiveData(e.LivePoints);
            }
        }

        /// <summary>
        /// Hands the raw points and recording file to their context. With no context, the points
        /// are cleared and a temporary file is deleted, so neither is left behind.
        /// </summary>
        private void DataService_RawBuffer(object sender, DataServiceRawBufferEventArgs e)
        {
            var context = AppState.GetContext(e.PlatformIdx);
            if (context == null)
            {
                e.DataPoints?.Clear();
                e.RecordingFile?.DeleteIfTemporary();
                return;
            }

            context.RawData = e.DataPoints;
            context.RecordingFile = e.RecordingFile;
        }

        /// <summary>
        /// Maps DataService lifecycle actions onto the app's Activity and State. Paused and
        /// Unpaused change nothing here, because the Pause action sets the state itself.
        /// </summary>
        private void DataService_Action(object sender, DataServiceActionEventArgs e)
        {
            switch (e.Action)
            {
                case DataServiceActionEnum.Initialising:
                    // Initialising starts from empty data.
                    AppState.ClearData();
                    AppState.Activity = ActivityTypeEnum.Initialising;
                    break;

                case DataServiceActionEnum.Initialised:
                    AppState.Activity = ActivityTypeEnum.Initialised;
                    break;

                case DataServiceActionEnum.Zeroing:
                    AppState.Activity = ActivityTypeEnum.Zeroing;
                    break;

                case DataServiceActionEnum.Zeroed:
                    AppState.Activity = ActivityTypeEnum.Zeroed;
                    break;

                case DataServiceActionEnum.Started:
                    AppState.ClearData();
                    // Monitor starts as Monitoring, File as Loading, and any other platform type
                    // as Starting. Only Monitor gets the Monitoring state; every other type
                    // becomes Active. The live view is then shown.
                    AppState.Activity = e.PlatformType == DataServicePlatformEnum.Monitor ? ActivityTypeEnum.Monitoring : e.PlatformType == DataServicePlatformEnum.File ? ActivityTypeEnum.Loading : ActivityTypeEnum.Starting;
                    AppState.State = e.PlatformType == DataServicePlatformEnum.Monitor ? StateTypeEnum.Monitoring : StateTypeEnum.Active;
                    SetLiveViewModel();
                    break;

                case DataServiceActionEnum.FirstData:
                    // Only a Platform start still in Starting moves to Running on its first data.
                    if (e.PlatformType == DataServicePlatformEnum.Platform && AppState.Activity == ActivityTypeEnum.Starting)
                    {
                        AppState.Activity = ActivityTypeEnum.Running;
                    }
                    break;

                case DataServiceActionEnum.Stopped:
                    // Only a Monitor stop is handled here. Other platform types finish through
                    // Completed.
                    if (e.PlatformType == DataServicePlatformEnum.Monitor)
                    {
                        AppState.Activity = ActivityTypeEnum.Stopped;
                        // The state becomes Results when any trial exists, and Ready otherwise.
                        AppState.State = AppState.TrialCount > 0 ? StateTypeEnum.Results : StateTypeEnum.Ready;
                        Completed();
                    }
                    break;

                case DataServiceActionEnum.Completed:
                    AppState.Activity = ActivityTypeEnum.Completed;
                    AppState.State = AppState.TrialCount > 0 ? StateTypeEnum.Results : StateTypeEnum.Ready;
                    // The platform is released after completion only when the config asks for it.
                    if (ConfigService.Config.PlatformRelease)
                    {
                        DataService.Release();
                    }
                    Completed();
                    break;

                case DataServiceActionEnum.Paused:
                case DataServiceActionEnum.Unpaused:
                    break;
            }
        }

        /// <summary>
        /// Any platform error marks the activity Failed and shows an error message.
        /// </summary>
        private void DataService_PlatformError(object sender, DataServicePlatformErrorEventArgs e)
        {
            AppState.Activity = ActivityTypeEnum.Failed;
            ShowPlatformError(e.PlatformType, e.SamplingError.ErrorException);
        }

        /// <summary>
        /// Adds or updates the jump and trial views for a detected jump. IsUpdateTrial stays true
        /// while the views change.
        /// </summary>
        private void DataService_JumpDetected(object sender, DataServiceJumpEventArgs e)
        {
            var jump = e.PlatformRecordingJump?.Jump;
            // A null jump only matters when monitored. It clears the data and both athlete
            // selections, and otherwise it is ignored.
            if (jump == null)
            {
                if (!e.Monitored)
                {
                    return;
                }

                AppState.ClearData();
                AthleteSelectService.SelectedAthlete = null;
                AppState.SetAthlete(null);
                return;
            }
            var context = AppState.GetContext(e.PlatformRecordingJump.PlatformIdx);
            if (context == null)
            {
                return;
            }

            // The jump is linked to the context's recording through an entity link.
            context.Recording = e.PlatformRecordingJump.Recording;
            jump.Recording = context.Recording?.GetEntityLink();
            context.IsUpdateTrial = true;

            // DisposeAction resets IsUpdateTrial when the block ends, even if an exception leaves
            // it.
            using (new DisposeAction(() => context.IsUpdateTrial = false))
            {
                // For a monitored jump, the context takes the jump's athlete and attributes. A new
                // jump view is appended, and its trials are added to the context's trial and graph
                // lists.
                if (e.Monitored)
                {
                    context.Athlete = jump.Athlete?.GetRecord(EntityPart.Embedded, RegisterType.Basic);
                    context.MergeAttributes(jump);
                    var item = new JumpSelect(context.Index, jump, ConfigService.Config.Dashboard.FindJumpType(e.PlatformRecordingJump.Jump.JumpTypeId));
                    context.Jumps.Add(item);
                    foreach (var trialItem in item.Trials)
                    {
                        context.Trials.Add(trialItem);
                        context.GraphTrials.Add(new TrialJump(trialItem.ItemData, trialItem.Jump));
                    }
                }
                else
                {
                    // DuplicateTrials appends the jump's trials and returns how many held trials
                    // it replaced (same start; 0 for a new jump). When any trial was added, the
                    // last that many views are removed, then views rebuilt from index
                    // oldTrialCount - trials, e.g. old 5 and 2 replaced → views for indices 3 up
                    // to the new count.
                    var jumpItem = context.GetJumpSelect(jump);
                    var localJump = jumpItem.ItemData;
                    var oldTrialCount = localJump.Trials.Count;
                    var trials = jump.DuplicateTrials(localJump, false, false, replaceDuplicateTrialStarts: true);
                    if (localJump.Trials.Count > oldTrialCount - trials)
                    {
                        var rtypeValue = ConfigService.Config.Dashboard.FindJumpType(jump.JumpTypeId);
                        // The trial views to remove are copied with ToList before any removal,
                        // since the collections change while they are removed. Reverse removes
                        // them from the end first. With no replaced trials, Skip leaves nothing to
                        // remove.
                        foreach (var rtrial in (trials < jumpItem.Trials.Count ? jumpItem.Trials.Skip(jumpItem.Trials.Count - trials) : jumpItem.Trials).Reverse().ToList())
                        {
                            jumpItem.Trials.Remove(rtrial);
                            context.Trials.Remove(rtrial);
                            context.GraphTrials.RemoveWhere(tj => tj.Item == rtrial.ItemData);
                        }
                        var count = localJump.Trials.Count;
                        for (var index = oldTrialCount - trials; index < count; index++)
                        {
                            var item = new TrialSelect(index, context.Index, localJump.Trials[index], localJump, rtypeValue);
                            jumpItem.Trials.Add(item);
                            context.Trials.Add(item);
                            context.GraphTrials.Add(new TrialJump(item.ItemData, item.Jump));
                        }
                    }
                }
            }

            // The newest trial in the context becomes the selection.
            context.SelectedTrial = context.Trials.LastItem();
        }

        /// <summary>
        /// Weight results are applied to the matching context, and platforms without a context are
        /// ignored.
        /// </summary>
        private void DataService_WeightUpdate(object sender, DataServiceWeightResultEventArgs e)
        {
            var context = AppState.GetContext(e.PlatformIdx);
            if (context == null)
            {
                return;
            }

            context.UpdateWeightResult(e.Result);
        }

        /// <summary>
        /// Builds the error text from the platform type, for example Platform gives "Unable to
        /// complete the platform operation". The exception's composite message is appended when
        /// there is one. The Bluetooth signal note is added when any mapped platform connects over
        /// Bluetooth.
        /// </summary>
        private void ShowPlatformError(DataServicePlatformEnum platformType, Exception exception)
        {
            var message = $"Unable to complete the {platformType.ToString().ToLower()} operation";
            if (exception != null)
            {
                message += $"\r\n\r\n{exception.CompositeMessage()}";
            }
            if (DataService.MappedPlatforms.Any(p => p.ConnectionType == ConnectionType.Bluetooth))
            {
                message += $"\r\n\r\n{Resources.MESSAGE_BLUETOOTH_SIGNAL_NOTE}";
            }
            NavigateService.ShowMessage(CommandService, "Error", $"{platformType} Operation Failed", message, ProgressState.Error);
        }

        /// <summary>
        /// Re-selects trials once a recording or monitor run ends.
        /// </summary>
        private void Completed() => AppState.ReSelectTrials();

        /// <summary>
        /// Replaces one trial with the single trial of jump, moving it to that jump's view when the
        /// types differ. A jump without exactly one trial is ignored. The context is then marked
        /// for redetection.
        /// </summary>
        private void ModifyTrial(TrialSelect oldTrialSel, Jump jump)
        {
            var oldTrial = oldTrialSel?.ItemData;
            if (oldTrial == null || jump == null || jump.Trials.Count != 1)
            {
                return;
            }
            var context = AppState.GetContext(oldTrialSel.PlatformIdx);
            if (context == null)
            {
                return;
            }

            // The selection is cleared before the views change. The old position is kept so the
            // new trial can take the same place in the context list.
            context.SelectedTrial = null;
            var index = context.Trials.IndexOf(oldTrialSel);
            context.Trials.Remove(oldTrialSel);
            context.GraphTrials.RemoveWhere(tj => tj.Id == oldTrial.Id);

            // If the old trial was the last one in its jump view, the whole view is removed.
            // Otherwise only that trial is taken out of the jump data and the view.
            var sJumpSel = context.FindJumpSelect(oldTrialSel.Jump);
            if (sJumpSel != null)
            {
                if (sJumpSel.Trials.Count == 1)
                {
                    context.Jumps.Remove(sJumpSel);
                    sJumpSel = null;
                }
                else
                {
                    sJumpSel.ItemData.RemoveTrial(oldTrial.Id);
                    sJumpSel.Trials.Remove(oldTrialSel);
                }
            }

            // The jump view for the new jump is obtained here, then its trials are added.
            var jumpSel = context.GetJumpSelect(jump);

            var localJump = jumpSel.ItemData;
            // DuplicateTrials appends the new trial at the end. Sorting then moves it, and its
            // sorted index decides where its view is inserted.
            jump.DuplicateTrials(localJump, false, false);
            var newTrial = localJump.Trials.LastItem();
            localJump.SortTrials();
            var nindex = localJump.Trials.IndexOf(newTrial);

            var newTrialSel = new TrialSelect(nindex, context.Index, newTrial, localJump, ConfigService.Config.Dashboard.FindJumpType(localJump.JumpTypeId));
            jumpSel.Trials.Insert(nindex, newTrialSel);

            // Trial indexes in both jump views are renumbered from 0, so they match their
            // positions. For example, views 0,1,2 with the middle one removed become 0,1. sJumpSel
            // is null when its view was removed.
            var trialIdx = -1;
            sJumpSel?.Trials.ForEach(trial => trial.TrialIdx = ++trialIdx);
            trialIdx = -1;
            jumpSel.Trials.ForEach(trial => trial.TrialIdx = ++trialIdx);

            // An old trial missing from the context list yields index -1, and the new view is
            // appended instead.
            if (index < 0)
            {
                context.Trials.Add(newTrialSel);
            }
            else
            {
                context.Trials.Insert(index, newTrialSel);
            }

            context.GraphTrials.Add(new TrialJump(newTrial, localJump));
            context.SelectedTrial = newTrialSel;
            context.IsRedetect = true;
        }

        /// <summary>
        /// Removes one trial view and its data, then selects a neighbour and marks the context for
        /// redetection.
        /// </summary>
        private void DeleteTrial(TrialSelect trialSel)
        {
            var trial = trialSel?.ItemData;
            if (trial == null)
            {
                return;
            }
            var context = AppState.GetContext(trialSel.PlatformIdx);
            if (context == null)
            {
                return;
            }

            context.SelectedTrial = null;
            var index = context.Trials.IndexOf(trialSel);
            context.Trials.Remove(trialSel);
            context.GraphTrials.RemoveWhere(tj => tj.Id == trial.Id);

            // The jump view is found by jump type id, not by the trial's jump reference. If the
            // trial was the last in that view, the whole view is removed.
            var jumpSel = context.Jumps.FirstOrDefault(js => js.ItemData.JumpTypeId == trialSel.Jump.JumpTypeId);
            if (jumpSel != null)
            {
                if (jumpSel.Trials.Count == 1)
                {
                    context.Jumps.Remove(jumpSel);
                    jumpSel = null;
                }
                else
                {
                    jumpSel.ItemData.RemoveTrial(trial.Id);
                    jumpSel.Trials.Remove(trialSel);
                }
            }

            var trialIdx = -1;
            jumpSel?.Trials.ForEach(t => t.TrialIdx = ++trialIdx);

            // The selection moves to the trial now at the removed position. If there is none, the
            // one before it is tried, then the first trial. For example, removing the last of 3
            // trials selects the new last one.
            context.SelectTrial(context.Trials.IndexedItem(index)?.ItemData ?? context.Trials.IndexedItem(index - 1)?.ItemData ?? context.Trials.FirstItem()?.ItemData, true);
            context.IsRedetect = true;
        }

        /// <summary>
        /// Redetects trials for the given contexts that are flagged IsRedetect and skips the rest.
        /// Null or empty input returns at once.
        /// </summary>
        private async Task _RedetectContexts(IList<Context> contexts)
        {
            if (contexts == null || contexts.Count == 0)
            {
                return;
            }

            var acontexts = contexts.Where(context => context != null && context.IsRedetect).ToList();
            var count = acontexts.Count;
            if (count == 0)
            {
                return;
            }

            var progress = NavigateService.ShowProgress(CommandService, "Redetecting Trials", $"Re-detecting trials for {count} recording{(count == 1 ? "" : "s")}");
            progress.Update(ProgressState.Active, count, 0, $"Clearing existing trials");
            // All flags and trials are cleared before any redetection starts. Redetection then
            // runs one context at a time, with progress from 0 up to the count; 3 contexts step 0,
            // 1, 2, 3.
            foreach (var context in acontexts)
            {
                context.IsRedetect = false;
                context.ClearTrials();
            }
            progress.Update(ProgressState.Active, count, 0, $"Redetecting trials");
            for (var index = 0; index < count; index++)
            {
                var context = acontexts[index];
                // The label names the athlete when the context has one with a non-blank name, and
                // otherwise numbers the recording.
                var contextDesc = $"{(context.IsAthlete ? ModelResources.EntityType.Athlete.Lower : ModelResources.EntityType.Recording.Lower)} {index + 1} of {count}{(context.IsAthlete && !string.IsNullOrWhiteSpace(context.Athlete.Name) ? $" - {context.Athlete.Name}" : "")}";
                progress.Update(ProgressState.Active, count, index, $"Redetecting trials for {contextDesc}");
                await DataService.Redetect(context.Index, context.Recording, context.RawData, context.AcceptedWeight);
                progress.Update(ProgressState.Active, count, index + 1, $"Redetected trials for {contextDesc}");
            }

            // Afterwards the live view returns, subject to the export-path check.
            SetLiveViewModelCheck();
        }

        private Task RedetectAll() => _RedetectContexts(AppState.Contexts);

        private Task RedetectContext(Context context) => _RedetectContexts(new List<Context> { context });

        /// <summary>
        /// True while the multi-context view shows its Save page. Navigation actions are refused
        /// there.
        /// </summary>
        private bool IsSaveView() => NavigateService.MainView == MainViewTypeEnum.MultiContext && NavigateService.MultiContextView == ContextViewTypeEnum.Save;

        /// <summary>
        /// Decides whether an action is allowed now. None is always allowed. Every other action is
        /// refused while AppState is below Ready. Parameter-driven actions also require a parameter
        /// of the right type. Unknown actions return false.
        /// </summary>
        public bool CanAction(ActionTypeEnum action, object param)
        {
            if (action == ActionTypeEnum.None)
            {
                return true;
            }

            // Depends on the enum order: states before Ready block all actions but None.
            if (AppState.State < StateTypeEnum.Ready)
            {
                return false;
            }

            switch (action)
            {
                case ActionTypeEnum.Cancel:
                    // Cancel is allowed outside the multi-context view, or when an overlay is
                    // shown there.
                    return NavigateService.MainView != MainViewTypeEnum.MultiContext || NavigateService.IsOverlayShown;

                case ActionTypeEnum.Offline:
                case ActionTypeEnum.Online:
                    return ClientService.IsAvailable;

                case ActionTypeEnum.BeginCreateAthlete:
                    return ClientService.IsAvailable && !NavigateService.IsOverlayShown && ClientService.IsCreateAthletePossiblePermission;

                case ActionTypeEnum.StartBlank:
                case ActionTypeEnum.StartBlankReady:
                case ActionTypeEnum.StartConfirm:
                case ActionTypeEnum.StartWeighing:
                    return AppState.IsReady;

                case ActionTypeEnum.Pause:
                    return AppState.IsLive && DataService.IsPauseable;

                case ActionTypeEnum.Weigh:
                    return AppState.IsLive && !DataService.IsPaused;

                case ActionTypeEnum.Stop:
                    return AppState.IsLive;

                case ActionTypeEnum.ScrollLast:
                    return AppState.IsLiveOrMonitoring;

                case ActionTypeEnum.IgnoreInactive:
                    return AppState.IsShowInactive;

                case ActionTypeEnum.Load:
                    return AppState.IsReady && AppStateService.IsExtendedMode;

                case ActionTypeEnum.BeginSave:
                    return AppState.IsSaveable;

                case ActionTypeEnum.SaveAll:
                    return AppState.IsSaveable && AppState.IsActuallySaveable;

                case ActionTypeEnum.SaveContext:
                    // Single-context saving needs a Context parameter that can really be saved.
                    return param is Context context && AppState.IsSaveable && context.IsActuallySaveable;

                case ActionTypeEnum.StartExport:
                    return FirstContext.IsExportable && AppState.IsReady;

                case ActionTypeEnum.ExportContext:
                    return param is Context;

                case ActionTypeEnum.SelectNext:
                    // Cycling needs somewhere to go. More than one context is enough, and so is a
                    // single context when none is selected yet. For example, 1 context with index
                    // 0 already selected gives false.
                    return AppState.IsLive && AppState.Mode == ModeTypeEnum.Shared && (AppState.ContextCount > 1 || (AppState.ContextCount > 0 && AppStateService.SelectedContextIndex < 0));

                case ActionTypeEnum.Clear:
                case ActionTypeEnum.ClearAll:
                case ActionTypeEnum.ClearData:
                    return IsClearable;

                case ActionTypeEnum.ClientLogin:
                    // The login actions are refused when the login view is already showing without
                    // an overlay, or on the Save page. The NoLogout and Logout variants also
                    // depend on whether the logout option is shown.
                    return !(NavigateService.MainView == MainViewTypeEnum.ClientLogin && !NavigateService.IsOverlayShown) && !IsSaveView();

                case ActionTypeEnum.ClientLoginNoLogout:
                    return !(NavigateService.MainView == MainViewTypeEnum.ClientLogin && !NavigateService.IsOverlayShown) && !IsSaveView() && !ClientService.IsLogoutShown;

                case ActionTypeEnum.ClientLogout:
                    return !(NavigateService.MainView == MainViewTypeEnum.ClientLogin && !NavigateService.IsOverlayShown) && !IsSaveView() && ClientService.IsLogoutShown;

                case ActionTypeEnum.ClientLog:
                    // These windows open only in extended mode and only when not already shown.
                    return !NavigateService.HasWindowViewModel(WindowTypeEnum.ClientLog) && AppStateService.IsExtendedMode;

                case ActionTypeEnum.Config:
                    return !(NavigateService.MainView == MainViewTypeEnum.Config && !NavigateService.IsOverlayShown) && !IsSaveView();

                case ActionTypeEnum.SingleContext:
                    return NavigateService.MainView == MainViewTypeEnum.MultiContext && param is ContextViewModel;

                case ActionTypeEnum.SingleChart:
                    return (NavigateService.MainView == MainViewTypeEnum.MultiContext || NavigateService.MainView == MainViewTypeEnum.SingleContext) && param is ChartViewModel;

                case ActionTypeEnum.SelectTrial:
                case ActionTypeEnum.UpdateTrial:
                    return param is PlatformJumpTrial;

                case ActionTypeEnum.ModifyTrial:
                    return param is Tuple<TrialSelect, Jump>;

                case ActionTypeEnum.DeleteTrial:
                    return param is TrialSelect;

                case ActionTypeEnum.CloseReady:
                    return true;

                case ActionTypeEnum.SaveSupport:
                    return true;

                case ActionTypeEnum.OpenUrl:
                    return !(param as string).IsEmptyOrWhiteSpace();

                case ActionTypeEnum.SequenceManage:
                    // Sequence management is refused in Config, while the jump options overlay is
                    // shown, or on the Save page.
                    return NavigateService.MainView != MainViewTypeEnum.Config && NavigateService.OverlayView != OverlayViewTypeEnum.JumpOptions && !IsSaveView();

                case ActionTypeEnum.RedetectAll:
                    // Redetection is refused while live or monitoring, and needs a flagged
                    // context.
                    return !AppState.IsLiveOrMonitoring && AppState.IsRedetectAny;

                case ActionTypeEnum.RedetectContext:
                    return !AppState.IsLiveOrMonitoring && param is Context rContext && rContext.IsRedetect;

                case ActionTypeEnum.Leaderboard:
                    return !NavigateService.HasWindowViewModel(WindowTypeEnum.Leaderboard) && AppStateService.IsExtendedMode && !IsSaveView();
            }

            return false;
        }

        /// <summary>
        /// Runs an action after CanAction allows it. Any shown overlay is closed first.
        /// CurrentAction holds the action while it runs. ActionPerformed is raised only when a case
        /// handled it. It returns false when refused or unhandled.
        /// </summary>
        public bool DoAction(ActionTypeEnum action, object param)
        {
            if (!CanAction(action, param))
            {
                return false;
            }

            // Remembers whether a message was showing. Cancel then only closes it instead of also
            // changing the view.
            var didMessage = NavigateService.OverlayViewModel != null;
            if (didMessage)
            {
                NavigateService.OverlayViewModel = null;
            }

            CurrentAction = action;
            Trace.TraceInformation($"Running <{action}> action{(param == null ? "" : $" with parameter '{param.ToString().CompactSpace()}'")}");
            var didSomething = true;
            switch (action)
            {
                case ActionTypeEnum.Cancel:
                    if (!didMessage)
                    {
                        // With no overlay open, Cancel goes back to the live view, subject to the
                        // export-path check.
                        SetLiveViewModelCheck();
                    }
                    break;

                case ActionTypeEnum.Offline:
                    ClientService.ChangeOnlineMode(false);
                    break;

                case ActionTypeEnum.Online:
                    ClientService.ChangeOnlineMode(true);
                    break;

                case ActionTypeEnum.BeginCreateAthlete:
                    NavigateService.OverlayViewModel = new CreateAthleteViewModel();
                    break;

                case ActionTypeEnum.StartBlank:
                case ActionTypeEnum.StartBlankReady:
                    // StartBlank with unsaved tests first asks, with StartBlankReady bound to
                    // Continue. StartBlankReady skips the question, clears the athlete selection
                    // and opens the platform check.
                    if (action == ActionTypeEnum.StartBlank && AppState.IsSaveable)
                    {
                        UnsavedMessage(CommandService.ActionStartBlankReadyCommand);
                    }
                    else
                    {
                        AthleteSelectService.SelectedAthlete = null;
                        NavigateService.OverlayViewModel = new PlatformCheckViewModel();
                    }
                    break;

                case ActionTypeEnum.StartConfirm:
                case ActionTypeEnum.StartWeighing:
                    // Starting clears the data, shows the Live page and the Starting overlay, then
                    // initialises the platforms.
                    AppState.ClearData();
                    NavigateService.MultiContextView = ContextViewTypeEnum.Live;
                    NavigateService.OverlayViewModel = new PlatformStartingViewModel();

                    // Reuse is passed as the current flag. A failed initialisation shows an error
                    // and returns the state to Ready. A success enables reuse for the next start.
                    if (!DataService.InitPlatform(ConfigService.Config.PlatformInitialiseAll, _ConfigPlatformReuse, ConfigService.Config.SamplingFrequency))
                    {
                        NavigateService.ShowMessage(CommandService, "Error", "Platform Initialisation Failure", "Failed to initialise any force platforms, please check power and connections and try again", ProgressState.Error, Resources.URL_PLATFORM_INIT_FAILURE);
                        AppState.State = StateTypeEnum.Ready;
                    }
                    else
                    {
                        _ConfigPlatformReuse = true;
                    }
                    // Shared mode starts on the first context.
                    if (AppState.Mode == ModeTypeEnum.Shared)
                    {
                        AppStateService.SelectedContextIndex = 0;
                    }

                    // Only StartWeighing asks DataService for a weight.
                    DataService.IsWeightWanted = action == ActionTypeEnum.StartWeighing;
                    DataService.Start();
                    break;

                case ActionTypeEnum.Stop:
                    DataService.Stop();
                    // After stopping, the state is Results when trials exist, and Ready otherwise.
                    AppState.State = AppState.TrialCount > 0 ? StateTypeEnum.Results : StateTypeEnum.Ready;
                    break;

                case ActionTypeEnum.Pause:
                    // Toggles pause, and the state follows: Paused while paused, Active again when
                    // resumed.
                    if (DataService.IsPauseable)
                    {
                        var pause = !DataService.IsPaused;
                        DataService.Pause(pause);
                        AppState.State = pause ? StateTypeEnum.Paused : StateTypeEnum.Active;
                    }
                    break;

                case ActionTypeEnum.Weigh:
                    // Toggles whether a weight is wanted, the opposite of whether DataService is
                    // weighing now.
                    DataService.IsWeightWanted = !DataService.IsWeighing;
                    break;

                case ActionTypeEnum.ScrollLast:
                    AppState.ScrollLast();
                    break;

                case ActionTypeEnum.IgnoreInactive:
                    AppState.IgnoreInactive();
                    break;

                // Opens a multi-file dialog for trial files. Extended loading is wanted if the
                // dialog reported it before or after opening. The athlete is cleared and the state
                // set to Ready before the files load. A load failure is reported with its
                // innermost message.
                case ActionTypeEnum.Load:
                    if (DialogService != null)
                    {
                        var wantExtended = DialogService.TestExtended();
                        if (DialogService.ShowOpenMultiFileDialog(ELTENOR.WPFLibrary.Properties.Resources.TRIAL_FILE_EXTN, ELTENOR.WPFLibrary.Properties.Resources.TRIAL_FILE_FILTER, out var fileNames))
                        {
                            if ((fileNames?.Length ?? 0) >= 1)
                            {
                                if (!wantExtended && DialogService.TestExtended())
                                {
                                    wantExtended = true;
                                }
                                AppState.SetAthlete(null);
                                AppState.State = StateTypeEnum.Ready;
                                try
                                {
                                    DataService.InitFiles(fileNames, DialogService, wantExtended);
                                }
                                catch (Exception e)
                                {
                                    NavigateService.ShowMessage(CommandService, "Error", "File Load Failed", $"Failed to load files - {e.InnermostException().Message}", ProgressState.Error);
                                }
                            }
                        }
                    }
                    break;

                case ActionTypeEnum.BeginSave:
                    // Opening the Save page triggers the Save state change in
                    // NavigateService_MultiContextViewChanged.
                    NavigateService.MultiContextView = ContextViewTypeEnum.Save;
                    SetLiveViewModel();
                    break;

                case ActionTypeEnum.SaveAll:
                    if (AppState.IsSaveable && AppState.IsActuallySaveable)
                    {
                        // The save is not awaited. _SaveJumps reports the result in its own
                        // message.
                        SaveAll();
                    }
                    break;

                case ActionTypeEnum.SaveContext:
                    if (param is Context sContext)
                    {
                        if (AppState.IsSaveable && sContext.IsActuallySaveable)
                        {
                            SaveContext(sContext);
                        }
                    }
                    break;

                case ActionTypeEnum.StartExport:
                    if (FirstContext.IsExportable && AppState.IsReady)
                    {
                        // The nested DoAction runs its own checks and raises its own
                        // ActionPerformed. It also resets CurrentAction to None before this call
                        // finishes.
                        DoAction(ActionTypeEnum.ExportContext, FirstContext);
                    }
                    break;

                case ActionTypeEnum.ExportContext:
                    if (param is Context eContext && eContext.IsExportable)
                    {
                        // The saveable jumps are exported. The file name offered comes from the
                        // athlete's name and those jumps. Nothing is written unless the save
                        // dialog returns true. Success reports the file's length in bytes.
                        var jumps = eContext.Jumps.Where(js => js != null && js.IsSaveable && js.ItemData != null).Select(js => js.ItemData).ToList();
                        var fileName = ExportService.ExportFileName(eContext.Athlete?.Name, jumps, null);
                        if (DialogService?.ShowSaveFileDialog(".csv", "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*", ref fileName, null) == true)
                        {
                            try
                            {
                                var file = _ExportContext(fileName, eContext, jumps);
                                NavigateService.ShowMessage(CommandService, "Success", "Export Succeeded", $"Exported CSV data - {fileName} - {file.Length} bytes", ProgressState.Success);
                            }
                            catch (Exception e)
                            {
                                NavigateService.ShowMessage(CommandService, "Error", "Export Failed", $"Failed to export CSV data - {e.InnermostException().Message}", ProgressState.Error);
                            }
                        }
                    }
                    break;

                case ActionTypeEnum.SelectNext:
                    if (AppState.Mode == ModeTypeEnum.Shared && AppState.ContextCount >= 1)
                    {
                        var idx = AppStateService.SelectedContextIndex;
                        // Moves to the next context and wraps around. For example, with 3
                        // contexts, index 2 goes to 0, index 0 goes to 1, and -1 (none selected)
                        // goes to 0.
                        AppStateService.SelectedContextIndex = idx < 0 || idx >= AppState.ContextCount - 1 ? 0 : idx + 1;
                    }
                    break;

                case ActionTypeEnum.Clear:
                    // Offers Clear All, which also clears athlete selections, or Clear Data, which
                    // keeps them.
                    NavigateService.ShowMessage(new MessageContext("Question", "Clear Data", $"Are you sure that you want to clear all {ModelResources.PluralEntityType.Recording.Lower}, {ModelResources.PluralEntityType.Test.Lower}, {ModelResources.PluralEntityType.Trial.Lower}, weights and {ModelResources.EntityType.Athlete.Lower} selections?\n\nUse the 'Clear Data' button if you would like to keep the current {ModelResources.EntityType.Athlete.Lower} selections.", ProgressState.Remove, new MessageContextButton("Clear All", CommandService.ActionClearAllCommand, MessageContextButtonTypeEnum.Remove), new MessageContextButton("Clear Data", CommandService.ActionClearDataCommand, MessageContextButtonTypeEnum.Remove), new MessageContextButton("Cancel", CommandService.ActionCancelCommand)));
                    break;

                case ActionTypeEnum.ClearAll:
                case ActionTypeEnum.ClearData:
                    // Both clears reset DataService and return to the Live page. Only ClearAll
                    // clears the athlete selection. The app state is cleared, the cache flushed
                    // and the test-sync athletes cleared.
                    var clearAll = action == ActionTypeEnum.ClearAll;
                    DataService.InitNone();
                    NavigateService.MultiContextView = ContextViewTypeEnum.Live;
                    if (clearAll)
                    {
                        AthleteSelectService.ClearSelection();
                    }
                    AppStateService.ClearState(clearAll);
                    CacheService.Flush();
                    ClientService.ClearTestSyncAthletes();
                    SetLiveViewModelCheck();
                    break;

                case ActionTypeEnum.ClientLogin:
                case ActionTypeEnum.ClientLoginNoLogout:
                    NavigateService.SetView(MainViewTypeEnum.ClientLogin);
                    break;

                case ActionTypeEnum.ClientLogout:
                    // The logout is not awaited. CheckDisconnect may still stop it.
                    ClientService.Disconnect(true);
                    break;

                case ActionTypeEnum.ClientLog:
                    WindowService.ShowWindow(WindowTypeEnum.ClientLog);
                    break;

                case ActionTypeEnum.Config:
                    NavigateService.SetView(MainViewTypeEnum.Config);
                    break;

                case ActionTypeEnum.SingleContext:
                    // Opens a single-context view for the given context with the same view
                    // setting.
                    if (param is ContextViewModel contextViewModel && contextViewModel.Context != null)
                    {
                        NavigateService.MainViewModel = new SingleContextViewModel(contextViewModel.Context, contextViewModel.View);
                    }
                    break;

                case ActionTypeEnum.SingleChart:
                    if (param is ChartViewModel chartViewModel && chartViewModel.ChartData != null)
                    {
                        NavigateService.MainViewModel = new SingleChartViewModel(AppState.GetContext(chartViewModel.ChartData.ContextIdx), chartViewModel.ChartData);
                    }
                    break;

                case ActionTypeEnum.SelectTrial:
                case ActionTypeEnum.UpdateTrial:
                    if (param is PlatformJumpTrial pjTrial)
                    {
                        // The trial is selected, and its jump type becomes the config's selected
                        // jump type. UpdateTrial also opens the update overlay for that context's
                        // selected trial.
                        AppState.SelectTrial(pjTrial);

                        if (pjTrial.Trial != null && pjTrial.Jump != null)
                        {
                            ConfigService.Config.SelectedJumpTypeId = pjTrial.Jump.JumpType.TypeId;

                            if (action == ActionTypeEnum.UpdateTrial)
                            {
                                NavigateService.OverlayViewModel = new UpdateTrialViewModel(AppState.GetContext(pjTrial.PlatformIdx)?.SelectedTrial);
                            }
                        }
                    }
                    break;

                case ActionTypeEnum.ModifyTrial:
                    if (param is Tuple<TrialSelect, Jump> nsParam)
                    {
                        ModifyTrial(nsParam.Item1, nsParam.Item2);
                    }
                    break;

                case ActionTypeEnum.DeleteTrial:
                    if (param is TrialSelect tsParam)
                    {
                        DeleteTrial(tsParam);
                    }
                    break;

                case ActionTypeEnum.CloseReady:
                    // Bypasses the close warnings. The Close buttons in ClosingUI lead here.
                    _CloseUI();
                    break;

                case ActionTypeEnum.SaveSupport:
                    var supportFileName = "LorreTraJump-SupportFile.zip";
                    // The activation collection is awaited synchronously before the support zip is
                    // written. The result message then returns to the live view.
                    if (DialogService.ShowSaveFileDialog(".zip", "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*", ref supportFileName, null) == true)
                    {
                        try
                        {
                            ELTENOR.Core.Support.SaveSupportFile(supportFileName, ClientService.Activations.GetCollectionAsync().Result);
                            NavigateService.ShowMessage(CommandService, "Success", "Support File", $"Saved support file:\n\n{supportFileName}", ProgressState.Success, next: SetLiveViewModelCheck);
                        }
                        catch (Exception e)
                        {
                            NavigateService.ShowMessage(CommandService, "Error", "Support File Error", e.Message, ProgressState.Error, next: SetLiveViewModelCheck);
                        }
                    }
                    break;

                case ActionTypeEnum.OpenUrl:
                    DialogService?.ShowBrowserUrl(param as string);
                    break;

                case ActionTypeEnum.SequenceManage:
                    NavigateService.OverlayViewModel = new SequenceManageViewModel(-1);
                    break;

                case ActionTypeEnum.RedetectAll:
                    // Redetection is not awaited here; the method shows its own progress.
                    RedetectAll();
                    break;

                case ActionTypeEnum.RedetectContext:
                    RedetectContext(param as Context);
                    break;

                case ActionTypeEnum.Leaderboard:
                    WindowService.ShowWindow(WindowTypeEnum.Leaderboard);
                    break;

                default:
                    // Unhandled actions report false and raise no ActionPerformed.
                    didSomething = false;
                    break;
            }
            CurrentAction = ActionTypeEnum.None;

            if (didSomething)
            {
                ActionPerformed?.Invoke(this, new ActionPerformedEventArgs(action, param));
            }
            return didSomething;
        }

        /// <summary>
        /// Set for the duration of a DoAction call, and None otherwise.
        /// </summary>
        public ActionTypeEnum CurrentAction { get; private set; }

        /// <summary>
        /// Raised after each handled action, with the action and its parameter.
        /// </summary>
        public event EventHandler<ActionPerformedEventArgs> ActionPerformed;

        /// <summary>
        /// Standard dispose pattern without a finalizer. Only a disposing call runs Unlink.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Unlink();
                }
                disposedValue = true;
            }
        }

        public void Dispose() => Dispose(true);
    }
}
