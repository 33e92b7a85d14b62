/*
 * Applies transfer results to the entity cache and local-to-main id map under `_cacheLocker`, and
 * accumulates which entity types were updated or loaded. It also turns cache change pairs into
 * action-log entries and exposes the public client operations. Most operations hand off to private
 * `_launch*` methods through `Task.Run`. Location, online-mode and disconnect changes first
 * consult the optional `CheckDisconnect` hook, then raise `DisconnectAccepted`, and only then run
 * the launch on the thread pool. Test-loader state is reset under a separate `_testLoaderLocker`,
 * while athlete sync ids feed the test load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using LorreTra.ClientModel;

using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;

using static ELTENOR.Client.ClientTrace;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        /// <summary>
        /// Applies a single action to the cache without taking `_cacheLocker` itself, unlike
        /// `_UpdateCache`. The cache processes the action first so that `GetUpdateIds` and
        /// `GetUpdateTypes` reflect it. The item's own entity flag is always OR-ed in, so its type
        /// counts as updated even if the cache reports nothing. When `tx` is null the action is
        /// applied but not recorded.
        /// </summary>
        private void _ProcessCacheAction(
            ClientTransferResult tx,
            ClientActionResult item,
            ClientProcessType process)
        {
            if (item == null || _cache == null)
                return;

            _cache.ProcessAction(item, process);

            _idCache?.MapLocalAction(item);

            _UpdateRegisteredEntities(_cache.GetUpdateIds());

            _cacheUpdated |= _cache.GetUpdateTypes() | item.Entity.ToFlag();

            if (tx == null)
                return;

            tx.Add(item);
        }

        private bool _UpdateCache(
            ClientTransferResult tx,
            IProgressUpdater updater,
            ClientProcessType process,
            EntityTypeFlag loaded = EntityTypeFlag.None)
        {
            // An empty transfer is still processed when `loaded` names types, so those types get
            // marked loaded; a null, failed, or empty-and-nothing-loaded transfer returns false.
            if (tx == null || tx.Result.IsError || (tx.Count == 0 && loaded == EntityTypeFlag.None))
                return false;

            using (_cacheLocker.Lock())
            {
                if (_cache != null)
                {
                    _cache.ProcessActions(tx.Actions, updater, process);

                    _UpdateRegisteredEntities(_cache.GetUpdateIds());

                    // Types touched by the cache and types the transfer itself reports as changed
                    // are combined; for a load process they also count as loaded.
                    var updated = _cache.GetUpdateTypes() | tx.Changes;

                    _cacheUpdated |= updated;

                    if (process.IsLoad())
                        _cacheLoaded |= updated;

                    if (loaded != EntityTypeFlag.None)
                        _cacheLoaded |= loaded;
                }

                // A merge returns true here, which releases the lock and skips id mapping,
                // cross-link updates and the prompt-cache check.
                if (process.IsMerge())
                    return true;

                if (_idCache != null)
                {
                    foreach (var action in tx.Actions)
                        _idCache.MapLocalAction(action);
                }
            }

            // Cross links and the prompt-cache check run after the cache lock has been released.
            _UpdateCrossLinks(tx.Actions);

            CheckPromptCache();

            return true;
        }

        /// <summary>
        /// Returns null when there is no id map; the `context` argument is not used in the lookup.
        /// </summary>
        private EntityId _findMainIdLocked(EntityId localId, IClientTranslate context)
        {
            using (_cacheLocker.Lock())
            {
                return _idCache?.FindMainId(localId);
            }
        }

        private EntityId _findLocalIdLocked(EntityId mainId, IClientTranslate context)
        {
            using (_cacheLocker.Lock())
            {
                return _idCache?.FindLocalId(mainId);
            }
        }

        /// <summary>
        /// `ToList` runs inside the lock so the cache's change sequence is fully enumerated while
        /// locked; returns null when there is no cache.
        /// </summary>
        private List<Tuple<ClientActionResult, ClientActionResult>> _getCacheChanges(IEnumerable<ClientActionResult> actions)
        {
            using (_cacheLocker.Lock())
            {
                return _cache?.GetChanges(actions)?.ToList();
            }
        }

        /// <summary>
        /// Each pair holds the changed action in `Item1` and its prior action in `Item2`. Changes
        /// are logged as Success when they update an existing action and as Error otherwise.
        /// </summary>
        private void _notifyCacheChanges(List<Tuple<ClientActionResult, ClientActionResult>> changes, IProgressUpdater parentUpdater, ClientProcessType process)
        {
            if (changes == null || changes.Count == 0)
                return;

            using (var updater = parentUpdater?.Snapshot())
            {
                // Counts changes per entity type for progress text. For example, two changes on
                // one type and one on another give counts of 2 and 1.
                var progress = new ClientActionProgressCounter(changes.Select(c => c.Item1.Entity).ToDictionaryDistinct(c => c, c => changes.Count(cc => cc.Item1.Entity == c)));
                
                var processString = process.ToValueString();

                // Declares one progress step per change plus one. A single change reads "Receiving
                // 1 … update" with 2 steps; two changes read "updates".
                updater?.Count($"Receiving {changes.Count} {processString.ToLower()} update{(changes.Count == 1 ? "" : "s")}", changes.Count + 1);

                using (_cacheLocker.Lock())
                {
                    // Changes are applied in the order given by the dependency comparer with value
                    // comparison enabled, not in their incoming order.
                    foreach (var ac in changes.OrderBy(c => c.Item1, new ClientActionDependsComparer { IsCompareValue = true }))
                    {
                        var changed = ac.Item1;
                        var prior = ac.Item2;
                        // The cache's current action for the same id decides whether this counts
                        // as an update or a create.
                        var current = _cache.GetAction(changed.EntityId);

                        var isUpdate = true;

                        // If a removed action was previously removed then convert to a value action to show as unchanged
                        if (changed.IsRemoved)
                        {
                            // A removal is logged as a non-update when the cache still holds a
                            // live, non-removed action for that id.
                            if (current != null && !current.IsRemoved)
                                isUpdate = false;

                            // The placeholder value comes from the prior action first, then from
                            // the current cached action, and is null if neither exists. All other
                            // fields are copied from the changed action.
                            if (!changed.IsValue)
                                changed = new ClientActionResult(changed.EntityId, changed.Update, (prior?.Value ?? current?.Value)?.ToPlaceholder(), changed.Tag, changed.ModifiedDate, changed.CreatedDate, changed.LegacyId, changed.Sync, changed.Part, false, changed.Result, changed.Context, changed.IsQuiet, null);
                        }
                        // else if the action update changed, consider this a create
                        else if (current == null || current.Tag != changed.Tag)
                            isUpdate = false;

                        // Each change advances progress by one. Its state comes from the action's
                        // result type, falling back to Success.
                        updater?.Value($"{processString} update - {changed.GetProgressInfo(true, progress)}{(changed.IsMessage ? " - " + changed.Message : "")}", 1, changed.ResultType.ToProgressState(ProgressState.Success));

                        // `_appendActionLogItem` may return null, in which case no notification is
                        // raised.
                        var change = _appendActionLogItem(isUpdate ? ProgressState.Success : ProgressState.Error, changed, process);

                        if (change != null)
                            _notifyActionLogItem(change, process);
                    }
                }

                updater?.Information($"Received {changes.Count} {processString.ToLower()} update{(changes.Count == 1 ? "" : "s")}");
            }
        }

        /// <summary>
        /// Returns null when the disconnect hook declines or anything throws; otherwise returns
        /// `_launchLocation`'s result. Going online to a service location asks with
        /// `ConnectOnline`, going online elsewhere or with a null location asks with `Connect`, and
        /// going offline asks with `Offline`.
        /// </summary>
        public async Task<bool?> ChangeLocation(ClientLocation location, bool wantOnline)
        {
            try
            {
                if (!await _CheckDisconnect(wantOnline ? ((location?.IsService ?? false) ? ClientDisconnectReason.ConnectOnline : ClientDisconnectReason.Connect) : ClientDisconnectReason.Offline, location?.DeepCopy()))
                    return null;

                _NotifyDisconnectAccepted("ChangeLocation", wantOnline, ConnectLocation, location);

                // Separate copies go to the launch and to `ConnectLocation`, so the caller's
                // object and the two stored values share no instance. A null location becomes an
                // empty `ClientLocation`.
                var nlocation = location?.DeepCopy();

                // Immediately set ConnectLocation to avoid possible overlaps
                ConnectLocation = nlocation?.DeepCopy() ?? new ClientLocation();
                IsConnectWantOnline = wantOnline;

                return await Task.Run(async () =>
                {
                    if (IsTraceControl)
                        Trace.TraceVerbose($"ChangeLocation ({nlocation?.ToString() ?? "NULL"}, {wantOnline})");

                    // Builds the progress reason, for example "Changing location (offline)" when
                    // leaving an existing location while going offline.
                    var reason = _isInitialLocation ? "Setting initial location" : "Changing location";

                    if (!wantOnline)
                        reason += " (offline)";

                    return await _launchLocation(reason, nlocation, wantOnline).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Trace.TraceExceptionFullMessage(ex);

                return null;
            }
        }

        /// <summary>
        /// Keeps the current `ConnectLocation` and relaunches it with only the online flag changed.
        /// Returns null when declined or on exception.
        /// </summary>
        public async Task<bool?> ChangeOnlineMode(bool wantOnline)
        {
            try
            {
                if (!await _CheckDisconnect(wantOnline ? ClientDisconnectReason.Online : ClientDisconnectReason.Offline, ConnectLocation?.DeepCopy()))
                    return null;

                _NotifyDisconnectAccepted("ChangeOnlineMode", wantOnline, ConnectLocation, ConnectLocation);

                var nlocation = ConnectLocation?.DeepCopy();

                // Immediately set IsConnectWantOnline to avoid possible overlaps
                IsConnectWantOnline = wantOnline;

                return await Task.Run(async () =>
                {
                    if (IsTraceControl)
                        Trace.TraceVerbose($"ChangeOnlineMode ({wantOnline})");

                    return await _launchLocation(wantOnline ? "Going online" : "Going offline", nlocation, wantOnline).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Trace.TraceExceptionFullMessage(ex);

                return null;
            }
        }

        /// <summary>
        /// A logout request is downgraded to a plain disconnect when no login is expected. Returns
        /// false if declined or on exception, and true once `_launchDisconnect` finishes.
        /// </summary>
        public async Task<bool> Disconnect(bool logout)
        {
            try
            {
                if (logout && !IsLoginExpected)
                    logout = false;

                if (!await _CheckDisconnect(logout ? ClientDisconnectReason.Logout : ClientDisconnectReason.Disconnect, ConnectLocation?.DeepCopy()))
                    return false;

                _NotifyDisconnectAccepted(logout ? "Logout" : "Disconnect", false, ConnectLocation, null);

                await Task.Run(async () =>
                {
                    if (IsTraceControl)
                        Trace.TraceVerbose($"Disconnect{(logout ? " (Logout)" : "")}");

                    await _launchDisconnect(logout).ConfigureAwait(false);
                }).ConfigureAwait(false);

                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceExceptionFullMessage(ex);

                return false;
            }
        }

        /// <summary>
        /// Proceeds when no hook is set, when the hook returns no task, or when the hook throws. A
        /// failing hook therefore never blocks the change.
        /// </summary>
        private async Task<bool> _CheckDisconnect(ClientDisconnectReason reason, ClientLocation location)
        {
            try
            {
                var task = CheckDisconnect?.CheckDisconnect(reason, location);

                return task == null || await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Trace.TraceExceptionFullMessage(ex);

                return true;
            }
        }

        /// <summary>
        /// Clears the current problem before raising the event. Handlers receive copies of both
        /// locations, and handler exceptions are traced and swallowed.
        /// </summary>
        private void _NotifyDisconnectAccepted(string source, bool isWantOnline, ClientLocation oldLocation, ClientLocation newLocation)
        {
            try
            {
                _notifyRemoveProblem();

                DisconnectAccepted?.Invoke(this, new ClientDisconnectAcceptedEventArgs(source, isWantOnline, oldLocation?.DeepCopy(), newLocation?.DeepCopy()));
            }
            catch (Exception ex)
            {
                Trace.TraceExceptionFullMessage(ex);
            }
        }

        public IClientCheckDisconnect CheckDisconnect { get; set; }

        public event EventHandler<ClientDisconnectAcceptedEventArgs> DisconnectAccepted;

        public event EventHandler<ClientUserLoginEventArgs> UserLogin;

        public event EventHandler<ClientTeamUpdateEventArgs> TeamUpdate;

        public bool IsAutoOffline
        {
            get
            {
                return _isAutoOffline;
            }
            set
            {
                SetProperty(ref _isAutoOffline, value);
            }
        }

        public bool? IsLocalCopyNeeded
        {
            get
            {
                return _isLocalCopyNeeded;
            }
            set
            {
                // Besides storing the value, passes `IsOnlineModeChangeable` and
                // `IsLocalCopyNeeded` as dependent property names.
                SetPropertyWithTestedDependants(ref _isLocalCopyNeeded, value, nameof(IsOnlineModeChangeable), nameof(IsLocalCopyNeeded));
            }
        }

        public bool IsForceLoadTests
        {
            get
            {
                return _isForceLoadTests;
            }
            set
            {
                SetProperty(ref _isForceLoadTests, value);
            }
        }

        public bool IsAthleteTestSyncEnabled
        {
            get
            {
                return _isAthleteTestSyncEnabled;
            }
            set
            {
                SetProperty(ref _isAthleteTestSyncEnabled, value);
            }
        }

        public bool IsRemoveRecordingData
        {
            get
            {
                return _isRemoveRecordingData;
            }
            set
            {
                SetProperty(ref _isRemoveRecordingData, value);
            }
        }

        public bool IsIgnoreDropped
        {
            get
            {
                return _isIgnoreDropped;
            }
            set
            {
                SetProperty(ref _isIgnoreDropped, value);
            }
        }

        /// <summary>
        /// These commands are initialised to null and have no setter, so they stay null.
        /// </summary>
        public ICommand OnlineCommand { get; } = null;

        public ICommand OfflineCommand { get; } = null;

        public ICommand LogoutCommand { get; } = null;

        public void SetLastError(string message, bool appendActionLog)
        {
            // Blank or whitespace-only messages are stored as null.
            _setLastError(string.IsNullOrWhiteSpace(message) ? null : message, appendActionLog, false, true);
        }

        /// <summary>
        /// Runs on the thread pool and tags the launch as user-initiated, as do `ModifyEntity` and
        /// `DeleteEntity`.
        /// </summary>
        public Task<ClientResult<IEntity>> CreateEntity(IEntity entity, EntityPart part = EntityParts.All, IProgressBarUpdate progress = null)
        {
            return Task.Run(async () =>
            {
                return await _launchCreateEntity(entity, part, progress, LaunchFlag.User).ConfigureAwait(false);
            });
        }

        public Task<ClientResult<IEntity>> ModifyEntity(IEntity entity, EntityPart part = EntityParts.All, IProgressBarUpdate progress = null)
        {
            return Task.Run(async () =>
            {
                return await _launchModifyEntity(entity, part, progress, LaunchFlag.User).ConfigureAwait(false);
            });
        }

        public Task<ClientResult<Tuple<EntityId, bool>>> DeleteEntity(IEntity entity, IProgressBarUpdate progress = null)
        {
            return Task.Run(async () =>
            {
                return await _launchDeleteEntity(entity, progress, LaunchFlag.User).ConfigureAwait(false);
            });
        }

        public Task<ClientResult> RunCommand(string cmd, IProgressBarUpdate progress = null)
        {
            return Task.Run(async () =>
            {
                if (ClientTrace.IsTraceControl)
                    Trace.TraceVerbose($"RunCommand ({cmd})");

                return await _launchRunCommand(cmd, progress).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Clears unload, load and remove-data demand state, in that order.
        /// </summary>
        private void _DemandClear()
        {
            _DemandUnloadClear();
            _DemandLoadClear();
            _DemandRemoveDataClear();
        }

        /// <summary>
        /// Under the test-loader lock, stores the required flag, forgets what was loaded, and
        /// empties the task queue, sync athlete ids and sync token cache.
        /// </summary>
        private void _TestLoaderClear(bool required = true)
        {
            using (_testLoaderLocker.Lock())
            {
                _testLoaderRequired = required;
                _testLoaderLoaded = null;
                _testLoaderTaskQueue.Clear(true);
                _testSyncAthleteIds.Clear();
                _testSyncTokenCache.Clear();

                if (ClientTrace.IsTraceDemandQueue)
                    Trace.TraceVerbose($"Test loader cleared ({(required ? "" : "not ")}required)");
            }
        }

        /// <summary>
        /// Only a currently required loader is cleared, and it is left not required. The check and
        /// the clear take the lock separately.
        /// </summary>
        private void _ResetTestLoaderRequired()
        {
            using (_testLoaderLocker.Lock())
            {
                if (!_testLoaderRequired)
                    return;
            }

            _TestLoaderClear(false);
        }

        /// <summary>
        /// `_TestLoad` queues the ids and hands back its task. The loader launch is then started so
        /// queued work can run, and the queued task is returned.
        /// </summary>
        private Task<ClientResult> _TestLoadAsync(IEnumerable<EntityId> loadIds, bool force = false)
        {
            _TestLoad(loadIds, out Task<ClientResult> task, false, force);

            _TestLoaderLaunchBegin();

            return task;
        }

        /// <summary>
        /// The sync athlete set is updated, possibly launching a test update, before the athletes'
        /// tests are queued for loading. A null collection throws.
        /// </summary>
        public async Task<ClientResult> LoadAthleteTests(IEnumerable<EntityId> athleteIds, TestSyncAthletesOption testSyncAthletesOption)
        {
            if (athleteIds == null)
                throw new ArgumentNullException(nameof(athleteIds));

            if (ClientTrace.IsTraceControl)
                Trace.TraceVerbose($"LoadAthleteTests ({athleteIds.Count()})");

            await UpdateTestSyncAthletes(athleteIds, testSyncAthletesOption).ConfigureAwait(false);

            return await _TestLoadAsync(athleteIds).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false with no change when sync is disabled, the option is `NoChange`, or every
        /// new id is already present. With existing {A,C} and new {A}, C is kept even under
        /// `SetAthletesAndSync`. With existing {A,C} and new {B}, set gives {B} and add gives
        /// {A,B,C}.
        /// </summary>
        private async Task<bool> UpdateTestSyncAthletes(IEnumerable<EntityId> athleteIds, TestSyncAthletesOption testSyncAthletesOption)
        {
            if (!IsAthleteTestSyncEnabled || testSyncAthletesOption == TestSyncAthletesOption.NoChange)
                return false;

            // Only athlete ids are kept, each mapped to its main id (falling back to itself). Each
            // lookup takes the cache lock once.
            var newIds = athleteIds.Where(id => id.Entity == EntityType.Athlete).Select(id => _findMainIdLocked(id, null) ?? id).ToHashSet();

            if (_testSyncAthleteIds.IsSupersetOf(newIds))
                return false;

            if (testSyncAthletesOption == TestSyncAthletesOption.SetAthletesAndSync)
                _testSyncAthleteIds = newIds;
            else
                _testSyncAthleteIds.AddRange(newIds);

            // A test update is launched only when a local provider exists; the set is updated
            // either way.
            if (LocalProvider != null)
                await _launchTestUpdate().ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Empties the sync athlete set without launching any update.
        /// </summary>
        public void ClearTestSyncAthletes()
        {
            _testSyncAthleteIds.Clear();
        }

        /// <summary>
        /// Like the wrappers below, this runs the matching `_launch*` method on the thread pool and
        /// returns its result unchanged.
        /// </summary>
        public Task<ClientResult> DownloadSaveData(IEnumerable<EntityId> ids, IProgressBarUpdate progress = null, ICancel cancel = null, bool isBackground = false)
        {
            return Task.Run(async () =>
            {
                return await _launchDownloadSave(ids, progress, cancel, isBackground).ConfigureAwait(false);
            });
        }

        public Task<ClientSaveJumpResult> SaveJumps(ClientSaveJumpInput input, IProgressBarUpdate progress = null)
        {
            return Task.Run(async () =>
            {
                return await _launchSaveJumps(input, progress).ConfigureAwait(false);
            });
        }

        public Task<ClientResult> ModifyAttributes(IEnumerable<EntityId> sourceIds, IEnumerable<EntityId> addValueIds, IEnumerable<EntityId> removeValueIds, IProgressBarUpdate progress = null, ICancel cancel = null)
        {
            return Task.Run(async () =>
            {
                return await _launchModifyAttributes(sourceIds, addValueIds, removeValueIds, progress, cancel).ConfigureAwait(false);
            });
        }

        public Task<ClientResult> MergeRecords(EntityId dest, IEnumerable<EntityId> sources, IProgressBarUpdate progress = null, ICancel cancel = null)
        {
            return Task.Run(async () =>
            {
                return await _launchMergeRecords(dest, sources, progress, cancel).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// The single-source overload wraps `source` in a one-element list and uses the same merge
        /// as the list version.
        /// </summary>
        public Task<ClientResult> MergeRecords(EntityId dest, EntityId source, IProgressBarUpdate progress = null, ICancel cancel = null)
        {
            return Task.Run(async () =>
            {
                return await _launchMergeRecords(dest, new List<EntityId>() { source }, progress, cancel).ConfigureAwait(false);
            });
        }

        public Task<ClientResult> DeleteRecords(IEnumerable<EntityId> ids, IProgressBarUpdate progress = null, ICancel cancel = null)
        {
            return Task.Run(async () =>
            {
                return await _launchDeleteRecords(ids, progress, cancel).ConfigureAwait(false);
            });
        }

        public Task<ClientResult> UnhideRecords(IEnumerable<EntityId> ids, IProgressBarUpdate progress = null, ICancel cancel = null)
        {
            return Task.Run(async () =>
            {
                return await _launchUnhideRecords(ids, progress, cancel).ConfigureAwait(false);
            });
        }
    }
}
