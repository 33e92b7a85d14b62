/*
 * Builds transfer inputs and runs provider queries for the client service. _ImportMerge walks a
 * finished transfer's actions in dependency order. It turns each usable source entity into create
 * or update inputs against the local cache, and points the transfer's delegates at one closure
 * object that carries the shared import state. The _task query helpers all go through _taskQuery,
 * which wraps a provider query, checks cancellation and converts exceptions into an error result;
 * their callers then fall back to empty lists or null. The download helpers pick ids whose data is
 * not yet local, build a Master transfer whose load step re-queries and translates each item, and
 * save handled results into the cache under _cacheLocker.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService
    {
        /// <summary>
        /// Returns null when tx, importCache or importIdMap is null, so callers must handle a
        /// missing input; a null options is replaced by defaults. The result is an Import input
        /// with errors included and retry enabled. Its Start, LoadData, Translate, Handled and
        /// Failed delegates all point at the same closure instance, so they share one analyser,
        /// cache, id map and id lookup for the whole transfer.
        /// </summary>
        private ClientTransferInput _ImportMerge(EntitySourceType destType, ClientTransferResult tx, ClientCache importCache, ClientCacheIdMultiMap importIdMap, ClientImportOptions options, IClientProvider sourceProvider, IProgressUpdater sourceUpdater, IBlipMutex blipMutex)
        {
            if (tx == null || importCache == null || importIdMap == null)
            {
                return null;
            }

            if (options == null)
            {
                options = new ClientImportOptions();
            }

            // The analyser exists only when reanalysis is requested; loaded jumps are then
            // reanalysed before they are imported.
            var analyser = options.IsReanalyse ? new Analyser() : null;

            // The same lookup serves the loop below, the TranslateId delegate and the closure, so
            // all id translation in this import takes one path. Inside this method it is called
            // only while _cacheLocker is held.
            Func<EntityId, IClientTranslate, EntityId> _findDestIdLocked = (sourceId, owner) =>
            {
                // The translate context's destination is tried first, then the import id map.
                return _FindDestIdLocked(sourceId, owner, importIdMap);
            };
            var closure = new ey { arm = this, sourceProvider = sourceProvider, sourceUpdater = sourceUpdater, analyser = analyser, options = options, importCache = importCache, importIdMap = importIdMap, _findDestIdLocked = _findDestIdLocked };

            // On stop, the start object is synced only when it is an IProgressUpdater; any other
            // disposable is ignored, and nothing is disposed here.
            Action<ICancel, IDisposable> uploadStop = (context, start) => { (start as IProgressUpdater)?.Sync(); };

            // Parallel loading is enabled only when a source provider exists and reports
            // IsParallelQuery; a null provider gives sequential loads.
            ClientTransferInput txInput = new ClientTransferInput(destType)
            {
                IsIncludeErrors = true,
                IsRetryEnabled = true,
                Delegates = new ClientTransferInputDelegates(ClientProcessType.Import)
                {
                    Start = closure.BeginLoadData,
                    Stop = uploadStop,

                    LoadData = closure.LoadItemAsync,
                    IsParallelLoadData = sourceProvider?.IsParallelQuery == true,

                    Translate = closure.UpdateTranslated,
                    TranslateId = _findDestIdLocked,

                    Handled = closure.ProcessDeferredResult,
                    Failed = closure.LogDeferredResult,
                },
            };

            // Sort so dependencies are handled first
            var handleIds = new HashSet<EntityId>();

            // handleIds gathers the local ids recorded by earlier actions. Unless IsUseMultiSource
            // is set, a later action whose source id is already among them is skipped, so the
            // earlier action in dependency order wins.
            foreach (ClientActionResult src in tx.Actions.SortDepends(true))
            {
                // Error actions are never imported, and neither are actions whose Update equals
                // the cast _UpdateOuterCount value.
                if (src.IsError || src.Update == (UpdateType)_UpdateOuterCount)
                {
                    continue;
                }

                EntityId sourceId = src.EntityId;
                // Actions without a source id, and removed or hidden ones, have nothing to import.
                if(sourceId == null || src.IsRemovedOrHidden)
                {
                    continue;
                }

                if (!options.IsUseMultiSource && handleIds.Contains(sourceId))
                {
                    continue;
                }

                IEntity loaded = src.Value;
                // Actions without a loaded value are skipped, and so are embedded entities;
                // embedded entities are not queued as records of their own here.
                if (loaded is null || loaded.Entity.IsEmbedded())
                {
                    continue;
                }

                // The lock covers the id-map lookups, cache reads and AddInput calls for this
                // action, so they all see one cache state.
                using (_cacheLocker.Lock())
                {
                    // These may be photo and thumb
                    var masterIds = importIdMap.FindMainIds(sourceId);
                    // When no master id is mapped, the single null entry added below makes the
                    // loop run once. Because masterFirstId is then null, that entry counts as
                    // primary.
                    EntityId masterFirstId = masterIds.FirstOrDefault();
                    var mastersToUse = masterIds.ToList();

                    if (mastersToUse.Count == 0)
                    {
                        mastersToUse.Add(null);
                    }

                    foreach (EntityId masterIdToUse in mastersToUse)
                    {
                        // Example: master ids [A, B] make A primary. B is handled only with
                        // IsUseMultiDest; otherwise the loop breaks after A.
                        bool isPrimaryMaster = (masterFirstId == null || masterIdToUse == masterFirstId);
                        if (!isPrimaryMaster && !options.IsUseMultiDest)
                        {
                            break;
                        }

                        // A null _cache leaves masterCached null, which sends the entity down the
                        // create path.
                        var masterCached = _cache?.GetAction(masterIdToUse);
                        var otherLocalIdsToAdd = importIdMap.FindLocalOtherIds(sourceId); // refinement - only add those that aren't in the master data

                        // With no cached value for the master, the entity is created locally; with
                        // a cached value, the existing master is updated instead.
                        if (masterCached?.Value == null)
                        {
                            // A master that survives in the cache only as a removed action is
                            // re-created only when IsUploadRemoved is set.
                            if (masterCached?.IsRemoved == true && !options.IsUploadRemoved)
                            {
                                continue;
                            }

                            // The context records the source id, the other local ids, the chosen
                            // master and all mapped masters, so later delegates can map results
                            // back.
                            ClientImportContext importContext = new ClientImportContext(sourceId, otherLocalIdsToAdd, masterIdToUse, masterIds);

                            // For a photo athlete media, the destination athlete's existing photo
                            // action, when one is found, is queued as an update in the same
                            // transfer before the new media is created.
                            if (loaded.Entity == EntityType.AthleteMedia && loaded is AthleteMedia loadedMedia && loadedMedia.IsPhoto)
                            {
                                EntityId sourceAthleteId = loadedMedia.Athlete?.EntityId;
                                // A missing athlete, or an id that cannot be translated, leaves
                                // destAthleteId null, and the photo lookup then uses Guid.Empty.
                                EntityId destAthleteId = _findDestIdLocked(sourceAthleteId, new ClientTranslateOwner(importContext));

                                if (_cache?.GetAthleteMediaPhotoAction(destAthleteId?.Id ?? Guid.Empty) is ClientActionResult mediaAction)
                                {
                                    ISync destActionSync = mediaAction.SourceSync(destType, true);
                                    EntityPlaceholder destActionValue = mediaAction.Value?.ToPlaceholder();
                                    if (destActionValue != null)
                                    {
                                        // The placeholder's owner is rebuilt from the source
                                        // athlete id, with the previous owner passed in as the
                                        // fallback argument.
                                        destActionValue.Owner = EntityLink.FromTranslate(sourceAthleteId, null, destActionValue.Owner);
                                    }

                                    ClientTransferExtensions.AddInput(txInput, _cache, new ClientActionInput(mediaAction.EntityId, UpdateType.Updated, destActionValue, destActionSync, (EntityPart)_LoadOuterCount, importContext), closure.BuildImportContext);
                                }
                            }

                            ISync sourceSync = Sync.Build(SyncType.Upload);  // always freshen up the modified time
                            // A created input carries no entity id; the copied entity and
                            // importContext tie the result back to the source.
                            ClientActionInput input = new ClientActionInput(null, UpdateType.Created, loaded.CopyEntity((EntityPart)_LoadOuterCount), sourceSync, (EntityPart)_LoadOuterCount, importContext);
                            ClientTransferExtensions.AddInput(txInput, _cache, input, closure.BuildImportContext);
                        }
                        else
                        {
                            // An existing master is updated only with IsUploadExisting and when
                            // the source entity allows modification. Otherwise only this master is
                            // skipped, and later masters are still tried.
                            if (!options.IsUploadExisting || src.Entity.IsModifyDisabled())
                            {
                                continue;
                            }

                            // The update path takes its sync from the cached master for the
                            // destination type, whereas the create path builds a fresh upload
                            // sync.
                            ISync destActionSync = masterCached.SourceSync(destType, true);
                            ClientImportContext importContext = new ClientImportContext(sourceId, otherLocalIdsToAdd, masterIdToUse, masterIds);

                            ClientActionInput input = new ClientActionInput(masterIdToUse, UpdateType.Updated, loaded.CopyEntity((EntityPart)_LoadOuterCount), destActionSync, (EntityPart)_LoadOuterCount, importContext);
                            ClientTransferExtensions.AddInput(txInput, _cache, input, closure.BuildImportContext);
                        }

                        // Continue if a record was upserted
                        handleIds.AddRange(otherLocalIdsToAdd);
                    }
                }
            }

            return txInput;
        }

        /// <summary>
        /// Looks up one entity by id without loading its data or embedded actions, and reports on
        /// an outer progress updater. It returns result.Single, whose value is null when nothing
        /// was found and no error was raised. A null id, an error with no value, or any other
        /// exception is logged and gives null.
        /// </summary>
        private async Task<ClientActionResult> _outerQueryGet(IClientContext context, IClientProvider provider, EntityId entityId, bool isGenerated)
        {
            using (CreateLauncher($"_outerQueryGet ({entityId?.ToString() ?? "<NULL ID>"})"))
            using (ClientUpdater outer = new ClientUpdater(OuterSequence))
            using (IProgressUpdater updater = CreateProviderUpdater(provider))
            {
                try
                {
                    if (entityId == null)
                    {
                        throw new ClientException("Invalid ID");
                    }

                    outer.Count($"Finding {entityId}", 1);

                    ClientQueryInput input = ClientQueryInput.Build(entityId: entityId, isLoadData: false, isGenerated: isGenerated, isEmbeddedActions: false);

                    ClientQueryResult result = await _taskQuery(context, provider, updater, input).ConfigureAwait(false);
                    IEntity test = result.Single?.Value;

                    // A missing value is turned into an exception only when the result is an
                    // error, and the catch below then turns it into null; a plain not-found falls
                    // through to the warning.
                    if (test is null)
                    {
                        result.Result.ThrowIfError();
                    }

                    // Only a result that is not Ok but carries a message appends " - message" to
                    // the progress text; every other result adds nothing.
                    string message = (result.Result.IsOk == false && result.Result.IsMessage == true) ? " - " + result.Result.Message : "";
                    if (test is null)
                    {
                        outer.Warning($"Failed to find {entityId}{message}", 1);
                    }
                    else
                    {
                        outer.Success($"Found {test}{message}", 1);
                    }

                    return result.Single;
                }
                catch (Exception ex)
                {
                    outer.Exception("Failed to find " + (entityId?.ToString() ?? "entity"), ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Loads one entity with its data and embedded actions. It returns the query's status
        /// carrying the value cast to ILoadableEntity, which is null when the entity is missing or
        /// not loadable. When preUpdater is given, no local updater is made and _taskQuery
        /// snapshots preUpdater instead. Otherwise a snapshot of providerUpdater, or a new provider
        /// updater, is created and disposed on return.
        /// </summary>
        private async Task<ClientResult<ILoadableEntity>> _taskQueryGetLoaded(ICancel context, IClientProvider provider, IProgressUpdater providerUpdater, EntityId entityId, bool isGenerated, IProgressUpdater preUpdater = null, bool isRawExtractedData = false, bool isFallbackExtractedData = false)
        {
            using (IProgressUpdater updater = preUpdater == null ? (providerUpdater?.Snapshot() ?? CreateProviderUpdater(provider)) : null)
            {
                ClientQueryInput input = ClientQueryInput.Build(entityId: entityId, isLoadData: true, isGenerated: isGenerated, isEmbeddedActions: true, isRawExtractedData: isRawExtractedData, isFallbackExtractedData: isFallbackExtractedData);

                ClientQueryResult result = await _taskQuery(context, provider, updater, input, preUpdater).ConfigureAwait(false);
                ILoadableEntity value = result.Single?.Value as ILoadableEntity;

                return result.Result.Derived(value);
            }
        }

        internal Task<IList<EntityId>> GetTestIdsByHistoryAsync(JumpType jumpType, int topN, DateTime fromDate, DateTime? toDate, bool? isAvailable)
        {
            // Runs against LiveProvider with a newly created context.
            return _taskQueryIdsByHistory(GetCreateContext(), LiveProvider, jumpType, topN, fromDate, toDate, isAvailable);
        }

        /// <summary>
        /// Returns the Test ids that match the history query. Errors are reported to the updater
        /// rather than thrown, and a null EntityIds becomes an empty list.
        /// </summary>
        private async Task<IList<EntityId>> _taskQueryIdsByHistory(IClientContext context, IClientProvider provider, JumpType jumpType, int topN, DateTime fromDate, DateTime? toDate, bool? isAvailable)
        {
            using (IProgressUpdater updater = CreateProviderUpdater(provider))
            {
                ClientQueryInput input = ClientQueryInput.BuildHistory(EntityType.Test, jumpType, topN, fromDate, toDate, isAvailable);

                ClientQueryResult result = await _taskQuery(context, provider, updater, input).ConfigureAwait(false);

                if (result.Result.IsError)
                {
                    updater?.Exception("Failed to query history", result.Result.Error);
                }

                return result.EntityIds ?? new List<EntityId>();
            }
        }

        internal Task<IList<HistoryResult>> GetAthleteHistoryResultsAsync(Guid athleteId, JumpType jumpType, ResultTerm resultTerm, int topN, DateTime fromDate, DateTime? toDate, ResultLimb? trialLimb, double? jumpParam, List<Guid> jumpAttributeValueIds)
        {
            // Task.Run moves the query off the caller's synchronization context; the athlete's
            // matching results are downloaded first (HistoryQuery).
            var query = new HistoryQuery { service = this, athleteId = athleteId, jumpType = jumpType, resultTerm = resultTerm, topN = topN, fromDate = fromDate, toDate = toDate, trialLimb = trialLimb, jumpParam = jumpParam, jumpAttributeValueIds = jumpAttributeValueIds };
            return Task.Run(query.QueryAsync);
        }

        /// <summary>
        /// athleteId is wrapped as an Athlete entity id, and the other arguments pass unchanged to
        /// BuildHistoryResults. Errors are reported to the updater, and a missing list becomes an
        /// empty one.
        /// </summary>
        private async Task<IList<HistoryResult>> _taskQueryAthleteHistoryResults(IClientContext context, IClientProvider provider, Guid athleteId, JumpType jumpType, ResultTerm resultTerm, int topN, DateTime fromDate, DateTime? toDate, ResultLimb? trialLimb, double? jumpParam, List<Guid> jumpAttributeValueIds)
        {
            using (IProgressUpdater updater = CreateProviderUpdater(provider))
            {
                ClientQueryInput input = ClientQueryInput.BuildHistoryResults(EntityId.FromValue(EntityType.Athlete, athleteId), jumpType, resultTerm, topN, fromDate, toDate, trialLimb, jumpParam, jumpAttributeValueIds);

                ClientQueryResult result = await _taskQuery(context, provider, updater, input).ConfigureAwait(false);

                if (result.Result.IsError)
                {
                    updater?.Exception("Failed to query history results", result.Result.Error);
                }

                return result.HistoryResults ?? new List<HistoryResult>();
            }
        }

        internal Task<IList<LeaderboardEntry>> GetLeaderboardAsync(JumpType jumpType, ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate)
        {
            // Task.Run runs the leaderboard query on the thread pool, using LiveProvider and a new
            // context.
            return Task.Run(async () =>
            {
                return await _taskQueryLeaderboard(GetCreateContext(), LiveProvider, jumpType, resultTerm, athleteAttributeValueId, topN, fromDate, toDate).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Errors are reported to the updater rather than thrown; a null Leaderboard becomes an
        /// empty list.
        /// </summary>
        private async Task<IList<LeaderboardEntry>> _taskQueryLeaderboard(IClientContext context, IClientProvider provider, JumpType jumpType, ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate)
        {
            using (IProgressUpdater updater = CreateProviderUpdater(provider))
            {
                ClientQueryInput input = ClientQueryInput.BuildLeaderboard(jumpType, resultTerm, athleteAttributeValueId, topN, fromDate, toDate);

                ClientQueryResult result = await _taskQuery(context, provider, updater, input).ConfigureAwait(false);

                if (result.Result.IsError)
                {
                    updater?.Exception("Failed to query leaderboard", result.Result.Error);
                }

                return result.Leaderboard ?? new List<LeaderboardEntry>();
            }
        }

        /// <summary>
        /// Central query wrapper that validates the input and provider, runs provider.Query, checks
        /// cancellation and then validates the output. Any exception from these steps is returned,
        /// not thrown, as a ClientQueryResult whose Result holds the exception. That result takes
        /// the provider's source type, or Local when the provider is null.
        /// </summary>
        private async Task<ClientQueryResult> _taskQuery(ICancel context, IClientProvider provider, IProgressUpdater providerUpdater, ClientQueryInput input, IProgressUpdater preUpdater = null)
        {
            using (CreateLauncher("_taskQuery (" + (input?.ToString() ?? "<NULL Query>") + ")"))
            using (IProgressUpdater updater = preUpdater?.Snapshot(1) ?? providerUpdater?.Snapshot())
            {
                try
                {
                    if (input == null)
                    {
                        throw new ClientException("Invalid input");
                    }
                    if (provider == null)
                    {
                        throw new ClientException("Invalid provider");
                    }

                    ClientQueryResult output = await provider.Query(updater, input).ConfigureAwait(false);
                    // Cancellation is checked only after the provider returns, so a cancelled
                    // query still runs to completion before it becomes an error.
                    context.CheckCancel("_taskQuery");

                    if (output == null)
                    {
                        throw new ClientException("Invalid output");
                    }
                    // An output must either carry a result or report an error; an output that is
                    // empty yet not an error is rejected as invalid.
                    if (!output.HasResult && !output.Result.IsError)
                    {
                        throw new ClientException("Invalid result");
                    }

                    return output;
                }
                catch (Exception ex)
                {
                    return new ClientQueryResult(provider?.SourceType ?? EntitySourceType.Local, input) { Result = new ClientResult(ex) };
                }
            }
        }

        /// <summary>
        /// First loads the athlete's tests, appending and syncing the athlete, then downloads data
        /// for tests that pass the optional filter and are not already local. A load error is
        /// returned as is. A missing master provider or an offline state returns a "Not
        /// Synchronised Online" result, and when no ids match, Ok is returned without downloading.
        /// </summary>
        private async Task<ClientResult> _taskDownloadAthleteTestResults(Guid athleteId, Func<Jump, bool> filter = null)
        {
            ClientResult load = await LoadAthleteTests(new List<EntityId>() { EntityId.FromValue(EntityType.Athlete, athleteId) }, TestSyncAthletesOption.AppendAthletesAndSync).ConfigureAwait(false);
            if(load.IsError)
            {
                return load;
            }

            if (MasterProvider == null || !LiveServiceState.IsOnlineOrWorking())
            {
                return new ClientResult("Not Synchronised Online");
            }

            // A jump is kept only when the optional filter accepts it and its data is not
            // available locally; a null filter accepts every jump.
            IList<Guid> ids = GetTestIdsByAthleteId(athleteId, (jump) =>
            {
                if (filter != null && filter(jump) == false)
                {
                    return false;
                }

                if (jump.DataState.IsAvailableLocal())
                {
                    return false;
                }

                return true;
            });
            if (ids.Count == 0)
            {
                return ClientResult.Ok;
            }

            return await _taskDownloadSave(GetCreateContext(), true, ids?.Select(id => EntityId.FromValue(EntityType.Test, id))).ConfigureAwait(false);
        }

        /// <summary>
        /// Handled delegate for downloads. An error result is added to the transfer and logged
        /// without touching the cache. A successful result is applied to the cache, pushed to
        /// registered entities through the cache's update ids, and then logged, all under
        /// _cacheLocker so the cache and the log stay in step.
        /// </summary>
        private Task<ClientResult> _LocalSaveAction(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult tx, IDisposable start, ClientProcessType process)
        {
            if (dest.IsError)
            {
                tx?.Add(dest);

                var log = _appendActionLogItem(src, dest, process);
                _notifyActionLogItem(log, process);
                return null;
            }

            using (_cacheLocker.Lock())
            {
                _cache.ProcessAction(dest, process);
                _UpdateRegisteredEntities(_cache.GetUpdateIds(), CacheEntityUpdateFlag.Update);
                tx?.Add(dest);

                var log = _appendActionLogItem(src, dest, process);
                _notifyActionLogItem(log, process);
            }

            return null;
        }

        /// <summary>
        /// LoadData delegate for downloads. It maps the item's local id to its main id, loads that
        /// entity with data from MasterProvider, and translates it back onto the local id using the
        /// input's update type and context. The tuple holds the translated entity and false. Any
        /// failure, including a missing value at either step or a null item, comes back as an error
        /// result rather than an exception.
        /// </summary>
        private async Task<ClientResult<Tuple<ILoadableEntity, bool>>> _LocalSaveLoadTranslateMasterData(ICancel context, ClientActionInput input, ILoadableEntity item, IDisposable start)
        {
            try
            {
                var localId = item?.EntityId; // can load test or result
                var test = _findMainIdLocked(localId, null);

                // Passing a null providerUpdater makes _taskQueryGetLoaded create its own provider
                // updater.
                ClientResult<ILoadableEntity> loadResult = await _taskQueryGetLoaded(context, MasterProvider, null, test, false).ConfigureAwait(false); // can load both test and results
                loadResult.ThrowIfErrorOrNoValue();

                ClientResult<IEntity> translated = _DownloadTranslate(context, input.Update, localId.Id, loadResult.Value, null, input.Context); // handle merges
                translated.ThrowIfErrorOrNoValue(); // only loads Tests

                return loadResult.Derived(Tuple.Create(translated.Value as ILoadableEntity, false));
            }
            catch (Exception ex)
            {
                return new ClientResult<Tuple<ILoadableEntity, bool>>(ex);
            }
        }

        /// <summary>
        /// Keeps ids whose entity type can load data and whose visible cached entity is loadable
        /// but has no local data. Null ids, entities not in the cache and entities already
        /// available locally are dropped. ToList forces the whole filter to run before the lock is
        /// released.
        /// </summary>
        private List<EntityId> _filterDownloadDataIds(IEnumerable<EntityId> entityIds)
        {
            using (_cacheLocker.Lock())
            {
                return entityIds.Where(entityId =>
                {
                    if (entityId == null || !entityId.Entity.CanLoadData())
                    {
                        return false;
                    }

                    if ((_cache?.GetVisibleEntity(entityId) as ILoadableEntity) is not ILoadableEntity current || current.DataState.IsAvailableLocal())
                    {
                        return false;
                    }

                    return true;
                })
                .ToList();
            }
        }

        /// <summary>
        /// Builds a Master download transfer: LoadData re-queries and translates each item, Handled
        /// saves it into the cache, and data errors are treated as errors. Returns null for a null
        /// or empty id list, and also when no id passes the checks below, so callers can skip the
        /// transfer.
        /// </summary>
        private ClientTransferInput _BuildDownloadDataInput(IEnumerable<EntityId> ids, ICancel cancel)
        {
            if (ids == null || !ids.Any())
            {
                return null;
            }

            ClientTransferInput downloadInput = new ClientTransferInput(EntitySourceType.Master)
            {
                IsIncludeErrors = true,
                Delegates = new ClientTransferInputDelegates(ClientProcessType.Download)
                {
                    LoadData = _LocalSaveLoadTranslateMasterData,
                    IsParallelLoadData = MasterProvider?.IsParallelQuery == true,
                    DataErrorAction = ClientTransferErrorAction.Error,

                    Handled = _LocalSaveAction,
                    Failed = _LocalFailed,

                    Cancel = cancel,
                }
            };

            foreach (EntityId entityId in ids)
            {
                // The lock is taken once per id, so other cache users can run between ids;
                // visibility and local data state are checked again under the lock.
                using (_cacheLocker.Lock())
                {
                    if (_cache?.GetVisibleEntity(entityId) is not ILoadableEntity current)
                    {
                        continue;
                    }

                    if (current.DataState.IsAvailableLocal())
                    {
                        continue;
                    }

                    // Each input copies the entity's Members and Data parts, and has no translate
                    // step attached.
                    ClientTransferExtensions.AddInput(downloadInput, _cache, new ClientActionInput(entityId, UpdateType.Updated, current.CopyEntity((EntityPart)(EntityPart.Members | EntityPart.Data)), Sync.Keep, (EntityPart)UPDATE_TIMER_RESET), null);
                }
            }

            // An input with no queued actions is returned as null, as it is for an empty id list.
            return downloadInput.Count == 0 ? null : downloadInput;
        }
    }
}
