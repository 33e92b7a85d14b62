using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;

namespace ELTENOR.Client
{
    /// <summary>
    /// The client service.
    /// Provides a model for device, athlete, attribute and test.
    /// </summary>
    public partial class ClientService : BaseService, IClientService
    {
        #region Demand

        /// <summary>
        /// Test loader.
        /// </summary>
        /// <param name="loadIds">Athlete ids to load.</param>
        /// <param name="force">Force a load.</param>
        /// <returns>Result task.</returns>
        private bool _TestLoad(IEnumerable<EntityId> loadIds, out Task<ClientResult> task, bool launch = true, bool force = false)
        {
            using (_testLoaderLocker.Lock())
            {
                // required
                if ((!_testLoaderRequired && !force) || loadIds == null)
                {
                    // Loading is disabled or no ids were given, so report success without queuing
                    // anything and tell the caller nothing was added.
                    task = Task.FromResult(ClientResult.Ok);
                    return false;
                }

                // override
                if (_testLoaderTaskQueue.IsOverride)
                {
                    // A load-all request is already queued and covers every id, so the caller
                    // shares that pending task instead of queuing ids one by one.
                    task = _testLoaderTaskQueue.LastTask;
                    return true;
                }

                // take athletes and tests only
                loadIds = loadIds.Where(entityId => entityId != null && (entityId.Entity == ELTENOR.Model.EntityType.Athlete || entityId.Entity == EntityType.Test));
                // The filters below are deferred LINQ queries, so each Any() or foreach re-runs
                // the whole chain against the current loaded set and queue. They stay consistent
                // only because all of it runs under the loader lock.
                if (!loadIds.Any())
                {
                    task = Task.FromResult(ClientResult.Ok);
                    return false;
                }

                // skip already loaded
                if (_testLoaderLoaded != null)
                {
                    if (ClientTrace.IsTraceDemandQueue)
                    {
                        foreach (var entityId in loadIds.Where(entityId => _testLoaderLoaded.Contains(entityId)))
                        {
                            Trace.TraceVerbose($"Test loader - Already loaded {entityId}");
                        }
                    }
                    // Ids already in the accumulated loaded set are dropped, so an athlete is
                    // fetched from the live source at most once until it is removed from that set.
                    loadIds = loadIds.Where(entityId => !_testLoaderLoaded.Contains(entityId));
                }

                // skip already queued
                if (_testLoaderTaskQueue.Count > 0)
                {
                    if (ClientTrace.IsTraceDemandQueue)
                    {
                        foreach (var entityId in loadIds.Where(entityId => _testLoaderTaskQueue.Contains(entityId)))
                        {
                            Trace.TraceVerbose($"Test loader queue ({_testLoaderTaskQueue.Count}) - Already queued {entityId}");
                        }
                    }
                    // Ids already queued are dropped so a repeated demand joins the pending batch
                    // rather than adding duplicates.
                    loadIds = loadIds.Where(entityId => !_testLoaderTaskQueue.Contains(entityId));
                }

                // anything?
                if (!loadIds.Any())
                {
                    // Everything asked for is already loaded or queued. The caller gets the
                    // queue's last task to await, and false because nothing new was added.
                    task = _testLoaderTaskQueue.LastTask;
                    return false;
                }

                // queue
                task = Task.FromResult(ClientResult.Ok);
                // The out task is overwritten on each add, so the caller ends up with the task
                // from the last id added. Tasks of one batch are assumed to share a completion.
                foreach (var loadId in loadIds)
                {
                    if (_testLoaderTaskQueue.Add(loadId, out task) && ClientTrace.IsTraceDemandQueue)
                    {
                        Trace.TraceVerbose($"Test loader queue ({_testLoaderTaskQueue.Count}) - Added {loadId}");
                    }
                }
            }

            // launch
            if (launch)
            {
                // Launching happens outside the lock because the launch path takes the same lock
                // again and may start work.
                _TestLoaderLaunchBegin();
            }

            return true;
        }

        /// <summary>
        /// Test loader.
        /// </summary>
        /// <param name="athleteId">Athlete id.</param>
        /// <returns>Result.</returns>
        private bool _TestLoadAthlete(Guid athleteId, out Task<ClientResult> task)
        {
            // Wraps a single athlete id as an EntityId and always launches. Loading is not forced,
            // so it is ignored once loading is no longer required.
            return _TestLoad(new List<EntityId>() { ELTENOR.Model.EntityId.FromValue(ELTENOR.Model.EntityType.Athlete, athleteId) }, out task, launch: true, force: false);
        }

        /// <summary>
        /// Test loader.
        /// </summary>
        /// <param name="task">Pending task.</param>
        /// <param name="launch">Launch the loader.</param>
        /// <returns>Result.</returns>
        private bool _TestLoadAll(out Task<ClientResult> task, bool launch = true)
        {
            // Unlike _TestLoad there is no force option here, so once a load-all has been
            // extracted (which clears the required flag) further load-all requests are ignored.
            using (_testLoaderLocker.Lock())
            {
                // required
                if (!_testLoaderRequired)
                {
                    task = Task.FromResult(ClientResult.Ok);
                    return false;
                }

                // queue (pending completion)
                if (!_testLoaderTaskQueue.AddOverride(out task))
                {
                    // The override was not added, so the out task is the one already pending. True
                    // tells the caller to await it, and a second launch is skipped.
                    return true;
                }
            }

            // launch
            if (ClientTrace.IsTraceDemandQueue)
            {
                Trace.TraceVerbose($"Test loader - Load all");
            }
            if (launch)
            {
                // Launch is false when called from _taskTestLoader, which extracts the request
                // itself so the queued override is consumed in place rather than run twice.
                _TestLoaderLaunchBegin();
            }

            return true;
        }

        /// <summary>
        /// Launch test loader.
        /// </summary>
        private void _TestLoaderLaunchBegin()
        {
            // already executing?
            using (_testLoaderLocker.Lock())
            {
                // The queue reports it is not available, so no new extraction is started from
                // here.
                if (!_testLoaderTaskQueue.IsAvailable)
                {
                    return;
                }
            }

            // launch
            if (ClientTrace.IsTraceDemandQueue)
            {
                Trace.TraceVerbose($"Test loader initiated");
            }
            // The extraction takes the lock again. The gap after the check above is tolerated
            // because Extract itself decides under the lock what to hand out.
            var ids = _GetTestLoaderIds();
            
            // any tasks?
            if (ids.Item2 != null)
            {
                // launch async
                Task.Run(async () =>
                {
                    // do load
                    await _launchTestLoader(ids.Item1, ids.Item2).ConfigureAwait(false);
                });
            }
        }

        /// <summary>
        /// Update the loading requirements, extract ids to load.
        /// </summary>
        /// <returns>Pending load.</returns>
        private Tuple<List<EntityId>, TaskCompletionSource<ClientResult>> _GetTestLoaderIds()
        {
            using (_testLoaderLocker.Lock())
            {
                // Item1 holds the ids to load, or null for load-all. Item2 is the completion
                // source for the waiters, or null when nothing is pending.
                var result = _testLoaderTaskQueue.Extract();

                // new tasks
                if (result.Item2 == null)
                {
                    return result;
                }

                // block further loading
                var loadIds = result.Item1;
                if (loadIds == null)
                {
                    // A null id list means load-all. Clearing the required flag makes later
                    // non-forced demands return immediately, because after load-all every athlete
                    // is in the cache.
                    _testLoaderRequired = false;
                    if (ClientTrace.IsTraceDemandQueue)
                    {
                        Trace.TraceVerbose($"Test loader - Loading all");
                    }
                }
                else
                {
                    if (ClientTrace.IsTraceDemandQueue)
                    {
                        Trace.TraceVerbose($"Test loader queue ({_testLoaderTaskQueue.Count}) - Emptied {loadIds.TypeCountString()}");
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Set loaded athletes.
        /// </summary>
        /// <param name="loadedIds">Loaded athlete ids.</param>
        /// <returns>True if added.</returns>
        private bool _SetTestLoaderLoaded(IEnumerable<EntityId> loadedIds)
        {
            if (loadedIds == null)
            {
                return false;
            }

            using (_testLoaderLocker.Lock())
            {
                // accumulate
                if (_testLoaderLoaded == null)
                {
                    // The loaded set is created lazily, and a null set means nothing has been
                    // recorded as loaded yet.
                    _testLoaderLoaded = new HashSet<EntityId>();
                }
                _testLoaderLoaded.AddRange(loadedIds);
                return true;
            }
        }

        /// <summary>
        /// Removes ids from the loaded set so a later demand fetches them again. Returns true only
        /// if at least one id was actually present.
        /// </summary>
        private bool _RemoveTestLoaderLoaded(IEnumerable<EntityId> removeIds)
        {
            if (removeIds == null)
            {
                return false;
            }

            using (_testLoaderLocker.Lock())
            {
                if (_testLoaderLoaded == null)
                {
                    return false;
                }

                bool removed = false;
                foreach (var entityId in removeIds)
                {
                    if (_testLoaderLoaded.Remove(entityId))
                    {
                        removed = true;
                    }
                }
                return removed;
            }
        }

        /// <summary>
        /// Get loaded athlete ids.
        /// </summary>
        /// <returns>Loaded athlete ids.</returns>
        private HashSet<EntityId> _GetTestLoaderLoaded()
        {
            // Returns a copy taken under the lock, so callers can enumerate it while other threads
            // change the loaded set. It is never null.
            using (_testLoaderLocker.Lock())
            {
                var collection = _testLoaderLoaded;
                return (collection == null?
                    null : collection.ToHash()) ?? new HashSet<EntityId>();
            }
        }

        /// <summary>
        /// Test Loader execute task.
        /// </summary>
        /// <param name="loadIds">Ids to load.</param>
        /// <param name="completion">TaskCompletionSource to notify result.</param>
        /// <returns>Result task.</returns>
        private async Task<ClientResult> _launchTestLoader(List<EntityId> loadIds, TaskCompletionSource<ClientResult> completion)
        {
            // The reset launcher owns the context and the mutexes taken below. Disposing it on
            // exit is expected to release them on both success and failure.
            using (var _launcher = CreateLauncherReset(nameof(_launchTestLoader)))
            using (var updater = new ClientUpdater(BackgroundSequence, _appendActionLogItem, ClientProcessType.Load, runOnlyErrorWarningCancel: true))
            try
            {
                // initialise
                var context = _launcher.Context = GetCreateContext();

                // lock
                (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();
                (await _launcher.LockMutex(_testLoaderMutex).ConfigureAwait(false)).ThrowIfError();

                // do load
                var result = await _taskTestLoader(context, loadIds, forceAll: false).ConfigureAwait(false);

                // update
                PromptCache();

                // error?
                result.ThrowIfError();

                // notify
                completion?.TrySetResult(result);

                // done
                return result;
            }
            catch (Exception e)
            {
                // notify
                completion?.TrySetException(e);

                // failed
                updater?.Exception("Failed to load test records", e);
                // commit: false records the message without committing it.
                _setLastError($"Test load error - {e.CompositeMessage()}", appendActionLog: false);
                return new ClientResult(e);
            }
        }

        /// <summary>
        /// Test Loader execute task. The caller will handle errors.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="loadIds">Athlete ids to load (null for all tests)</param>
        /// <param name="forceAll">If true then forces load all tests.</param>
        /// <param name="parentOuter">Optional parent progress for nested progress. If null a background progress is opened or used.</param>
        /// <returns>Result.</returns>
        private async Task<ClientResult> _taskTestLoader(IClientContext context, List<EntityId> loadIds, bool forceAll, IProgressUpdater parentOuter = null)
        {
            // get provider
            var liveProvider = LiveProvider;
            // Load-all applies when forced or when no ids are given. In that case the ids are
            // rebuilt below from every athlete not yet loaded.
            var isLoadAll = forceAll || loadIds == null;

            using (CreateLauncher($"{nameof(_taskTestLoader)} ({(isLoadAll ? "All" : "Ids")})"))
            using (var outer = parentOuter?.Snapshot(1) ?? new ClientUpdater(OuterSequence, 0))
            using (var updater = CreateProviderUpdater(liveProvider))
            {
                // monitor
                string things = "";
                TaskCompletionSource<ClientResult> forcedCompletion = null;
                try
                {
                    // get provider
                    if (liveProvider == null)
                    {
                        // none available
                        throw new ClientException("Invalid provider");
                    }
                    context.CheckCancel(nameof(_taskTestLoader));

                    // forced = load all
                    if (forceAll)
                    {
                        // take request from queue (so don't re-load)
                        if (_TestLoadAll(out var loadAllTask, false))
                        {
                            var extracted = _GetTestLoaderIds();
                            forcedCompletion = extracted.Item2;
                        }
                    }

                    // setup test ids = null
                    if (isLoadAll)
                    {
                        var loaded = _GetTestLoaderLoaded();
                        var allIds = GetEntityIds(ELTENOR.Model.EntityType.Athlete);
                        // Load-all asks only for athletes missing from the loaded set. For
                        // example, with 10 athletes and 3 already loaded, 7 are requested.
                        loadIds = allIds.Where(id => !loaded.Contains(id)).ToList();
                    }

                    // end early
                    if (loadIds.Count == 0)
                    {
                        // Nothing is left to load. Only load-all reports this, because an empty
                        // demand list is not worth a message.
                        if (outer.IsAlive && isLoadAll)
                        {
                            outer.Information("No tests and recordings required loading");
                        }
                        outer.Sync();
                        forcedCompletion?.TrySetResult(ClientResult.Ok);
                        return ClientResult.Ok;
                    }
                    context.CheckCancel(nameof(_taskTestLoader));

                    // load which
                    var athleteIds = loadIds.Where(e => e.Entity == ELTENOR.Model.EntityType.Athlete).ToList();
                    var jumpIds = loadIds.Where(e => e.Entity == ELTENOR.Model.EntityType.Test).ToList();
                    ClientSyncInput athleteInput = athleteIds.Count == 0? null : ClientSyncInput.BuildAthletes(athleteIds,
                        ELTENOR.Model.EntityTypeFlag.Athlete | ELTENOR.Model.EntityTypeFlag.AttributeValue | ELTENOR.Model.EntityTypeFlag.None |
                        ELTENOR.Model.EntityTypeFlags.Media);
                    var testInput = jumpIds.Count == 0 ? null : ClientSyncInput.BuildTests(jumpIds,
                        ELTENOR.Model.EntityTypeFlag.Athlete | ELTENOR.Model.EntityTypeFlag.AttributeValue | ELTENOR.Model.EntityTypeFlag.None |
                        ELTENOR.Model.EntityTypeFlags.Media);
                    var athleteThingDescription = athleteInput?.Things;
                    var testThingDescription = testInput?.Things;
                    // Builds the suffix from whichever parts are non-empty. With both present it
                    // reads "<athletes> and <tests>", and with neither it is empty.
                    things = athleteThingDescription.IsEmptyOrWhiteSpace() ? testThingDescription.IsEmptyOrWhiteSpace() ? "" : testThingDescription
                        : testThingDescription.IsEmptyOrWhiteSpace() ? athleteThingDescription : $"{athleteThingDescription} and {testThingDescription}";
                    // The second argument is 0 when outer is alive, else 1.
                    outer.Count($"Loading tests and recordings{things}", outer.IsAlive ? 0 : 1);
                    var info = "";

                    // load athletes
                    if (athleteInput != null)
                    {   
                        var result = await liveProvider.Load(updater, athleteInput).ConfigureAwait(false);
                        result.Result.ThrowIfError();
                        // Without a local provider the sync tokens come from this live load, so
                        // they are kept here for later incremental syncs.
                        if (LocalProvider == null)
                        {
                            // filled from cache load
                            _testSyncTokenCache.UpdateSyncTokens(_testSyncAthleteIds, result.Tokens);
                        }
                        // Results pass through the permission filter before reaching the cache, so
                        // entities the user cannot see are never cached.
                        var filtered = PermissionFilter(result).Item1;
                        context.CheckCancel(nameof(_taskTestLoader));

                        // update
                        _UpdateCache(filtered, updater, ClientProcessType.Load);
                        info += $" - {filtered.ResultInfo}";
                    }

                    // load jumps
                    if (testInput != null)
                    {
                        var result = await liveProvider.Load(updater, testInput).ConfigureAwait(false);
                        result.Result.ThrowIfError();
                        var filtered = PermissionFilter(result).Item1;
                        context.CheckCancel(nameof(_taskTestLoader));

                        // update
                        _UpdateCache(filtered, updater, ClientProcessType.Load);
                        info += $" - {filtered.ResultInfo}";
                    }

                    // add to loaded
                    _SetTestLoaderLoaded(loadIds);

                    // done
                    outer.Value($"Loaded tests and recordings{things}{info}", 1, ProgressState.Done, forceAll? ProgressLogged.Yes : ProgressLogged.Yes);
                    PromptCache();
                    var resultOK = ClientResult.Ok;
                    // forcedCompletion is only set when this call extracted the queued load-all,
                    // so those waiters finish with this call's result.
                    forcedCompletion?.TrySetResult(resultOK);
                    return resultOK;
                }
                catch (Exception e)
                {
                    // forced load all has already eaten its load requirement, so notify its waiters
                    forcedCompletion?.TrySetException(e);
                    updater?.Sync();
                    outer.Exception($"Failed to load tests and recordings{things}", e);
                    return new ClientResult(e);
                }
            }
        }

        #endregion Demand

        #region Bulk actions

        /// <summary>
        /// Acquire a mutex to perform bulk mutation operations.
        /// </summary>
        /// <param name="type">Mutex type.</param>
        /// <returns>Result.</returns>
        internal async Task<ClientResult> LockBulkMutex(IClientContext context, ClientServiceBulkMutexType type)
        {
            // wait until update is finished, otherwise new action can starve update
            if (type == ClientServiceBulkMutexType.Update)
            {
                // Update waits for exclusive use, meaning the count must be zero. Actions only
                // increment the count, so without this loop a steady run of actions could starve
                // the update.
                while (true)
                {
                    // cancelled
                    if (context.CancellationToken.IsCancellationRequested)
                    {
                        return new ClientResult("Bulk mutex lock cancelled");
                    }

                    // reserve bulk update
                    using (_bulkMutexLocker.Lock())
                    {
                        if (_bulkMutexCount == 0)
                        {
                            // The flag marks that an update holds the bulk mutex. It is cleared by
                            // ReleaseBulkMutex when an Update is released.
                            _bulkUpdateFlag = true;
                            _bulkMutexCount++;
                            return ClientResult.Ok;
                        }
                    }

                    // wait then try again
                    await Task.Delay(ClientService.DemandUnloadRateLimit, context.CancellationToken).ConfigureAwait(false);
                }
            }

            // cancelled
            if (context.CancellationToken.IsCancellationRequested)
            {
                return new ClientResult("Bulk mutex lock cancelled");
            }

            // shared lock, count, block update
            using (_bulkMutexLocker.Lock())
            {
                // Non-update types share the mutex and only add to the count. Action is also
                // counted separately so _BulkActionPause can wait on actions alone.
                _bulkMutexCount++;
                if (type == ClientServiceBulkMutexType.Action)
                {
                    _bulkActionCount++;
                }
                return ClientResult.Ok;
            }
        }

        /// <summary>
        /// Release bulk mutex.
        /// </summary>
        /// <param name="type">Mutex type.</param>
        internal void ReleaseBulkMutex(ClientServiceBulkMutexType type)
        {
            using (_bulkMutexLocker.Lock())
            {
                // Each count is decremented only when positive, so a stray release never drives a
                // count negative.
                if (type == ClientServiceBulkMutexType.Action && _bulkActionCount > 0)
                {
                    _bulkActionCount--;
                }
                if (_bulkMutexCount > 0)
                {
                    _bulkMutexCount--;
                }
                if (_bulkUpdateFlag && type == ClientServiceBulkMutexType.Update)
                {
                    _bulkUpdateFlag = false;
                }
            }
        }

        /// <summary>
        /// Get bulk mutex action count.
        /// </summary>
        /// <returns>Count.</returns>
        private int _GetBulkActionCount()
        {
            using (_bulkMutexLocker.Lock())
            {
                return _bulkActionCount;
            }
        }

        /// <summary>
        /// Wait for bulk actions to finish.
        /// </summary>
        /// <returns>Result.</returns>
        private async Task<ClientResult> _BulkActionPause(ICancel context)
        {
            // Polls at the rate-limit interval until no bulk actions remain. Cancellation during
            // the delay throws instead of returning.
            while (true)
            {
                // cancelled
                if (context.CancellationToken.IsCancellationRequested)
                {
                    return new ClientResult("Bulk mutex pause cancelled");
                }

                // interrogate
                if (_GetBulkActionCount() == 0)
                {
                    return ClientResult.Ok;
                }

                // wait then try again
                await Task.Delay(ClientService.DemandUnloadRateLimit, context.CancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Observable athletes, local providers only.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<ELTENOR.Model.Athlete> GetObservableAthletes()
        {
            return _ObservableAthletes(true);
        }

        /// <summary>
        /// Observable athlete media, local providers only.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<ELTENOR.Model.AthleteMedia> GetObservableAthleteMedia()
        {
            return _ObservableAthleteMedia(true);
        }

        /// <summary>
        /// Observable attribute types, local providers only.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<AttributeTypeExtra> GetObservableAttributeTypes()
        {
            return _ObservableAttributeTypes(true);
        }

        /// <summary>
        /// Observable attribute types, local providers only.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<AttributeTypeExtra> GetObservableAttributeTypes(AttributeScope scope, bool isFilterUnused)
        {
            return _ObservableAttributeTypes(Tuple.Create(scope, isFilterUnused));
        }

        /// <summary>
        /// Observable attribute values, local providers only.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<AttributeValueExtra> GetObservableAttributeValues()
        {
            return _ObservableAttributeValues(true);
        }

        /// <summary>
        /// Observable attribute values, local providers only.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<AttributeValueExtra> GetObservableAttributeValues(Guid attributeTypeId, bool isFilterUnused)
        {
            return _ObservableAttributeValues(Tuple.Create(attributeTypeId, isFilterUnused));
        }

        /// <summary>
        /// Observable recordings of all athletes.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<ELTENOR.Model.Recording> GetObservableRecordings()
        {
            return _ObservableRecordings(true);
        }

        /// <summary>
        /// Observable recordings of one athlete.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<ELTENOR.Model.Recording> GetObservableRecordings(Guid athleteId)
        {
            return _ObservableRecordings(athleteId);
        }

        /// <summary>
        /// Observable tests of all athletes.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<ELTENOR.Model.Jump> GetObservableTests()
        {
            return _ObservableTests(true);
        }

        /// <summary>
        /// Observable tests of one athlete.
        /// </summary>
        /// <param name="athleteId">Athlete id.</param>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<ELTENOR.Model.Jump> GetObservableTests(Guid athleteId)
        {
            return _ObservableTests(athleteId);
        }

        /// <summary>
        /// Observable tests of athletes.
        /// </summary>
        /// <param name="athleteIds">Athletes ids.</param>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<ELTENOR.Model.Jump> GetObservableTests(List<Guid> athleteIds)
        {
            return _ObservableTestsExtra(athleteIds);
        }

        /// <summary>
        /// Observable tests of athletes and corresponding recordings..
        /// </summary>
        /// <param name="athleteIds">Athletes ids.</param>
        /// <returns>Collection and load result task.</returns>
        internal Tuple<ObservableCollectionEx<JumpRecording>, Task<ClientResult>> GetObservableTestRecordingsAndTask(List<Guid> athleteIds)
        {
            return _ObservableTestRecordingsExtraAndTask(athleteIds);
        }

        /// <summary>
        /// Observable of athlete, tests and recordings that are hidden.
        /// </summary>
        /// <returns>Collection.</returns>
        internal ObservableCollectionEx<IEntity> GetObservableHiddenEntities()
        {
            return _ObservableHiddenEntities(true);
        }
        
        /// <summary>
        /// Bulk operation started.
        /// </summary>
        /// <param name="updateAfter">Cache update after operation required.</param>
        private void _BulkOperationStarted(bool updateAfter)
        {
            using (_cacheRateLimitLocker.Lock())
            {
                // Nested bulk operations are counted. A cache update is requested after the last
                // one ends if any of them asked for it.
                _bulkOperationCount++;
                if (updateAfter)
                {
                    _bulkOperationUpdateAfter = true;
                }
            }
        }

        /// <summary>
        /// Bulk operation stopped.
        /// A delay is inserted before the update action in order to give
        /// the Dispatcher time to update active bindings (the indefinite delay
        /// of the Demand Task does not necessarily encourage Dispatch updates).
        /// </summary>
        private async void _BulkOperationStopped()
        {
            // update cache
            bool update;
            using (_cacheRateLimitLocker.Lock())
            {
                // stray stop?
                if (_bulkOperationCount == 0)
                {
                    // A stop with no matching start is ignored, which keeps the count from going
                    // negative when an operation is disposed twice.
                    return;
                }

                // more?
                if (--_bulkOperationCount != 0)
                {
                    return;
                }
                update = _bulkOperationUpdateAfter;
                // The flag is reset under the lock, so only the last stop of a nested run triggers
                // the update, and only once.
                _bulkOperationUpdateAfter = false;
            }

            // give Dispatcher the chance to update
            if (DispatcherService.IsDispatcherThread())
            {
                // Yields off the dispatcher thread so pending binding updates can run before the
                // cache refresh.
                await Task.Delay(1).ConfigureAwait(false);
            }

            // update
            PromptCache();
            if (update)
            {
                _ManualUpdateLaunchBegin();
            }
        }

        /// <summary>
        /// Is bulk operation active.
        /// </summary>
        /// <returns>Yes/no.</returns>
        private bool IsBulkOperationActive()
        {
            using (_cacheRateLimitLocker.Lock())
            {
                return _bulkOperationCount > 0;
            }
        }

        /// <summary>
        /// Public interface to start a bulk operation.
        /// Stop the operation by disposing the result.
        /// </summary>
        /// <param name="updateAfter">Cache update after operation required.</param>
        /// <returns>Disposable.</returns>
        public IDisposable BulkOperation(bool updateAfter)
        {
            _BulkOperationStarted(updateAfter);
            // Disposing the result calls _BulkOperationStopped, which is async void. Its update
            // runs after Dispose returns, and any exception there is not seen by the caller.
            return new DisposeAction(_BulkOperationStopped);
        }

        /// <summary>
        /// Prompted cache update.
        /// </summary>
        private void CheckPromptCache()
        {
            // during bulk actions use a rate limited update
            if (IsBulkOperationActive())
            {
                // During bulk operations many changes would each trigger a refresh, so they are
                // merged into rate-limited updates.
                RateLimitedPromptCache();
                return;
            }

            // update immediately
            PromptCache();
        }

        /// <summary>
        /// Rate limitted prompt cache. Multiple calls only result in two updates (if no calls cancel). 
        /// </summary>
        private async void RateLimitedPromptCache()
        {
            // update cache info immediately
            _updateCacheInfo();

            // count
            int count;
            bool isBulk;
            using (_cacheRateLimitLocker.Lock())
            {
                // block?
                _cacheRateLimitedPrompt++;
                // Only the first caller in a window runs the timer. Later callers just raise the
                // count, and that same timer picks up their changes.
                if (_cacheRateLimitedPrompt > 1)
                {
                    // during a time out we will update anyway
                    return;
                }
            }
            await Task.Delay(DemandUnloadRateLimit).ConfigureAwait(false);
            using (_cacheRateLimitLocker.Lock())
            {
                // cancelled?
                if (_cacheRateLimitedPrompt == 0)
                {
                    // A count reset to zero elsewhere cancels this pending update.
                    return;
                }

                // more to come?
                count = _cacheRateLimitedPrompt;
                isBulk = IsBulkOperationActive();
            }

            // delay again?
            if (isBulk || count > 1)
            {
                // The extra delay grows by one rate-limit interval for each call beyond the first,
                // up to 9 intervals, and is always 9 while a bulk operation is active. For
                // example, 4 calls outside bulk give a delay of 3 intervals.
                var delay = isBulk ? 9 * DemandUnloadRateLimit : (count - 1) * DemandUnloadRateLimit;
                if (delay > 9 * DemandUnloadRateLimit)
                {
                    delay = 9 * DemandUnloadRateLimit;
                }
                await Task.Delay(delay).ConfigureAwait(false);

                // cancelled?
                using (_cacheRateLimitLocker.Lock())
                {
                    // cancelled?
                    if (_cacheRateLimitedPrompt == 0)
                    {
                        return;
                    }
                }
            }
            
            // request cache update
            PromptCache();
        }

        #endregion Bulk actions
    }
}
