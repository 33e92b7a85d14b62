/*
 * Runs the client service's lifetime and its first read accessors. The constructor builds the
 * access modules, progress bars, sequences, locations and commands, then starts a periodic timer;
 * Unlink stops that timer first and then disposes sequences, contexts and providers. Each timer
 * tick counts down a shared counter to pick one of three actions: light cache cleanup, a full
 * cleanup with a forced garbage collection, or an asynchronous update. Activation records live in
 * the current user's registry and are merged with the provider's activations into one list guarded
 * by _activationsLocker. The accessors copy records out of the cache while _cacheLocker is held,
 * then register the copies.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using Microsoft.Win32;
using ELTENOR.Core;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        /// <summary>
        /// Each SemaphoreSlim created with (1, 1) admits one holder at a time, so it works as an
        /// async-capable mutex for its operation.
        /// </summary>
        private SemaphoreSlim _demandLoadMutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Queues demand-load work keyed by EntityId, with each piece of work yielding a
        /// ClientResult.
        /// </summary>
        private TaskQueue<EntityId, ClientResult> _demandLoadTaskQueue = new TaskQueue<EntityId, ClientResult>();
        private SemaphoreSlim _demandUnloadMutex = new SemaphoreSlim(1, 1);
        private SemaphoreSlim _importMutex = new SemaphoreSlim(1, 1);
        private SemaphoreSlim _downloadSaveMutex = new SemaphoreSlim(1, 1);

        private List<ClientSequence> _registeredSequences { get; } = new List<ClientSequence>();
        private Locker _registeredSequencesLocker = new Locker("ClientRegisteredSequences");

        private Locker _contextLocker = new Locker("ClientContext");

        private List<ClientContext> _registeredContexts = new List<ClientContext>();

        /// <summary>
        /// Tick countdown that _handleUpdateTimer reads and decrements. The first 11 ticks only do
        /// light cleanup, and the 12th does the heavier work before the counter is set to
        /// UPDATE_TIMER_RESET.
        /// </summary>
        private int _updateTimerCounter = 12;

        private Locker _activationsLocker = new Locker("ClientActivations");

        private Locker _cacheLocker = new Locker("CacheLocker");
        /// <summary>
        /// Keyed by string, and read or written only while _cacheLocker is held.
        /// </summary>
        private Dictionary<String, ClientCacheTokens> _cacheTokens = new Dictionary<string, ClientCacheTokens>();

        private bool _isAthleteTestSyncEnabled = true;

        private Locker _demandLoadLocker = new Locker("ClientDemand");
        private SemaphoreSlim _demandSaveMutex = new SemaphoreSlim(1, 1);
        private Locker _testLoaderLocker = new Locker("ClientTestLoader");
        private SemaphoreSlim _testLoaderMutex = new SemaphoreSlim(1, 1);

        private bool _testLoaderRequired = true;

        private TaskQueue<EntityId, ClientResult> _testLoaderTaskQueue = new TaskQueue<EntityId, ClientResult>();
        private HashSet<EntityId> _testSyncAthleteIds = new HashSet<EntityId>();

        private TestSyncTokenCache _testSyncTokenCache = new TestSyncTokenCache();

        private Locker _bulkMutexLocker = new Locker("ClientBulkMutex");

        /// <summary>
        /// Cached collections are held through WeakReference, so a collection with no other
        /// references can be reclaimed by the garbage collector. A caller must call TryGetTarget
        /// and handle a missing target. Each reference starts empty (null).
        /// </summary>
        private WeakReference<ObservableCollectionEx<Athlete>> _cacheAthletes = new WeakReference<ObservableCollectionEx<Athlete>>(null);
        private WeakReference<ObservableCollectionEx<AthleteMedia>> _cacheAthleteMedia = new WeakReference<ObservableCollectionEx<AthleteMedia>>(null);
        private WeakReference<ObservableCollectionEx<AttributeTypeExtra>> _cacheAttributeTypes = new WeakReference<ObservableCollectionEx<AttributeTypeExtra>>(null);
        /// <summary>
        /// Keeps one weak collection of attribute types for each (AttributeScope, bool) pair, so
        /// each scope and flag combination has its own cached view.
        /// </summary>
        private Dictionary<Tuple<AttributeScope, bool>, WeakReference<ObservableCollectionEx<AttributeTypeExtra>>> _cacheAttributeTypeScopeMap = new Dictionary<Tuple<AttributeScope, bool>, WeakReference<ObservableCollectionEx<AttributeTypeExtra>>>();
        private WeakReference<ObservableCollectionEx<AttributeValueExtra>> _cacheAttributeValues = new WeakReference<ObservableCollectionEx<AttributeValueExtra>>(null);
        /// <summary>
        /// Same pattern as the scope map, keyed by a Guid and a flag instead.
        /// </summary>
        private Dictionary<Tuple<Guid, bool>, WeakReference<ObservableCollectionEx<AttributeValueExtra>>> _cacheAttributeValueMap = new Dictionary<Tuple<Guid, bool>, WeakReference<ObservableCollectionEx<AttributeValueExtra>>>();
        private WeakReference<ObservableCollectionEx<Recording>> _cacheRecordings = new WeakReference<ObservableCollectionEx<Recording>>(null);
        private Dictionary<Guid, WeakReference<ObservableCollectionEx<Recording>>> _cacheRecordingMap = new Dictionary<Guid, WeakReference<ObservableCollectionEx<Recording>>>();
        private WeakReference<ObservableCollectionEx<Jump>> _cacheTests = new WeakReference<ObservableCollectionEx<Jump>>(null);
        private Dictionary<Guid, WeakReference<ObservableCollectionEx<Jump>>> _cacheTestMap = new Dictionary<Guid, WeakReference<ObservableCollectionEx<Jump>>>();
        /// <summary>
        /// Each entry pairs a weak test collection with its TestExtra, keyed by string.
        /// </summary>
        private Dictionary<String, Tuple<WeakReference<ObservableCollectionEx<Jump>>, TestExtra>> _cacheTestExtraMap = new Dictionary<String, Tuple<WeakReference<ObservableCollectionEx<Jump>>, TestExtra>>();
        private Dictionary<String, Tuple<WeakReference<ObservableCollectionEx<JumpRecording>>, TestExtra>> _cacheTestRecordingExtraMap = new Dictionary<String, Tuple<WeakReference<ObservableCollectionEx<JumpRecording>>, TestExtra>>();
        private WeakReference<ObservableCollectionEx<IEntity>> _cacheHidden = new WeakReference<ObservableCollectionEx<IEntity>>(null);
        private Locker _cacheRateLimitLocker = new Locker("CacheRateLimit");

        private Locker _permissionsLocker = new Locker("ClientPermissions");
        private EffectivePermissions _effectivePermissions = new EffectivePermissions();
        private EffectivePermissions _masterPermissions = new EffectivePermissions();
        private IPermissionsHelper _PermissionsHelper { get; } = new ClientServicePermissionsHelper();

        private Locker _registerLocker = new Locker("ClientRegister");
        private Dictionary<EntityId, List<RegisteredEntity>> _cacheRegisteredEntities = new Dictionary<EntityId, List<RegisteredEntity>>();
        private bool _isLocationChangeable = true;

        private Dictionary<ClientProgressType, Dictionary<IProgressBarUpdate, bool>> _registeredProgress = new Dictionary<ClientProgressType, Dictionary<IProgressBarUpdate, bool>>();
        private Locker _registeredProgressLocker = new Locker("ClientRegisteredProgress");

        public IShowAttributes ShowAttributes { get; } = new _ShowAttributes();
        private Locker _progressLocker = new Locker("ClientStateProgress");
        private Locker _activeLocker = new Locker("ClientStateActive");
        /// <summary>
        /// Names in this set are guarded by _activeLocker.
        /// </summary>
        private HashSet<string> _activeNames = new HashSet<string>();

        private SemaphoreSlim _updateMutex = new SemaphoreSlim(1, 1);

        private readonly ILogger _log = Serilog.Log.ForContext<ClientService>();

        SemaphoreSlim _locationMutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Unlike the other semaphores, this one admits two concurrent holders.
        /// </summary>
        SemaphoreSlim _actionMutex = new SemaphoreSlim(2, 2);

        readonly int _taskMergeAthletesUpdaterCount = 5;

        /// <summary>
        /// Per-entity flags and unload priorities, keyed by EntityId.
        /// </summary>
        private Dictionary<EntityId, ProtectDataReasonFlag> _cacheProtectData = new Dictionary<EntityId, ProtectDataReasonFlag>();
        private Dictionary<EntityId, UnloadEntityPriority> _cacheUnloadPriority = new Dictionary<EntityId, UnloadEntityPriority>();

        public ClientService(ISettings settingsSource, IDispatcherService dispatcherService) : base()
        {
            // LogListener is attached to LogTrace before any other setup, and Unlink removes and
            // disposes it as its last step.
            LogListener = new ObservableTraceListener(SourceLevels.Information) { Purge = DemandUnloadRateLimit, PurgeLevel = 1100, };
            LogTrace.Listeners.Add(LogListener);

            Trace.TraceVerbose($"{nameof(ClientService)} Created");
            SettingsSource = settingsSource;
            DispatcherService = dispatcherService;

            // ClientConfig and each access module receive this instance, so they call back into
            // the service rather than working alone.
            Config = new ClientConfig(this);

            // DataLoader forwards entity data requests to _DemandLoadEntityDataRequest. Unlink
            // sets it to null.
            DataLoader = new EntityDataLoader(_DemandLoadEntityDataRequest);

            // Create Access modules
            Activations = new ClientAccessActivation(this);
            Athletes = new ClientAccessAthlete(this);
            AthleteMedia = new ClientAccessAthleteMedia(this);
            AttributeTypes = new ClientAccessAttributeType(this);
            AttributeValues = new ClientAccessAttributeValue(this);
            Recordings = new ClientAccessRecording(this);
            Tests = new ClientAccessTest(this);
            TestRecordings = new ClientAccessTestRecording(this);
            Hidden = new ClientAccessHidden(this);

            // Start with a blank activations list
            CurrentActivation = new ActivationUpdate();

            // The normal progress bar
            _OverallProgress = new ClientProgressBar(ClientProgressType.Overall);
            _LaunchProgress = new ClientProgressBar(ClientProgressType.Launch);
            _BackgroundProgress = new ClientProgressBar(ClientProgressType.Background);
            _OuterProgress = new ClientProgressBar(ClientProgressType.Operation);
            _OnlineProgress = new ClientProgressBar(ClientProgressType.Cloud);
            _LocalProgress = new ClientProgressBar(ClientProgressType.Local);
            // Each sequence is paired with the progress bar of the same ClientProgressType, so for
            // example LaunchSequence reports through _LaunchProgress.
            LaunchSequence = new ClientSequence(this, _LaunchProgress, ClientProgressType.Launch);
            BackgroundSequence = new ClientSequence(this, _BackgroundProgress, ClientProgressType.Background);
            OuterSequence = new ClientSequence(this, _OuterProgress, ClientProgressType.Operation);
            OnlineSequence = new ClientSequence(this, _OnlineProgress, ClientProgressType.Cloud);
            LocalSequence = new ClientSequence(this, _LocalProgress, ClientProgressType.Local);

            // Both state properties start at Loading. The timer reads LiveServiceState, and it
            // treats Loading as open, so cache cleanup already runs while the service is loading.
            ClientStateEnum state = ClientStateEnum.Loading;
            ServiceState = state;
            LiveServiceState = state;

            ConnectLocation = new ClientLocation();
            Location = new ClientLocation();
            LocalLocation = new ClientLocation();
            CurrentLocation = new ClientLocation();
            _isInitialLocation = true;

            // The commands run async lambdas. ConfigureAwait(false) means the rest of each lambda
            // need not resume on the caller's context.
            OnlineCommand = new RelayCommand(async () => await ChangeOnlineMode(true).ConfigureAwait(false));
            OfflineCommand = new RelayCommand(async () => await ChangeOnlineMode(false).ConfigureAwait(false));

            // The second lambda is the can-execute check, so logout is only offered while
            // IsLogoutShown is true.
            LogoutCommand = new RelayCommand(
                async () => await Disconnect(IsLoginExpected).ConfigureAwait(false),
                () => IsLogoutShown);

            // The timer is started last, with a due time of 0, so the first tick fires at once and
            // later ticks follow every ManualUpdateRateLimit milliseconds. A tick can start before
            // _updateTimer is assigned; that tick returns at the null check in _handleUpdateTimer.
            _updateTimer = new System.Threading.Timer(_handleUpdateTimer, null, 0, ManualUpdateRateLimit);
        }

        protected override void  Unlink()
        {
            // The timer is disposed and cleared before anything else, so ticks stop running during
            // teardown. A tick already in progress returns once it sees the null field.
            _updateTimer?.Dispose();
            _updateTimer = null;

            DataLoader = null;

            // Every registered sequence is disposed, then the current context taken from
            // RemoveContext, then every registered context.
            foreach (var seq in RegisteredSequences)
            {
                seq.Dispose();
            }

            RemoveContext()?.Dispose();

            foreach (var context in RegisteredContexts)
            {
                context.Dispose();
            }

            // The live state is written through its field, while the other states are set through
            // their properties. Every state ends as Disposed before the providers are released.
            _liveServiceState = ClientStateEnum.Disposed;
            ServiceState = ClientStateEnum.Disposed;
            CurrentState = ClientStateEnum.Disposed;
            OnlineState = ClientStateEnum.Disposed;
            LocalState = ClientStateEnum.Disposed;

            MainProvider?.Dispose();
            LocalProvider?.Dispose();

            // The final trace message is written before LogListener is removed from LogTrace and
            // disposed.
            Trace.TraceVerbose($"{nameof(ClientService)} Disposed");
            LogTrace.Listeners.Remove(LogListener);
            LogListener.Dispose();
        }

        private void _handleUpdateTimer(object _state)
        {
            try
            {
                // Returns at once if the timer has been cleared by Unlink, or if an earlier tick
                // is still running. This keeps ticks from overlapping.
                if (_updateTimer == null || _updateTimerActive)
                {
                    return;
                }
                _updateTimerActive = true;
                // The lambda passed to DisposeAction clears _updateTimerActive when the block is
                // left, including when it is left by an early return.
                using (new DisposeAction(() => _updateTimerActive = false))
                {
                    // OperationLog is polled on every tick that gets past the guard, whatever the
                    // service state.
                    OperationLog.Poll();
                    ClientStateEnum state = LiveServiceState;
                    if (!state.IsRunning())
                    {
                        // Working and Loading count as open. Only in those states is the
                        // registered-entity map cleaned and cached data unloaded.
                        bool isOpen = state == ClientStateEnum.Working || state == ClientStateEnum.Loading;
                        // Ticks that leave the counter above zero only do light cleanup. For
                        // example, a counter of 2 becomes 1 on the first tick, which returns
                        // early; on the next tick it becomes 0, so control falls through to the
                        // full path. A counter already at 0 goes straight to the full path.
                        if (_updateTimerCounter > 0 && --_updateTimerCounter > 0)
                        {
                            if (isOpen)
                            {
                                _CleanRegisteredEntityMap();
                                _UnloadCacheData();
                            }
                            return;
                        }
                        // The full path resets the counter, then forces a collection so that weak
                        // references to unreferenced cached collections are cleared before the
                        // observable maps are cleaned.
                        _updateTimerCounter = UPDATE_TIMER_RESET;
                        GC.Collect();

                        _CleanObservableMaps();
                        if (isOpen)
                        {
                            _CleanRegisteredEntityMap();
                            _UnloadCacheData();
                        }
                        return;
                    }

                    // While an update started by an earlier tick is still in flight, ticks only do
                    // light cleanup.
                    if (_updateTimerQueued)
                    {
                        _CleanRegisteredEntityMap();
                        _UnloadCacheData();
                        return;
                    }

                    // A pending permissions update skips the countdown, and because of
                    // short-circuiting the counter is not decremented. Otherwise, a counter of 3
                    // gives two light ticks, and the third tick launches an update.
                    if (_updateTimerCounter > 0 && !_updatePermissions && --_updateTimerCounter > 0)
                    {
                        _CleanRegisteredEntityMap();
                        _UnloadCacheData();
                        return;
                    }

                    // The update runs without being awaited, so the timer thread is not blocked.
                    // Trace is passed to FireAndForget along with the task.
                    TaskUtils.FireAndForget(_startTimerUpdateAsync(), Trace);
                }
            }
            catch (Exception ex)
            {
                // Any exception is traced rather than thrown, so the timer keeps firing.
                Trace.TraceExceptionFullMessage(ex);
            }
        }

        private async Task _startTimerUpdateAsync()
        {
            try
            {
                // The queued flag is set before the first await, so ticks that arrive during the
                // update only do light cleanup. The counter is reset so that the next update waits
                // through a full countdown.
                _updateTimerQueued = true;
                _updateTimerCounter = UPDATE_TIMER_RESET;
                await _launchTimerUpdate().ConfigureAwait(false);
                _TraceReport();
            }
            catch (Exception ex)
            {
                // Failures are recorded as the last error rather than thrown, because nothing
                // awaits this task.
                _setLastError($"Timer error - {ex.CompositeMessage(" - ")}", true, false, false);
            }
            // This line sits outside the try, so the flag is cleared after both success and
            // failure, and later ticks can launch updates again.
            _updateTimerQueued = false;
        }

        internal Task<ClientResult> ImportFromLocation(ClientLocation srcLocation, IClientSelectTeam selectTeam, IClientContext context, ClientSequence sequence, ClientImportOptions options, IClientDirectState state, ICsvRecordingService csvService, ClientSequence csvSequence)
        {
            // Task.Run starts the import on the thread pool, so the caller's thread does not run
            // the synchronous part of _launchImport.
            return Task.Run(async () =>
            {
                if (ClientTrace.IsTraceControl) Trace.TraceVerbose($"{nameof(ImportFromLocation)} ({srcLocation})");
                return await _launchImport(srcLocation, selectTeam, context, sequence, options, state, csvService, csvSequence).ConfigureAwait(false);
            });
        }

        public IClientAccessActivation Activations { get; }
        public IClientAccessAthlete Athletes { get; }
        public IClientAccessAthleteMedia AthleteMedia { get; }
        public IClientAccessAttributeType AttributeTypes { get; }
        public IClientAccessAttributeValue AttributeValues { get; }
        public IClientAccessRecording Recordings { get; }
        public IClientAccessTest Tests { get; }
        public IClientAccessTestRecording TestRecordings { get; }
        public IClientAccessHidden Hidden { get; }
        public IEntityAccess Access { get; private set; }

        void _ActivationsClear()
        {
            using (_activationsLocker.Lock())
            {
                // Setting the list to null rather than emptying it means the next merge builds a
                // fresh list.
                _activations = null;
            }
        }
        void _ActivationsMerge(IList<Activation> activations)
        {
            // A null or empty input returns before taking the lock, so the shared list stays as it
            // was, possibly null.
            if (activations == null || activations.Count == 0)
            {
                return;
            }
            using (_activationsLocker.Lock())
            {
                if (_activations == null)
                {
                    // The list is created lazily, on the first merge that has data.
                    _activations = new List<Activation>();
                }
                _activations.MergeActivations(activations);
            }
        }
        internal IList<Activation> GetActivations()
        {
            IList<Activation> results = new Collection<Activation>();
            using (_activationsLocker.Lock())
            {
                // Callers get a deep copy filled while the lock is held, so later merges or clears
                // do not change the list they receive.
                results.DeepCopyFrom(_activations);
                return results;
            }
        }

        static Activation _LoadActivation(string activationKey)
        {
            // A blank key throws, while a key with no stored data returns null.
            if (activationKey.IsEmptyOrWhiteSpace())
            {
                throw new ClientException("Invalid activation key");
            }
            // Activations are read from the current user's registry hive, with one sub-key per
            // activation key under ACTIVATIONS_REG_KEY.
            using (var root = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
            using (var subActivationsRegKey = root.OpenSubKey(ACTIVATIONS_REG_KEY))
            {
                if (subActivationsRegKey == null)
                {
                    return null;
                }
                using (var subDetailsRegKey = subActivationsRegKey.OpenSubKey(activationKey))
                {
                    if (subDetailsRegKey == null)
                    {
                        return null;
                    }
                    // Missing values fall back to defaults: DateTime.MinValue for KeyDate, and an
                    // empty string for KeyInfo and Code.
                    var keyDate = subDetailsRegKey.GetDateTime(nameof(ELTENOR.Model.Activation.KeyDate), DateTime.MinValue);
                    var keyInfo = subDetailsRegKey.GetString(nameof(ELTENOR.Model.Activation.KeyInfo), "");
                    var code = subDetailsRegKey.GetString(nameof(ELTENOR.Model.Activation.Code), "");
                    // CodeDate is only read when a non-blank Code exists, and a MinValue result
                    // becomes null. For example, a record with Code set but no stored CodeDate
                    // gets MinValue from the default and ends up with a null CodeDate.
                    DateTime? codeDate = (code.IsEmptyOrWhiteSpace()) ? null : (DateTime?)subDetailsRegKey.GetDateTime(nameof(ELTENOR.Model.Activation.CodeDate), DateTime.MinValue);
                    if (codeDate == DateTime.MinValue)
                    {
                        codeDate = null;
                    }
                    return new Activation(key: activationKey, keyDate: keyDate, keyInfo: keyInfo, codeDate: codeDate, code: code);
                }
            }
        }
        static void _SaveActivation(Activation act)
        {
            // A null activation or blank key throws before the registry is touched.
            if (act == null || act.Key.IsEmptyOrWhiteSpace())
            {
                throw new ClientException("Invalid activation key");
            }
            // CreateSubKey opens the key, or creates it if it is missing, with read/write access,
            // so the first save also builds the ACTIVATIONS_REG_KEY branch.
            using (var root = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
            using (var subActivationsRegKey = root.CreateSubKey(ACTIVATIONS_REG_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (subActivationsRegKey == null)
                {
                    throw new ClientException($"Unable to open activations registry key for writing");
                }
                using (var subDetailsRegKey = subActivationsRegKey.CreateSubKey(act.Key, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (subDetailsRegKey == null)
                    {
                        throw new ClientException($"Unable to open '{act.Key}' activation registry key for writing");
                    }
                    // The value names come from nameof, so they match the names _LoadActivation
                    // reads back.
                    subDetailsRegKey.SetString(nameof(act.Key), act.Key);
                    subDetailsRegKey.SetDateTime(nameof(act.KeyDate), act.KeyDate);
                    subDetailsRegKey.SetString(nameof(act.KeyInfo), act.KeyInfo);
                    // Code is written only when it is non-blank, and CodeDate only when it also
                    // has a value.
                    if (!act.Code.IsEmptyOrWhiteSpace())
                    {
                        subDetailsRegKey.SetString(nameof(act.Code), act.Code);
                        if (act.CodeDate.HasValue)
                        {
                            subDetailsRegKey.SetDateTime(nameof(act.CodeDate), act.CodeDate.Value);
                        }
                    }
                }
            }
        }
        static IList<Activation> _LoadActivations()
        {
            List<Activation> results = new List<Activation>();
            using (var root = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
            using (var subActivationsRegKey = root.OpenSubKey(ACTIVATIONS_REG_KEY))
            {
                // A missing activations key gives an empty list rather than null.
                if (subActivationsRegKey != null)
                {
                    var activationKeys = subActivationsRegKey.GetSubKeyNames();
                    foreach (var activationKey in activationKeys)
                    {
                        // Each sub-key is loaded in its own try, so an entry that cannot be read
                        // is skipped and the rest still load.
                        try
                        {
                            Activation act = _LoadActivation(activationKey);
                            if (act != null)
                            {
                                results.Add(act);
                            }
                        }
                        catch (Exception)
                        {
                            // Ignore this.
                            continue;
                        }
                    }
                }
            }
            return results;
        }

        private async Task _updateActivations(IClientContext context, IClientProvider provider, IProgressUpdater outer, IProgressUpdater updater)
        {
            using (CreateLauncher(nameof(_updateActivations)))
            {
                // Provider activations are merged first and registry activations second, each in
                // its own try. If one source fails, the failure is reported through
                // outer.Exception and the other source is still merged.
                if (provider != null)
                {
                    try
                    {
                        var activations = await provider.Activations(updater).ConfigureAwait(false);
                        // Turns a result that holds an error or no value into an exception, which
                        // the catch just below reports.
                        activations.ThrowIfErrorOrNoValue();
                        _ActivationsMerge(activations.Value);
                    }
                    catch (Exception ex)
                    {
                        outer.Exception($"Failed to load activations from provider", ex);
                    }
                }
                try
                {
                    var activations = _LoadActivations();
                    _ActivationsMerge(activations);
                }
                catch (Exception ex)
                {
                    outer.Exception($"Failed to load activations", ex);
                }
            }
        }

        private Task<ClientResult> _outerOfflineLicence(IClientContext context, IProgressUpdater parentOuter)
        {
            // Reuses the connect path with null for the three other arguments.
            return _outerConnectLicence(context, null, parentOuter, null, null);
        }

        /// <summary>
        /// Get the cache source type
        /// </summary>
        /// <returns></returns>
        internal EntitySourceType GetCacheSourceType()
        {
            using (_cacheLocker.Lock())
            {
                // Returns None when no cache exists. The read is done under _cacheLocker so it
                // sees a consistent cache reference.
                return _cache?.Access.SourceType ?? EntitySourceType.None;
            }
        }

        #region Entity Access
        /// <summary>
        /// Entities are copied at EntityParts.Core while the cache lock is held, so callers receive
        /// detached copies. _RegisterRecord then records each copy according to register.
        /// </summary>
        internal IEntity GetEntity(EntityId entityId, RegisterType register)
        {
            using (_cacheLocker.Lock())
            {
                // If there is no cache or no matching entity, null is passed to _RegisterRecord.
                return _RegisterRecord(_cache?.GetEntity(entityId)?.CopyEntity(EntityParts.Core), register);
            }
        }

        /// <summary>
        /// Unlike GetEntity, the cache lookup here is GetVisibleEntity. register defaults to No.
        /// </summary>
        internal IEntity GetVisibleEntity(EntityId entityId, RegisterType register = RegisterType.No)
        {
            using (_cacheLocker.Lock())
            {
                return _RegisterRecord(_cache?.GetVisibleEntity(entityId)?.CopyEntity(EntityParts.Core), register);
            }
        }
        #endregion

        #region Athlete Access
        internal Athlete GetAthlete(Guid id, RegisterType register = RegisterType.No)
        {
            using (_cacheLocker.Lock())
            {
                return _RegisterRecord(_cache?.GetVisibleRecord<Athlete>(EntityType.Athlete, id)?.CopyRecord(EntityParts.Core), register);
            }
        }

        internal string GetAthleteName(Guid id)
        {
            using (_cacheLocker.Lock())
            {
                // Returns only the name, read under the lock, so no copy of the record is made.
                return _cache?.GetVisibleRecord<Athlete>(EntityType.Athlete, id)?.Name;
            }
        }


        internal Athlete GetAthleteBySourceId(Guid sourceId, RegisterType register)
        {
            using (_cacheLocker.Lock())
            {
                // The source id is mapped to a local EntityId through _idCache before the visible
                // athlete is looked up. Both lookups happen under the same lock.
                var entityId = _idCache?.FindLocalId(EntityId.FromValue(EntityType.Athlete, sourceId));
                return _RegisterRecord(_cache?.GetVisibleRecord<Athlete>(entityId)?.CopyRecord(EntityParts.Core), register);
            }
        }

        internal Athlete GetAthleteByName(String name, RegisterType register)
        {
            using (_cacheLocker.Lock())
            {
                // The name search runs under the cache lock, and the match found is copied at Core
                // level before registration.
                var athlete = _findAthleteByName(name);
                return _RegisterRecord(athlete?.CopyRecord(EntityParts.Core), register);
            }
        }

        internal IList<Athlete> GetAthletes(RegisterType register)
        {
            IList<Athlete> results = new Collection<Athlete>();
            using (_cacheLocker.Lock())
            {
                // Every visible athlete is copied at Core level into a new collection, and the
                // registered collection is returned.
                results.CopyRecordsFrom(_cache?.GetVisibleAthletes(), EntityParts.Core);
                return _RegisterRecords(results, register);
            }
        }

        internal IList<EntityId> GetEntityIds(EntityType entity)
        {
            using (_cacheLocker.Lock())
            {
                // ToList runs inside the lock, so the ids are collected before the lock is
                // released. With no cache, an empty list is returned rather than null.
                return _cache?.GetIds(entity).ToList() ?? new List<EntityId>();
            }
        }

        #endregion

        #region AthleteMedia Access
        internal AthleteMedia GetAthleteMedia(Guid id, RegisterType register)
        {
            using (_cacheLocker.Lock())
            {
                // Follows the same copy-then-register pattern as GetAthlete, for the AthleteMedia
                // entity type.
                return _RegisterRecord(_cache?.GetVisibleRecord<AthleteMedia>(EntityType.AthleteMedia, id)?.CopyRecord(EntityParts.Core), register);
            }
        }
        #endregion
    }
}
