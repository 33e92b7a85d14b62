/*
 * Supports the client service's import and history features through small nested state holders
 * whose fields are set before their methods run. The import helper loads each source item and can
 * reanalyse a jump against its recording. When translating entities into the destination, it
 * merges attributes. After each deferred result it updates the service cache, the import cache and
 * the source-to-destination id map, then logs the action. The history query downloads an athlete's
 * filtered test results before querying history, and the remaining classes bundle a permission
 * callback and the cache resources to release.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        private sealed partial class ey
        {
            /// <summary>
            /// Service whose cache, cache lock, query helpers and action log the import steps use.
            /// </summary>
            public ClientService arm;
            public IClientProvider sourceProvider;
            public IProgressUpdater sourceUpdater;
            public Analyser analyser;
            public ClientImportOptions options;
            public ClientCache importCache;
            /// <summary>
            /// Links source ids to destination ids; BuildImportContext reads it and
            /// ProcessDeferredResult adds to it.
            /// </summary>
            public ClientCacheIdMultiMap importIdMap;
            /// <summary>
            /// Passed to the service's translate update to resolve destination ids while the cache
            /// is accessed.
            /// </summary>
            public Func<EntityId, IClientTranslate, EntityId> _findDestIdLocked;

            /// <summary>
            /// Returns null when loadDataCount is zero, or when there is no source updater.
            /// Otherwise it returns a progress snapshot counting loadDataCount steps, which callers
            /// pass back to LoadItemAsync as start.
            /// </summary>
            internal IDisposable BeginLoadData(ICancel context, int actionCount, int preCreateCount, int loadDataCount)
            {
                int num = loadDataCount;
                if (num == 0)
                {
                    return null;
                }
                IProgressUpdater progressUpdater = sourceUpdater?.Snapshot(0);
                IProgressUpdater obj = progressUpdater;
                if (obj != null)
                {
                    obj.Count("Loading import data", num, default(ProgressState?), default(ProgressLogged));
                }
                return progressUpdater;
            }

            /// <summary>
            /// Loads one source item. The Boolean in the tuple is true only when a reanalysed copy
            /// of a jump replaces the loaded one. Reanalysis runs only when an analyser is set, the
            /// load succeeded and the item is a Jump. A reanalysis failure never fails the load: it
            /// falls back to the original jump with a Warning result.
            /// </summary>
            internal async Task<ClientResult<Tuple<ILoadableEntity, bool>>> LoadItemAsync(ICancel context, ClientActionInput input, ILoadableEntity item, IDisposable start)
            {
                // start serves as the progress updater only if it is an IProgressUpdater, such as
                // the snapshot from BeginLoadData; otherwise the cast yields null.
                ClientResult<ILoadableEntity> loaded = await arm._taskQueryGetLoaded(context, sourceProvider, sourceUpdater, item?.EntityId, item?.IsGenerated ?? false, start as IProgressUpdater, false, false).ConfigureAwait(false);
                if (analyser == null || loaded.IsError)
                {
                    return loaded.Derived(Tuple.Create(loaded.Value, false));
                }
                Jump jump = loaded.Value as Jump;
                if (jump == null)
                {
                    return loaded.Derived(Tuple.Create(loaded.Value, false));
                }
                ClientImportContext importContext = input.Context as ClientImportContext;
                try
                {
                    // Loads the jump's recording, whose data points drive the reanalysis; a
                    // missing recording becomes an exception so the catch below falls back.
                    ClientResult<ILoadableEntity> recordingResult = await arm._taskQueryGetLoaded(context, sourceProvider, sourceUpdater, jump.Recording?.EntityId, false, null, false, true).ConfigureAwait(false);
                    Recording recording = recordingResult.Value as Recording;
                    if (recording == null)
                    {
                        throw new Exception("Failed to load " + ModelResources.EntityType.Recording.Lower + " for reanalysis");
                    }
                    // Copies every part of the jump except its data, so the original stays
                    // untouched if reanalysis fails; the check below requires the copy to be
                    // loaded afterwards.
                    Jump jump2 = jump.CopyRecord(EntityParts.All ^ EntityPart.Data);
                    analyser.ReanalyseJump(recording.GetDataPoints(true), recording, jump2);
                    AnalysisReport report = analyser.Report;
                    if (report == null)
                    {
                        throw new Exception("Invalid reanalysis report");
                    }
                    if (report.HasErrors)
                    {
                        throw new Exception("Reanalysis error - " + string.Join(" - ", report.Messages));
                    }
                    if (!jump2.IsLoaded())
                    {
                        throw new Exception("Data not loaded after reanalysis");
                    }
                    if (importContext != null)
                    {
                        // Records the outcome on the import context: Ok when the report has no
                        // messages, Warning when it has some; the catch sets Error.
                        importContext.Reanalysed = ((!report.HasMessages) ? ClientResultType.Ok : ClientResultType.Warning);
                    }
                    if (report.HasMessages)
                    {
                        // Messages without errors keep the reanalysed jump but turn the result
                        // into a Warning carrying the messages joined by " - ".
                        return new ClientResult<Tuple<ILoadableEntity, bool>>(ClientResultType.Warning, "Reanalysis warning - " + string.Join(" - ", report.Messages), Tuple.Create((ILoadableEntity)jump2, true));
                    }
                    return loaded.Derived(Tuple.Create((ILoadableEntity)jump2, true));
                }
                catch (Exception ex)
                {
                    if (importContext != null)
                    {
                        importContext.Reanalysed = ClientResultType.Error;
                    }
                    // Any failure, including the checks thrown above, keeps the import going with
                    // the original jump and false.
                    return new ClientResult<Tuple<ILoadableEntity, bool>>(ClientResultType.Warning, ex.Message + " - using original results", Tuple.Create((ILoadableEntity)jump, false));
                }
            }

            /// <summary>
            /// Applies an update to the translated destination entity, then merges attributes on
            /// athlete and jump results. Configured extra attributes from the options are added as
            /// deep copies. Attributes already cached for the destination then win over any
            /// attribute with the same value id.
            /// </summary>
            internal ClientResult<IEntity> UpdateTranslated(ICancel context, UpdateType update, Guid translatedId, IEntity value, ISync sync, IClientActionContext acontext)
            {
                List<Attribute> oldAttributes = null;
                ClientResult<IEntity> result;
                IDisposable disposable;
                // Snapshots the destination's cached attributes under the cache lock before the
                // update replaces them. For other entity types, or when nothing is cached,
                // oldAttributes stays null and no merge of cached values happens.
                if (value != null && value.Entity.MatchFlag(EntityTypeFlag.Athlete | EntityTypeFlag.Test))
                {
                    disposable = arm._cacheLocker.Lock();
                    try
                    {
                        if (value.Entity == EntityType.Athlete)
                        {
                            Athlete record = arm._cache?.GetRecord<Athlete>(EntityId.FromValue(EntityType.Athlete, translatedId));
                            oldAttributes = record?.Attributes.Select((Attribute a) => a.DeepCopy()).ToList();
                        }
                        else if (value.Entity == EntityType.Test)
                        {
                            Jump record = arm._cache?.GetRecord<Jump>(EntityId.FromValue(EntityType.Test, translatedId));
                            oldAttributes = record?.Attributes.Select((Attribute a) => a.DeepCopy()).ToList();
                        }
                    }
                    finally
                    {
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                // The update itself runs after the cache lock has been released.
                result = arm._UpdateTranslate(update, translatedId, arm._cache.Access, value, _findDestIdLocked, arm._ImportTranslateDataState, sync, acontext, options.IsAllowPartialAttributes, true, true, true, true);
                Athlete athlete = ((result != null) ? (result.Value as Athlete) : null);
                if (athlete != null)
                {
                    // Groups the attribute edits on the athlete into one bulk change that ends
                    // when the scope is disposed.
                    disposable = athlete.BulkAttributeChanges();
                    try
                    {
                        List<Attribute> athleteAttributes = options.AthleteAttributes;
                        bool flag;
                        if (athleteAttributes == null)
                        {
                            flag = false;
                        }
                        else
                        {
                            flag = athleteAttributes.Any();
                        }
                        if (flag)
                        {
                            athlete.Attributes.AddRange(options.AthleteAttributes.Select((Attribute a) => a.DeepCopy()));
                        }
                        if (oldAttributes != null)
                        {
                            // Drops every attribute whose value id was cached, including extras
                            // just added from the options, then re-adds cached ones with a
                            // non-null value. Example: cached A=5 and C=null, incoming A=7 and B
                            // gives B and A=5, and C disappears. The where clause runs per item as
                            // attributes are added, so a repeated cached value id is added only
                            // once.
                            athlete.Attributes.RemoveWhere((Attribute a) => oldAttributes.ContainsAttributeValueId(a.ValueId));
                            foreach (Attribute item in from a in oldAttributes
                                                       where a?.Value != null && !athlete.Attributes.ContainsAttributeValueId(a.ValueId)
                                                       select a)
                            {
                                athlete.Attributes.Add(item);
                            }
                        }
                    }
                    finally
                    {
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                // Same merge as for athletes, using the test attributes from the options.
                Jump jump = ((result != null) ? (result.Value as Jump) : null);
                if (jump != null)
                {
                    disposable = jump.BulkAttributeChanges();
                    try
                    {
                        List<Attribute> testAttributes = options.TestAttributes;
                        bool flag2;
                        if (testAttributes == null)
                        {
                            flag2 = false;
                        }
                        else
                        {
                            flag2 = testAttributes.Any();
                        }
                        if (flag2)
                        {
                            jump.Attributes.AddRange(options.TestAttributes.Select((Attribute a) => a.DeepCopy()));
                        }
                        if (oldAttributes != null)
                        {
                            jump.Attributes.RemoveWhere((Attribute a) => oldAttributes.ContainsAttributeValueId(a.ValueId));
                            foreach (Attribute item2 in from a in oldAttributes
                                                        where a?.Value != null && !jump.Attributes.ContainsAttributeValueId(a.ValueId)
                                                        select a)
                            {
                                jump.Attributes.Add(item2);
                            }
                        }
                    }
                    finally
                    {
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Finishes one deferred import result. Errors are added to the transfer result and
            /// logged without touching any cache. Successes are applied to the service cache under
            /// its lock and logged. When the source id has a cached action, the result is mirrored
            /// into the import cache and the id map. Every path returns null instead of a task.
            /// </summary>
            internal Task<ClientResult> ProcessDeferredResult(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult itx, IDisposable start, ClientProcessType process)
            {
                ClientImportContext clientImportContext = dest.Context as ClientImportContext;
                EntityId sourceId = clientImportContext?.SourceId;
                // The destination id falls back to the result's own entity id when the context has
                // none.
                EntityId destId = clientImportContext?.DestId ?? dest.EntityId;
                if (dest.IsError)
                {
                    itx?.Add(dest);
                    ClientActionLogItem item = arm._appendActionLogItem(src, dest, ClientProcessType.Import, sourceId, destId, 0, 0);
                    arm._notifyActionLogItem(item, ClientProcessType.Import, false, false);
                    return null;
                }
                using (arm._cacheLocker.Lock())
                {
                    // Applies the result to the service cache; with no source input, nothing is
                    // logged afterwards.
                    arm._ProcessCacheAction(itx, dest, ClientProcessType.Import);
                    if (src == null)
                    {
                        return null;
                    }
                    ClientActionLogItem item2 = arm._appendActionLogItem(src, dest, ClientProcessType.Import, sourceId, destId, 0, 0);
                    arm._notifyActionLogItem(item2, ClientProcessType.Import, false, false);
                    // Without a source id or a cached source action, the import cache and id map
                    // stay unchanged; these early returns, like the one above, also skip the
                    // prompt after the lock.
                    if (sourceId == null)
                    {
                        return null;
                    }
                    ClientActionResult action = importCache.GetAction(sourceId);
                    if (action == null)
                    {
                        return null;
                    }
                    ISync sync = dest.BuildSync(SyncType.Upload);
                    UpdateType update = ((!src.Update.IsRemoved()) ? UpdateType.Updated : UpdateType.Removed);
                    // Rebuilds the cached source action with the destination's upload sync and the
                    // source input's part. The update becomes Removed when the source update was a
                    // removal, otherwise Updated; all other fields come from the cached action.
                    ClientActionResult clientActionResult = new ClientActionResult(action.EntityId, update, action.Value, action.Tag, action.ModifiedDate, action.CreatedDate, action.LegacyId, sync, src.Part, false, action.Result, action.Context, false, null);
                    importCache.ProcessAction(clientActionResult, (ClientProcessType)_UpdateOuterCount);
                    // Mapping this action lets BuildImportContext later find the source ids for
                    // the destination.
                    importIdMap.MapLocalAction(clientActionResult);
                }
                // Runs only after the cache lock is released.
                arm.RateLimitedPromptCache();
                return null;
            }

            /// <summary>
            /// Logs a deferred result without changing any cache; the destination result, when
            /// present, is also added to the transfer result. With both inputs null it does
            /// nothing. The context comes from the destination result if present, else from the
            /// source input, and the method returns null.
            /// </summary>
            internal Task<ClientResult> LogDeferredResult(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult itx, IDisposable start, ClientProcessType process)
            {
                if (dest == null && src == null)
                {
                    return null;
                }
                if (dest != null)
                {
                    itx?.Add(dest);
                }
                IClientActionContext clientActionContext = dest?.Context ?? src?.Context;
                ClientImportContext clientImportContext = clientActionContext as ClientImportContext;
                EntityId sourceId = clientImportContext?.SourceId;
                EntityId destId = clientImportContext?.DestId ?? dest?.EntityId;
                ClientActionLogItem item = arm._appendActionLogItem(src, dest, ClientProcessType.Import, sourceId, destId, 0, 0);
                arm._notifyActionLogItem(item, ClientProcessType.Import, false, false);
                return null;
            }

            /// <summary>
            /// Builds an import context for a destination id from the id map. The first mapped
            /// local id becomes the source id, or null when none is mapped. All mapped local ids
            /// and the other ids found for the destination are kept alongside it.
            /// </summary>
            internal IClientActionContext BuildImportContext(EntityId destId)
            {
                IReadOnlyList<EntityId> readOnlyList = importIdMap.FindLocalIds(destId);
                EntityId sourceId = readOnlyList.FirstOrDefault();
                List<EntityId> otherIds = importIdMap.FindMainOtherIds(destId);
                return new ClientImportContext(sourceId, readOnlyList, destId, otherIds);
            }
        }

        /// <summary>
        /// Holds the criteria of one athlete history request; the fields are set before QueryAsync
        /// runs.
        /// </summary>
        private sealed class HistoryQuery
        {
            public ClientService service;

            public Guid athleteId;

            public JumpType jumpType;

            public DateTime fromDate;

            public DateTime? toDate;

            public double? jumpParam;

            public List<Guid> jumpAttributeValueIds;

            public ResultTerm resultTerm;

            public int topN;

            public ResultLimb? trialLimb;

            /// <summary>
            /// Downloads the athlete's test results first, passing MatchesFilter to select jumps,
            /// and only then queries history from the live provider. The history call gets the same
            /// criteria plus resultTerm, topN and trialLimb, which the filter does not use.
            /// </summary>
            internal async Task<IList<HistoryResult>> QueryAsync()
            {
                await service._taskDownloadAthleteTestResults(athleteId, MatchesFilter).ConfigureAwait(false);
                return await service._taskQueryAthleteHistoryResults(service.GetCreateContext(), service.LiveProvider, athleteId, jumpType, resultTerm, topN, fromDate, toDate, trialLimb, jumpParam, jumpAttributeValueIds).ConfigureAwait(false);
            }

            /// <summary>
            /// A jump passes only if its type matches and its recording date is on or after
            /// fromDate. When toDate is set, the date must also not be after it, so both bounds are
            /// inclusive.
            /// </summary>
            internal bool MatchesFilter(Jump jump)
            {
                if (jump.JumpType != jumpType)
                {
                    return false;
                }
                DateTime dateOfRecording = jump.Metadata.DateOfRecording;
                if (dateOfRecording < fromDate)
                {
                    return false;
                }
                if (toDate.HasValue && dateOfRecording > toDate.Value)
                {
                    return false;
                }
                if (jumpParam.HasValue)
                {
                    double? param = jump.Param;
                    double? num = jumpParam;
                    // Compares nullable values exactly: with jumpParam 0, a jump whose Param is
                    // null fails because HasValue differs, even though both defaults are 0.
                    if (!(param.GetValueOrDefault() == num.GetValueOrDefault() && param.HasValue == num.HasValue))
                    {
                        return false;
                    }
                }
                // A null or empty id list applies no attribute filter; otherwise at least one
                // attribute of the jump must carry one of the ids.
                if ((jumpAttributeValueIds?.Count() ?? 0) > 0)
                {
                    if (!jump.Attributes.Any((Attribute a) => jumpAttributeValueIds.Contains(a.ValueId)))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Turns entity-type change notifications into a permission refresh, running
        /// updatePermissions only for athlete changes and ignoring all other types.
        /// </summary>
        private sealed class PermissionRefresh
        {
            public Action updatePermissions;

            internal void OnEntityTypeChanged(EntityType e)
            {
                if (e == EntityType.Athlete)
                {
                    updatePermissions.Invoke();
                }
            }
        }

        /// <summary>
        /// Keeps the resources of one cache operation so they can be released separately: the
        /// master cache is disposed, and the tokens are handed back to the service under their
        /// name.
        /// </summary>
        private sealed class CacheScope
        {
            public ClientCache masterCache;

            public ClientService service;

            public string tokensName;

            public ClientCacheTokens tokens;

            public IClientContext context;

            internal void DisposeMasterCache()
            {
                // Does nothing when no master cache was set.
                masterCache?.Dispose();
            }

            internal void ReturnTokens()
            {
                service._returnCacheTokens(tokensName, tokens);
            }
        }

        private sealed partial class gh
        {
            public ClientUpdater outer;

            public IClientProvider localProvider;

            public ClientSyncResult stx1;

            public CacheScope cacheScope;
        }
    }
}
