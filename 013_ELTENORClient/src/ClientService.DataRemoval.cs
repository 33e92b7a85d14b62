/*
 * Collects entity ids into two deferred batches and processes each batch on a background task: one
 * batch removes locally synchronised record data, the other unloads loaded data from the in-memory
 * cache. Enqueue methods add ids to a list and a seen set under _demandLoadLocker. Unless a run is
 * already flagged as launching, they start one, which sets the flag, waits a rate-limit delay so
 * more ids can join, takes the bulk action mutex and a per-pipeline mutex, clears the flag and
 * drains the queue. Removal unloads still-eligible entities from the cache and hands them to the
 * local provider as a transfer, while unloading only drops data from the cache. Cache reads and
 * changes run under _cacheLocker; where both locks are held, _cacheLocker is taken first.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Model;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;


namespace ELTENOR.Client
{
	// An asynchronous service API to server providers
	// - typically inherited by a singleton object encapsulating access to the provider
	public partial class ClientService : BaseService, IClientService
	{
		#region Members

		/// <summary>
		/// Queues for local data removal every cached recording whose data is available in both
		/// master and local stores, is not generated and is not protected. The source type, live
		/// state and LocalProvider checks are repeated later under lock by _DemandRemoveData; doing
		/// them here first lets an ineligible client return before it scans the cache.
		/// </summary>
		private async Task _RemoveRecordingData()
		{
			if (!IsRemoveRecordingData) { return; }

			if (!GetCacheSourceType().IsLocalOrOffline() || !LiveServiceState.IsOnlineOrOfflineOrDropped() || LocalProvider == null) { return; }

			// The predicate keeps only recordings whose data exists in both stores, so a record
			// with no local data is never queued for removal.
			IList<EntityId> ids = FindCachedRecordIds<Recording>(EntityType.Recording, r => r.DataState.IsAvailableBoth() && !r.IsGenerated && !_cacheProtectData.ContainsKey(r.EntityId));
			// No candidates means nothing is queued and no removal run is started.
			if (ids.Count == 0) { return; }

            // Uses the locked variant because queuing reads visible entities from the cache.
            _DemandRemoveDataLocked(ids);
        }

        /// <summary>
        /// Wraps _DemandRemoveData in _cacheLocker so its cache lookups see a consistent cache; the
        /// lock order is the cache lock first, then _demandLoadLocker inside the callee.
        /// </summary>
        private void _DemandRemoveDataLocked(IEnumerable<EntityId> entityIds, bool launch = true)
        {
            using (_cacheLocker.Lock())
            {
                _DemandRemoveData(entityIds, launch);
            }
        }

        // Can assume caller has already locked cache
        private void _DemandRemoveData(IEnumerable<EntityId> entityIds, bool launch = true)
        {
            // _demandLoadLocker guards the removal queue, its seen set and the launching flag,
            // which the launch and drain methods also read and reset.
            using (_demandLoadLocker.Lock())
            {
                // A null or empty id list, or a missing cache, returns without queuing or
                // launching anything.
                if (entityIds == null || _cache == null || !entityIds.Any()) { return; }

                // Repeated under the lock, so a change in source type, live state or local
                // provider since the caller checked drops the whole request without launching a
                // run.
                if (!(GetCacheSourceType().IsLocalOrOffline() && LiveServiceState.IsOnlineOrOfflineOrDropped() && LocalProvider != null))
                {
                    return;
                }

                foreach (EntityId eid in entityIds)
                {
                    // Ids whose entity type cannot load data, protected ids and ids already queued
                    // in the current batch are skipped, so a repeated request never queues an id
                    // twice.
                    if (eid == null || !eid.Entity.CanLoadData()) { continue; }
                    if (_cacheProtectData.ContainsKey(eid)) { continue; }
                    if (_demandRemoveDataSeen != null && _demandRemoveDataSeen.Contains(eid)) { continue; }
                    // Only the visible entity is considered; an id with no visible loadable entity
                    // is traced and skipped rather than queued.
                    var entity = _cache?.GetVisibleEntity(eid);
                    if (!(entity is ILoadableEntity))
                    {
                        if (ClientTrace.IsTraceDemandQueue)
                        {
                            Trace.TraceVerbose($"Data remove queue ({_demandRemoveDataQueue?.Count ?? 0}) - Not found {eid}");
                        }
                        continue;
                    }
                    // The queue and seen set are created lazily because draining sets both back to
                    // null to start a new batch.
                    if (_demandRemoveDataQueue == null) { _demandRemoveDataQueue = new List<EntityId>(); }
                    if (_demandRemoveDataSeen == null) { _demandRemoveDataSeen = new HashSet<EntityId>(); }
                    // The list keeps request order for processing while the set provides the
                    // duplicate check; when Add returns false the list is left untouched.
                    if (_demandRemoveDataSeen.Add(eid)) { _demandRemoveDataQueue.Add(eid); }
                    if (ClientTrace.IsTraceDemandQueue)
                    {
                        Trace.TraceVerbose($"Data remove queue ({_demandRemoveDataQueue.Count}) - Added {eid}");
                    }
                }
                // Remove already in progress
                if (_demandRemoveDataLaunching) { return; }
            }
            // Reached only when no run is flagged as launching, because that case returns inside
            // the lock; ids added while a run is flagged are picked up when that run drains the
            // queue. Passing launch as false queues the ids without starting a run.
            if (launch)
            {
                // check is false because the launching flag was just tested under the lock.
                _DemandRemoveDataLaunchBegin(false);
            }
        }

        /// <summary>
        /// Fire-and-forget entry point for a removal run. With check true, it returns without
        /// launching when a run is already flagged or the queue is null or empty.
        /// </summary>
        private async void _DemandRemoveDataLaunchBegin(bool check)
        {
            if (check)
            {
                using (_demandLoadLocker.Lock())
                {
                    if (_demandRemoveDataLaunching) { return; }
                    if (_demandRemoveDataQueue == null || _demandRemoveDataQueue.Count == 0) { return; }
                }
            }
            await _DemandRemoveDataLaunchAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the launching flag before the delay, so enqueue calls made during the wait only add
        /// ids. The work then runs on the thread pool after DemandRemoveDataRateLimit, so requests
        /// arriving within that window share one batch.
        /// </summary>
        private async Task<ClientResult> _DemandRemoveDataLaunchAsync()
        {
            if (ClientTrace.IsTraceDemandQueue) { Trace.TraceVerbose("Data removal initiated"); }
            using (_demandLoadLocker.Lock())
            {
                _demandRemoveDataLaunching = true;
            }
            return await Task.Run(async () =>
            {
                await Task.Delay(DemandRemoveDataRateLimit).ConfigureAwait(false);
                return await _launchDemandRemoveData().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears the launching flag once the run has awaited its mutexes; the early return avoids
        /// tracing a release when no launch was flagged.
        /// </summary>
        private void _ResetDemandRemoveDataLaunching()
        {
            using (_demandLoadLocker.Lock())
            {
                if (!_demandRemoveDataLaunching) { return; }
                if (ClientTrace.IsTraceDemandQueue) { Trace.TraceVerbose("Data removal released"); }
                _demandRemoveDataLaunching = false;
            }
        }

        /// <summary>
        /// Hands the current batch to the caller and sets the queue and seen set to null, so later
        /// requests start a fresh batch and may re-queue ids from this one. With nothing queued it
        /// returns a new empty list, never null.
        /// </summary>
        private List<EntityId> _GetDemandRemoveDataIds()
        {
            using (_demandLoadLocker.Lock())
            {
                List<EntityId> entityIds = _demandRemoveDataQueue ?? new List<EntityId>();
                _demandRemoveDataQueue = null;
                _demandRemoveDataSeen = null;
                if (ClientTrace.IsTraceDemandQueue && entityIds.Count > 0)
                {
                    Trace.TraceVerbose($"Data remove queue ({entityIds.Count}) - Emptied");
                }
                return entityIds;
            }
        }

        /// <summary>
        /// Background run for one removal batch. The launching flag is cleared only after both
        /// mutexes have been awaited, so requests arriving while the run waits still join its batch
        /// instead of starting another run. Any exception, including a failed lock result, is
        /// logged to the background sequence, recorded as the last error and returned as a failed
        /// ClientResult rather than thrown.
        /// </summary>
        private async Task<ClientResult> _launchDemandRemoveData()
        {
            using (IClientLauncher _launcher = CreateLauncherReset("_launchDemandRemoveData"))
            {
                using (var background = new ClientUpdater(BackgroundSequence))
                {
                    try
                    {
                        IClientContext context = _launcher.Context = GetCreateContext();
                        // The bulk action mutex is awaited first, then the removal-specific
                        // _demandSaveMutex.
                        ClientResult bulk = await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false);
                        ClientResult locked = await _launcher.LockMutex(_demandSaveMutex).ConfigureAwait(false);
                        // The flag is cleared before the lock results are checked; otherwise a
                        // failed lock would leave it set, and every later _DemandRemoveData call
                        // would return early without launching.
                        _ResetDemandRemoveDataLaunching();
                        bulk.ThrowIfError();
                        locked.ThrowIfError();
                        // The batch is drained inside this call, after the flag is cleared. An id
                        // queued after the clear either lands in this batch or starts a new run,
                        // which drains whatever remains.
                        ClientResult result = await _taskDemandRemoveData(_launcher, context).ConfigureAwait(false);
                        CheckPromptCache();
                        result.ThrowIfError();
                        return result;
                    }
                    catch (Exception x) // Includes LorreTraException
                    {
                        background?.Exception($"Failed to remove record data", x);
                        // Also records the failure, with its composite message, as the service's
                        // last error.
                        _setLastError($"Data remove error - {x.CompositeMessage()}");
                        return new ClientResult(x);
                    }
                }
            }
        }

        /// <summary>
        /// Drains the removal queue and reports progress on three levels: launch for the action
        /// log, outer for the phases, and counter for per-record extraction. Extraction unloads
        /// each eligible entity and builds a transfer input. The transfer is then run through
        /// _outerActions against the local provider, and its error count is subtracted from the
        /// success count before the final summary.
        /// </summary>
        private async Task<ClientResult> _taskDemandRemoveData(IClientLauncher launcher, IClientContext context)
        {
            // Read once, so the provider given the null check is the same one passed to the
            // transfer.
            IClientProvider localProvider = LocalProvider;
            int savecount = 0;

            using (CreateLauncher("_taskDemandRemoveData"))
            {
                using (var launch = new ClientUpdater(BackgroundSequence, _appendActionLogItem, ClientProcessType.RemoveData, true))
                {
                    using (var outer = new ClientUpdater(OuterSequence))
                    {
                        using (var counter = CreateLocalUpdater())
                        using (var localUpdater = CreateLocalUpdater())
                        {
                            using (BulkOperation(false))
                            {
                                try
                                {
                                    if (localProvider == null) { throw new ClientException("Invalid provider"); }

                                    context.CheckCancel(nameof(_taskDemandRemoveData));
                                    // If cancellation ends the run after this drain, these ids are
                                    // not put back in any queue, because the queue and seen set
                                    // have already been reset.
                                    List<EntityId> saveids = _GetDemandRemoveDataIds();
                                    savecount = saveids.Count;
                                    if (savecount == 0)
                                    {
                                        return ClientResult.Ok;
                                    }
                                    context.CheckCancel(nameof(_taskDemandRemoveData));

                                    string things = saveids.TypeCountString();
                                    launch.Count($"Removing local data for {things}");
                                    // outer is sized for two steps: the retrieval below, then
                                    // either the remove action or its skip.
                                    outer.Count($"Retrieving {things}", 2);

                                    int okcount;
                                    int alreadycount;
                                    // okcount counts ids that were extracted into the transfer
                                    // plus ids whose data was already absent locally; alreadycount
                                    // counts only the latter, which are never added to the
                                    // transfer.
                                    ClientTransferInput transfer = _RemoveDataExtract(saveids, counter, out okcount, out alreadycount, launcher);
                                    string post = alreadycount > 0 ? $" ({alreadycount} already removed)" : "";
                                    // Example: with 4 ids, 1 already removed and 3 extracted,
                                    // okcount 4 equals savecount but not alreadycount, so Success
                                    // reports the things text followed by " (1 already removed)".
                                    // If all 4 were already removed, the first branch applies. If
                                    // 2 are extracted and 2 rejected, the result is the Warning
                                    // "Retrieved 2 of 4 records".
                                    if (okcount == savecount && okcount == alreadycount)
                                    {
                                        outer.Information($"Already removed data for {things}", 1);
                                    }
                                    else if (okcount == savecount)
                                    {
                                        outer.Success($"Retrieved {things}{post}");
                                    }
                                    else if (okcount == 0)
                                    {
                                        outer.Error($"Failed to retrieve {things}{post}");
                                    }
                                    else
                                    {
                                        outer.Warning($"Retrieved {okcount} of {savecount} records - {things}{post}");
                                    }

                                    context.CheckCancel(nameof(_taskDemandRemoveData));

                                    // An empty transfer, when every id was already removed or
                                    // rejected, skips the action step on outer.
                                    if (transfer.Count > 0)
                                    {
                                        // Runs the removal through the local provider using the
                                        // transfer's delegates, which route each item to
                                        // _LocalSaveAction or _LocalFailed.
                                        ClientTransferResult result = await _outerActions(context, transfer, localProvider, outer, localUpdater, true, "Removing local data",
                                            "Removed local data", "Failed to remove local data", launch, true, "remove action").ConfigureAwait(false);
                                        // Applies the transfer result to the cache under the
                                        // RemoveData process type.
                                        _UpdateCache(result, localUpdater, ClientProcessType.RemoveData); // No locking - collecting requests
                                        // Each failed transfer item lowers okcount, so the final
                                        // summary counts only records actually removed;
                                        // already-removed ids were never in the transfer and stay
                                        // counted.
                                        okcount -= result.ErrorCount;
                                    }
                                    else
                                    {
                                        outer.Skip();
                                    }

                                    // Uses the same branch scheme as the retrieval summary, but on
                                    // the launch updater and with the post-transfer okcount.
                                    // Example: with 3 ids, 0 already removed and 1 transfer error,
                                    // okcount is 2 of 3, giving the Warning "Removed data for 2 of
                                    // 3 records".
                                    if (okcount == savecount && okcount == alreadycount)
                                    {
                                        launch.Information($"Already removed data for {things}");
                                    }
                                    else if (okcount == savecount)
                                    {
                                        launch.Success($"Removed data for {things}{post}");
                                    }
                                    else if (okcount == 0)
                                    {
                                        launch.Error($"Failed to remove data for {things}{post}");
                                    }
                                    else
                                    {
                                        launch.Warning($"Removed data for {okcount} of {savecount} records - {things}{post}");
                                    }

                                    return ClientResult.Ok;
                                }
                                catch (Exception x) // Includes LorreTraException
                                {
                                    // Syncs the updaters from the innermost outwards so their
                                    // progress is flushed before the exception is logged on the
                                    // launch updater.
                                    localUpdater?.Sync();
                                    counter?.Sync();
                                    outer.Sync();
                                    launch.Exception($"Failed to remove record data", x);
                                    return new ClientResult(x);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the transfer input for a removal batch and reports counts through the out
        /// parameters. Each id is handled in its own _cacheLocker scope, so the cache lock is
        /// released between records. An id passes only if its visible entity exists and is
        /// available in master, the source is local or offline with a suitable live state, and the
        /// entity is not generated. Rejections are logged as errors and left out of okcount; any
        /// exception returns null with the counts reached so far.
        /// </summary>
        private ClientTransferInput _RemoveDataExtract(List<EntityId> saveids, IProgressUpdater parentUpdater, out int okcount, out int alreadycount,
            IBlipMutex blipMutex)
        {
            // The counts are set first so they are defined on the early and exception returns too.
            okcount = alreadycount = 0;
            // Progress goes to a snapshot of the parent updater; a null parent leaves updater
            // null, and every progress call is then skipped.
            using (var updater = parentUpdater?.Snapshot())
            {
                try
                {
                    if (saveids == null) { return null; }
                    updater?.Count("Retrieving records", saveids.Count);

                    EntitySourceType sourceType = GetCacheSourceType();

                    // The delegates tag the transfer as a RemoveData process and route handled and
                    // failed items to the local save and failure callbacks.
                    ClientTransferInput result = new ClientTransferInput(sourceType)
                    {
                        IsIncludeErrors = true,
                        Delegates = new ClientTransferInputDelegates(ClientProcessType.RemoveData)
                        {
                            DataErrorAction = ClientTransferErrorAction.Error,
                            Handled = _LocalSaveAction,
                            Failed = _LocalFailed,
                        }
                    };

                    foreach (EntityId eid in saveids)
                    {
                        using (_cacheLocker.Lock())
                        {
                            // Gets the visible entity only
                            ILoadableEntity cacheEntity = _cache?.GetVisibleEntity(eid) as ILoadableEntity;
                            if (cacheEntity == null)
                            {
                                updater?.Error($"Failed to remove data for {eid} - not found");
                                continue;
                            }
                            // Removal requires the data to be available in master; data present
                            // only locally is refused.
                            if (!cacheEntity.DataState.IsAvailableMaster())
                            {
                                updater?.Error($"Failed to remove data for {cacheEntity?.GetInfo(EntityInfoFlag.Type)} - not available in master");
                                continue;
                            }
                            // The source type is read once before the loop, but the live state is
                            // read again for every record, so a change during the batch rejects
                            // the remaining records.
                            if (!sourceType.IsLocalOrOffline() || !LiveServiceState.IsOnlineOrOfflineOrDropped())
                            {
                                updater?.Error($"Failed to remove data for {cacheEntity?.GetInfo(EntityInfoFlag.Type)} - not using a locally synchronised data source");
                                continue;
                            }
                            // Generated entities are refused, matching the filter in
                            // _RemoveRecordingData.
                            if (cacheEntity.IsGenerated)
                            {
                                updater?.Error($"Failed to remove generated data for {cacheEntity?.GetInfo(EntityInfoFlag.Type)}");
                                continue;
                            }
                            // Data already absent locally counts as both a success and an
                            // already-removed record, and the entity is not added to the transfer.
                            if (!cacheEntity.DataState.IsAvailableLocal())
                            {
                                okcount++;
                                alreadycount++;
                                updater?.Information($"Data already removed for {cacheEntity?.GetInfo(EntityInfoFlag.Type)}", 1, ProgressLogged.Default);
                                continue;
                            }
                            // Protection is checked only for entities whose data is loaded in
                            // memory; those entities are first unloaded from the cache and their
                            // registration marked DataUnloaded, then queued for removal.
                            if (cacheEntity.IsLoaded())
                            {
                                if (_cacheProtectData.ContainsKey(eid))
                                {
                                    updater?.Error($"Failed to remove protected data for {cacheEntity?.GetInfo(EntityInfoFlag.Type)}");
                                    continue;
                                }
                                _cache.UnloadEntity(cacheEntity);
                                _UpdateRegisteredEntity(eid, CacheEntityUpdateFlag.DataUnloaded);
                                // The cache's pending update types are ORed into _cacheUpdated, so
                                // flags gathered by earlier records are kept.
                                EntityTypeFlag ut = _cache.GetUpdateTypes();
                                _cacheUpdated |= ut;
                                // Update registered is enough
                            }

                            // No problem
                            result.AddInput(_cache,
                                new ClientActionInput(eid, UpdateType.None, cacheEntity.CopyEntity(EntityPart.Data), null), null, false);

                            // Counted as a success once the entity is in the transfer; the caller
                            // may still lower the count by the transfer's errors.
                            okcount++;
                            updater?.Value($"Retrieved {cacheEntity?.GetInfo(EntityInfoFlag.Type)}");
                        }
                    }
                    updater?.Sync();
                    return result;
                }
                catch (Exception) // Includes LorreTraException
                {
                    // The exception is swallowed and the caller receives null.
                    return null;
                }
            }
        }

        /// <summary>
        /// Drops any pending unload batch and clears the unload launching flag, so the next unload
        /// request starts a new run.
        /// </summary>
        private void _DemandUnloadClear()
        {
            using (_demandLoadLocker.Lock())
            {
                _demandUnloadLaunching = false;
                _demandUnloadQueue = null;
                _demandUnloadSeen = null;
                if (ClientTrace.IsTraceDemandQueue) { Trace.TraceVerbose("Data unload queues cleared"); }
            }
        }

        /// <summary>
        /// Queues an entity's in-memory data for unloading and reports whether the unload is
        /// allowed. It returns false only when the id is protected or waiting in
        /// _demandLoadTaskQueue, and true otherwise, including ids that need no unload or are
        /// already queued. Unlike removal, it takes no _cacheLocker and looks up the master entity
        /// rather than the visible one.
        /// </summary>
        private bool _DemandUnloadEntityData(EntityId entityId, bool launch = true)
        {
            using (_demandLoadLocker.Lock())
            {
                // An id that can never hold loaded data, or a missing cache, means there is
                // nothing to unload, so the call returns true.
                if (entityId == null || !entityId.Entity.CanLoadData() || _cache == null)
                {
                    return true;
                }
                if (_cacheProtectData.ContainsKey(entityId)) { return false; }
                // An id with a pending demand load is refused, so its data is not unloaded while a
                // load for it is queued.
                if (_demandLoadTaskQueue.Contains(entityId)) { return false; }
                // Already in the current batch, so the id is accepted without a second entry.
                if (_demandUnloadSeen != null && _demandUnloadSeen.Contains(entityId)) { return true; }
                ILoadableEntity cacheEntity = _cache?.GetEntity(entityId) as ILoadableEntity;
                if (cacheEntity == null)
                {
                    if (ClientTrace.IsTraceDemandQueue)
                    {
                        Trace.TraceVerbose($"Data unload queue ({_demandUnloadQueue?.Count ?? 0}) - Not found {entityId}");
                    }
                    return true;
                }
                // Data that is not loaded needs no unload and is reported as allowed.
                if (!cacheEntity.IsLoaded()) { return true; }
                if (_demandUnloadQueue == null) { _demandUnloadQueue = new List<EntityId>(); }
                if (_demandUnloadSeen == null) { _demandUnloadSeen = new HashSet<EntityId>(); }
                // The list keeps request order while the set prevents duplicates, as in the
                // removal queue.
                if (_demandUnloadSeen.Add(entityId)) { _demandUnloadQueue.Add(entityId); }
                if (ClientTrace.IsTraceDemandQueue)
                {
                    Trace.TraceVerbose($"Data unload queue ({_demandUnloadQueue.Count}) - Added {entityId}");
                }
                // Unload already in progress
                if (_demandUnloadLaunching) { return true; }
            }
            // As with removal, reached only when no unload run is flagged as launching; launch
            // false only queues the id.
            if (launch)
            {
                _DemandUnloadLaunchBegin(false);
            }
            return true;
        }

        /// <summary>
        /// Tells whether the id is in the current unload batch; returns false when no batch exists
        /// or after the batch has been drained.
        /// </summary>
        private bool _DemandUnloadSeen(EntityId entityId)
        {
            using (_demandLoadLocker.Lock())
            {
                return _demandUnloadSeen?.Contains(entityId) ?? false;
            }
        }

        /// <summary>
        /// Fire-and-forget entry point for an unload run; with check true it applies the same
        /// guards as the removal launcher, against the unload flag and queue.
        /// </summary>
        private async void _DemandUnloadLaunchBegin(bool check)
        {
            if (check)
            {
                using (_demandLoadLocker.Lock())
                {
                    if (_demandUnloadLaunching) { return; }
                    if (_demandUnloadQueue == null || _demandUnloadQueue.Count == 0) { return; }
                }
            }
            await _DemandUnloadLaunchAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the flag first, then waits DemandUnloadRateLimit on the thread pool, so requests
        /// made during the wait join this batch.
        /// </summary>
        private async Task<ClientResult> _DemandUnloadLaunchAsync()
        {
            if (ClientTrace.IsTraceDemandQueue) { Trace.TraceVerbose("Data unload initiated"); }
            using (_demandLoadLocker.Lock())
            {
                _demandUnloadLaunching = true;
            }
            return await Task.Run(async () =>
            {
                await Task.Delay(DemandUnloadRateLimit).ConfigureAwait(false);
                return await _launchDemandUnload().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears the unload launching flag once the run has awaited its mutexes; does nothing if
        /// no launch was flagged.
        /// </summary>
        private void _ResetDemandUnloadLaunching()
        {
            using (_demandLoadLocker.Lock())
            {
                if (!_demandUnloadLaunching) { return; }
                if (ClientTrace.IsTraceDemandQueue) { Trace.TraceVerbose("Data unload released"); }
                _demandUnloadLaunching = false;
            }
        }

        /// <summary>
        /// Drains the unload batch, returning an empty list when none is queued; the seen set is
        /// cleared with it, so _DemandUnloadSeen then reports false for the drained ids.
        /// </summary>
        private List<EntityId> _GetDemandUnloadIds()
        {
            using (_demandLoadLocker.Lock())
            {
                List<EntityId> entityIds = _demandUnloadQueue ?? new List<EntityId>();
                _demandUnloadQueue = null;
                _demandUnloadSeen = null;
                if (ClientTrace.IsTraceDemandQueue && entityIds.Count > 0)
                {
                    Trace.TraceVerbose($"Data unload queue ({entityIds.Count}) - Emptied");
                }
                return entityIds;
            }
        }

        /// <summary>
        /// Mirrors the removal launcher but uses _demandUnloadMutex and runs the batch
        /// synchronously after both mutexes have been awaited.
        /// </summary>
        private async Task<ClientResult> _launchDemandUnload()
        {
            using (IClientLauncher _launcher = CreateLauncherReset("_launchDemandUnload"))
            {
                using (var background = new ClientUpdater(BackgroundSequence))
                {
                    try
                    {
                        IClientContext context = _launcher.Context = GetCreateContext();
                        ClientResult bulk = await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false);
                        ClientResult locked = await _launcher.LockMutex(_demandUnloadMutex).ConfigureAwait(false);
                        // The flag is cleared before the lock results are checked, so a failed
                        // lock cannot block later unload launches.
                        _ResetDemandUnloadLaunching();
                        bulk.ThrowIfError();
                        locked.ThrowIfError();
                        ClientResult result = _taskDemandUnload(context);
                        CheckPromptCache();
                        result.ThrowIfError();
                        return result;
                    }
                    catch (Exception x) // Includes LorreTraException
                    {
                        background?.Exception("Failed to unload record data", x);
                        _setLastError($"Data unload error - {x.CompositeMessage()}");
                        return new ClientResult(x);
                    }
                }
            }
        }

        /// <summary>
        /// Unloads the data of each drained id from the cache, one _cacheLocker scope per id. Each
        /// id ends up unloaded, already unloaded, or ignored because it has left the cache or is
        /// protected. Every outcome adds to okcount, so the summary branch depends on how many ids
        /// fall into the already and ignored groups.
        /// </summary>
        private ClientResult _taskDemandUnload(IClientContext context)
        {
            IClientProvider liveProvider = LiveProvider;

            int unloadcount = 0;
            EntityId actionEntityId = null;
            // The lambda captures actionEntityId as a variable, so each log item written by outer
            // carries the id being processed at that moment; it is reset to null after the loop,
            // so the completion entries carry none.
            Func<ProgressState, string, int, ClientProcessType, ClientActionLogItem> actionOutput = (state, message, grouper, process) =>
                _appendActionLogItem(state, message, grouper, process, actionEntityId, null);

            using (CreateLauncher("_taskDemandUnload"))
            {
                using (var background = new ClientUpdater(BackgroundSequence))
                {
                    using (var outer = new ClientUpdater(OuterSequence, actionOutput))
                    {
                        try
                        {
                            if (liveProvider == null) { throw new ClientException("Invalid provider"); }

                            context.CheckCancel(nameof(_taskDemandUnload));
                            List<EntityId> unloadids = _GetDemandUnloadIds();
                            unloadcount = unloadids.Count;
                            if (unloadcount == 0)
                            {
                                return ClientResult.Ok;
                            }
                            context.CheckCancel(nameof(_taskDemandUnload));

                            string things = unloadids.TypeCountString();
                            background.Count($"Unloading data for {things}");
                            // Sized as one step per id plus one for the completion value written
                            // after the loop.
                            outer.Count($"Unloading data for {things}", unloadcount + 1);

                            int okcount = 0;
                            int alreadycount = 0;
                            int ignorecount = 0;

                            foreach (EntityId eid in unloadids)
                            {
                                actionEntityId = eid;
                                context.CheckCancel(nameof(_taskDemandUnload));
                                using (_cacheLocker.Lock())
                                {
                                    // Use master lookup since demand unload is for any master (visible) entity
                                    ILoadableEntity cacheEntity = _cache?.GetEntity(eid) as ILoadableEntity;
                                    // An id whose entity has left the cache since it was queued
                                    // counts as ignored, not as a failure.
                                    if (cacheEntity == null)
                                    {
                                        okcount++;
                                        ignorecount++;
                                        outer.Information($"Ignored unloading data for removed {eid}");
                                        continue;
                                    }

                                    if (!cacheEntity.IsLoaded())
                                    {
                                        okcount++;
                                        alreadycount++;
                                        outer.Information($"Data already unloaded for {cacheEntity?.GetInfo(EntityInfoFlag.Type)}", 1, ProgressLogged.Default);
                                        continue;
                                    }
                                    // Protection was checked when the id was queued; checking
                                    // again here skips ids protected since then as ignored, not as
                                    // errors.
                                    if (_cacheProtectData.ContainsKey(eid))
                                    {
                                        okcount++;
                                        ignorecount++;
                                        outer.Information($"Ignored unloading data for protected {cacheEntity?.GetInfo(EntityInfoFlag.Type)}", 1);
                                        continue;
                                    }

                                    // Unloads the data, marks the registered entity DataUnloaded
                                    // and ORs the cache's update types into _cacheUpdated, as the
                                    // removal path does.
                                    _cache.UnloadEntity(cacheEntity);
                                    _UpdateRegisteredEntity(eid, CacheEntityUpdateFlag.DataUnloaded);
                                    EntityTypeFlag ut = _cache.GetUpdateTypes();
                                    _cacheUpdated |= ut;

                                    okcount++;
                                    outer.Value($"Unloaded data for {cacheEntity?.GetInfo(EntityInfoFlag.Type)}");
                                }
                            }
                            actionEntityId = null;

                            outer.Value($"Completed unloading data for {things}");
                            outer.Sync();

                            // Update background task
                            string post = (alreadycount > 0 || ignorecount > 0 ? " (" : "") +
                                (alreadycount > 0 ? $"{alreadycount} already loaded" : "") +
                                (alreadycount > 0 && ignorecount > 0 ? $", " : "") +
                                (ignorecount > 0 ? $"{ignorecount} ignored" : "") + (alreadycount > 0 || ignorecount > 0 ? ")" : "");
                            // post lists the already and ignored counts; for example, 2 already
                            // and 1 ignored gives " (2 already loaded, 1 ignored)". All ignored
                            // gives the Ignored message; all already or ignored gives "Already
                            // unloaded" with the ignored count; otherwise Success. Example: 4 ids
                            // with 1 ignored and 3 unloaded give okcount 4 and ignorecount 1, so
                            // the result is Success with " (1 ignored)".
                            if (okcount == unloadcount && okcount == ignorecount)
                            {
                                background.Information($"Ignored unloading data for {things}");
                            }
                            else if (okcount == unloadcount && okcount == alreadycount + ignorecount)
                            {
                                background.Information($"Already unloaded data for {things}" + (ignorecount > 0 ? $" ({ignorecount} ignored)" : ""));
                            }
                            else if (okcount == unloadcount)
                            {
                                background.Success($"Unloaded data for {things}{post}");
                            }
                            else if (okcount == 0)
                            {
                                background.Error($"Failed to unload data for {things}{post}");
                            }
                            else
                            {
                                background.Warning($"Unloaded data for {okcount} of {unloadcount} records - {things}{post}");
                            }

                            return ClientResult.Ok;
                        }
                        catch (Exception x) // Includes LorreTraException
                        {
                            // Flushes outer before logging the failure on background; the drained
                            // ids are not re-queued.
                            outer.Sync();
                            background.Exception($"Failed to unload record data", x);
                            return new ClientResult(x);
                        }
                    }
                }
            }
        }

		#endregion
	}
}
