/*
 * Downloads master records into the local store and merges them with what is already held locally.
 * _launchDownloadSave is the entry point: it takes the bulk and action mutexes and hands the ids
 * to _taskDownloadSave. _taskDownloadSave filters the ids, requires an online master provider,
 * builds a transfer input and runs it through _outerActions before updating the cache.
 * _DownloadMerge turns a master transfer result into a local input of create, update and remove
 * actions, with the _Download* methods as its delegates for translation, data loading, pre-action,
 * success and failure. The two attribute helpers translate attribute value ids into attributes in
 * a destination list, either all-or-nothing or partially.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.ImportExport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public partial class ClientService
    {
        /// <summary>
        /// Runs a download-and-save for the given ids while holding the bulk action mutex and the
        /// action mutex, and returns failures as an error result rather than throwing them. When
        /// isBackground is true, the background sequence updater is used, and on failure no last
        /// error is set and _checkDropped is not called.
        /// </summary>
        private async Task<ClientResult> _launchDownloadSave(IEnumerable<EntityId> ids, IProgressBarUpdate progress, ICancel cancel, bool isBackground)
        {
            // A null or empty id set is a successful no-op, so no launcher, log scope or mutex is
            // taken.
            if (ids == null || ids.Any() != true)
                return ClientResult.Ok;

            using (IClientLauncher _launcher = CreateLauncherReset(nameof(_launchDownloadSave)))
            {
                using (OperationLog.StartFinish($"MakeAvailableOffline", OperationLevel.Information))
                {
                    using (ClientUpdater launch = isBackground ? new ClientUpdater(BackgroundSequence) : new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.SaveData, true))
                    {
                        bool actioned = false;
                        IClientContext context = null;

                        try
                        {
                            context = _launcher.Context = GetCreateContext();

                            // Both locks are awaited before either result is checked, so the
                            // action mutex is requested even when the bulk lock reported an error;
                            // the first error found is then thrown into the catch below.
                            ClientResult bulkMutexresult = await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false);
                            ClientResult mutexresult = await _launcher.LockMutex(_actionMutex).ConfigureAwait(false);

                            bulkMutexresult.ThrowIfError();
                            mutexresult.ThrowIfError();

                            // isBackground is passed on as internalLaunch, and the test loader is
                            // enabled, so the ids are test-loaded before they are filtered.
                            ClientResult loadresult = await _taskDownloadSave(context, isBackground, ids, progress, cancel, true).ConfigureAwait(false);

                            CheckPromptCache();

                            // actioned is true only while the load result is being thrown, so an
                            // error carried back in that result is not logged again through launch
                            // in the catch. Errors thrown by locking or by CheckPromptCache are
                            // still logged there.
                            actioned = true;

                            loadresult.ThrowIfError();

                            actioned = false;

                            return loadresult;
                        }
                        catch (Exception ex)
                        {
                            if (!actioned)
                                launch?.Exception("Failed to save record data", ex);

                            // Only foreground runs record the composite message as the last error
                            // and pass the exception to _checkDropped; context can still be null
                            // here if GetCreateContext threw.
                            if (!isBackground)
                            {
                                _setLastError($"Download data save error - {ex.CompositeMessage()}");
                                _checkDropped(context, ex, launch);
                            }

                            return new ClientResult(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters the ids, builds a save input and runs it against the local provider, then
        /// updates the cache with the outcome. Thrown errors are caught and returned as results.
        /// "Not Synchronised Online" is returned without any launch log when there is no master
        /// provider or the live service is neither online nor working.
        /// </summary>
        private async Task<ClientResult> _taskDownloadSave(IClientContext context, bool internalLaunch, IEnumerable<EntityId> ids, IProgressBarUpdate progress = null, ICancel cancel = null, bool useTestLoader = false)
        {
            if (ids == null || ids.Any() != true)
                return ClientResult.Ok;

            IClientProvider localProvider = LocalProvider;

            // The launcher is named after this method and the ids, joined with commas through
            // their string form.
            using (IClientLauncher _launcher = CreateLauncher($"{nameof(_taskDownloadSave)} ({(ids == null ? "<NULL IDS>" : ids.Any() != true ? "<EMPTY IDS>" : string.Join(", ", ids))})"))
            {
                using (ClientUpdater launch = internalLaunch ? new ClientUpdater(BackgroundSequence) : new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.SaveData, false))
                {
                    // Only internal launches get a dropped-actions updater; otherwise null is
                    // passed to _outerActions, and the using statement accepts a null.
                    using (ClientUpdater droppedUpdater = internalLaunch ? new ClientUpdater(BackgroundSequence) : null)
                    {
                        using (IProgressUpdater localUpdater = CreateLocalUpdater())
                        {
                            using (new ClientProgressRegister(this, ClientProgressType.Local, progress))
                            {
                                using (BulkOperation(false))
                                {
                                    // info names the work in the log messages. It stays "data
                                    // download" until the input is built, then becomes the input
                                    // description, and after success becomes the transfer summary.
                                    string info = "data download";

                                    try
                                    {
                                        // A test-load error is returned as it is, before any
                                        // filtering, mutex or logging.
                                        if (useTestLoader)
                                        {
                                            ClientResult testresult = await _TestLoadAsync(ids, false).ConfigureAwait(false);

                                            if (testresult.IsError)
                                                return testresult;
                                        }

                                        // When the filter leaves nothing to save, the run succeeds
                                        // without checking the online state or taking the
                                        // download-save mutex.
                                        List<EntityId> saveids = _filterDownloadDataIds(ids);

                                        if (saveids.Count == 0)
                                            return ClientResult.Ok;

                                        if (MasterProvider == null || LiveServiceState.IsOnlineOrWorking() == false)
                                            return new ClientResult("Not Synchronised Online");

                                        // This case is thrown rather than returned, so the catch
                                        // logs it through launch and, for internal launches, sets
                                        // the last error.
                                        if (localProvider == null)
                                            throw new ClientException($"Invalid provider");

                                        (await _launcher.LockMutex(_downloadSaveMutex).ConfigureAwait(false)).ThrowIfError();

                                        // Cancellation is checked once the download-save mutex is
                                        // held and again after the input is built, so a cancel
                                        // requested during either wait stops the run before
                                        // _outerActions writes anything.
                                        context.CheckCancel(nameof(_taskDownloadSave));

                                        // An input that is null or empty after building ends the
                                        // run as a success.
                                        ClientTransferInput input = _BuildDownloadDataInput(saveids, cancel);

                                        if (input == null || input.Count == 0)
                                            return ClientResult.Ok;

                                        info = input.ToString();

                                        launch?.Count($"Executing {info}");

                                        context.CheckCancel(nameof(_taskDownloadSave));

                                        // _outerActions executes the input against the local
                                        // provider, with localUpdater receiving progress and
                                        // droppedUpdater passed only for internal launches. Its
                                        // result is not checked until the cache has been updated.
                                        ClientTransferResult tx = await _outerActions(context, input, localProvider, null, localUpdater, true, "Saving local data", "Saved local data", "Failed to save local data", droppedUpdater, internalLaunch, "save action", true, null).ConfigureAwait(false);

                                        // The cache is updated from the transfer result before the
                                        // result's error is thrown, so actions that did complete
                                        // are reflected even when the overall result is an error.
                                        _UpdateCache(tx, localUpdater, ClientProcessType.SaveData);

                                        tx.Result.ThrowIfError();

                                        info = tx.GetInfo(false, ClientTransferInfoFlag.AllBase);

                                        launch?.Success($"Successfully executed {info}");

                                        return ClientResult.Ok;
                                    }
                                    catch (Exception ex)
                                    {
                                        // The local updater is synced on failure as well, before
                                        // the failure is logged.
                                        localUpdater?.Sync();
                                        launch?.Exception($"Failed to execute {info}", ex);

                                        // Internal launches record the error as the last error
                                        // without appending an action log entry; foreground
                                        // launches report only through launch.
                                        if (internalLaunch)
                                            _setLastError($"Action error - {ex.CompositeMessage()}", appendActionLog: false);

                                        return new ClientResult(ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a master transfer result into a local SaveData input and returns null for a
        /// null result or one from any other source. Each action that is neither an error nor a
        /// plain load becomes a Created, Updated or Removed input, a remove-and-create pair, or
        /// nothing, depending on what the local cache holds. uploadChanges supplies MergeType
        /// values, and updatePermissions is only invoked through the Start delegate.
        /// </summary>
        private ClientTransferInput _DownloadMerge(ClientTransferResult tx, IBlipMutex blipMutex, Dictionary<EntityId, UpdateType> uploadChanges, Action updatePermissions)
        {
            if (tx == null || tx.SourceType != EntitySourceType.Master)
                return null;

            // Load errors are ignored, and data is only loaded for inputs that pass
            // _DownloadLoadDataFilter. Parallel loading follows the master provider and is off
            // when there is no master provider.
            ClientTransferInput result = new ClientTransferInput(EntitySourceType.Local)
            {
                IsBulkMergeEnabled = true,
                Delegates = new ClientTransferInputDelegates(ClientProcessType.SaveData)
                {
                    Start = (context, actionCount, preCreateCount, loadDataCount) => _DownloadStart(context, actionCount, preCreateCount, loadDataCount, updatePermissions),
                    Stop = _DownloadStop,
                    Pause = _BulkActionPause,
                    LoadDataFilter = _DownloadLoadDataFilter,
                    LoadData = _DownloadLoadData,
                    IsParallelLoadData = MasterProvider?.IsParallelQuery ?? false,
                    DataErrorAction = ClientTransferErrorAction.Ignore,
                    Translate = _DownloadTranslate,
                    TranslateId = _findLocalIdLocked,
                    PreAction = _DownloadPreAction,
                    Handled = _DownloadAction,
                    Failed = _DownloadFailed
                }
            };

            // Entries added below go into the caller's dictionary when one is passed. A null is
            // replaced by a local empty dictionary so that lookups need no null checks.
            uploadChanges = uploadChanges ?? new Dictionary<EntityId, UpdateType>();

            // Maps the legacy id of each created or updated master record to its current id,
            // keeping one entry per legacy id. Example: if the master reports record B as created
            // with legacy id A, the map holds A -> B, and a removal of A can then be folded into B
            // below.
            Dictionary<EntityId, EntityId> legacyCountKeys = tx.Actions.Where(a => (a.Update == UpdateType.Created || a.Update == UpdateType.Updated) && a.LegacyId != null).ToDictionaryDistinct(a => a.LegacyId, a => a.EntityId);
            // Maps a new master id to the local id of the record it replaces. It is filled when
            // such a removal is folded and is consulted when an id is not found in the id cache.
            Dictionary<EntityId, EntityId> dependantKeys = null;            

            // Actions are walked in the dependency order returned by SortDepends(false).
            foreach (ClientActionResult item in tx.Actions.SortDepends(false))
            {
                // Errors and plain loads carry no change to merge.
                if (item.IsError || item.Update == UpdateType.Loaded)
                    continue;

                EntityId entityId = item.EntityId;

                if (entityId == null)
                    continue;

                bool isRemoved = item.IsRemoved;
                IEntity entity = item.Value;

                // A non-removal without a value has nothing to create or update. Embedded entities
                // are not merged by this loop.
                if (!isRemoved && entity == null)
                    continue;

                //dependants
                if (entity != null && entity.Entity.IsEmbedded())
                    continue;

                // The id and action caches are read under the cache lock, and every input for this
                // action is added while the lock is held.
                using (_cacheLocker.Lock())
                {
                    EntityId localId = _idCache?.FindLocalId(entityId);

                    // This is the fallback for a new master id whose legacy record was folded
                    // earlier in this loop, so the update targets the existing local record.
                    if (localId == null && dependantKeys != null)
                        localId = dependantKeys.FindValue(entityId);

                    EntityId changeKey = entityId;

                    // A media record with no local id is looked up again under a key built from
                    // its entity type and its owner's id. That key is also used for the MergeType
                    // lookups below.
                    if (localId == null && entityId.Entity.IsMedia())
                    {
                        EntityId ownerId = entity?.Owner?.EntityId;

                        if (ownerId != null)
                        {
                            changeKey = EntityId.FromValue(entityId.Entity, ownerId.Id);
                            localId = _idCache?.FindLocalId(changeKey);
                        }
                    }

                    ClientActionResult localAction = _cache?.GetAction(localId);
                    IEntity localEntity = localAction?.Value;

                    // With no local value, the record is either created from a copy of the master
                    // value or skipped; a removal of a record that is not held locally needs no
                    // input.
                    if (localEntity == null)
                    {
                        if (isRemoved || entity == null)
                            continue;

                        // A cached removal, or a known local id with no cached action, means the
                        // record was removed locally, so it is not recreated.
                        if (localAction?.IsRemoved == true || (localId != null && localAction == null))
                            continue; //removed locally

                        ISync sync = item.BuildSync(SyncType.Download);

                        result.AddInput(_cache, new ClientActionInput(null, UpdateType.Created, entity.CopyEntity(), sync));
                        continue; //does not exist locally
                    }
                    
                    ISync localSync = localAction.Sync;

                    // A master removal of a locally held record is either folded into an upload
                    // merge or turned into a local remove.
                    if (isRemoved)
                    {
                        // When the local record's sync entity id or legacy id appears as a legacy
                        // id that the master has reissued under a new id, the local record is kept
                        // and bound to the new id instead of being removed.
                        if (legacyCountKeys.Count > 0 && localSync != null)
                        {
                            EntityId convertedId = localSync.EntityId != null ? legacyCountKeys.FindValue(localSync.EntityId) : null;
                            if (convertedId == null)
                                convertedId = localSync.LegacyId != null ? legacyCountKeys.FindValue(localSync.LegacyId) : null;
                            if (convertedId != null)
                            {
                                if (dependantKeys == null)
                                    dependantKeys = new Dictionary<EntityId, EntityId>();
                                dependantKeys[convertedId] = localId;

                                // The new id inherits an upload change recorded under the old ids
                                // unless it already has its own. When both old ids have one, the
                                // entry for the sync entity id wins because it is assigned second.
                                if (!uploadChanges.ContainsKey(convertedId))
                                {
                                    if (localSync.LegacyId != null && uploadChanges.ContainsKey(localSync.LegacyId))
                                        uploadChanges[convertedId] = uploadChanges[localSync.LegacyId];
                                    if (localSync.EntityId != null && uploadChanges.ContainsKey(localSync.EntityId))
                                        uploadChanges[convertedId] = uploadChanges[localSync.EntityId];
                                }
                                continue; //upload merge
                            }
                        }

                        // The removal is skipped when _checkSyncDownloadRemoveId returns false for
                        // this id; _DownloadAction clears that id's record once an action for it
                        // succeeds.
                        if (!_checkSyncDownloadRemoveId(entityId))
                            continue; //failed too many times

                        ISync removeSync = item.BuildSync(SyncType.Download);
                        // The remove input carries a placeholder of the master value, or of the
                        // local value when the master sends none.
                        result.AddInput(_cache, new ClientActionInput(localId, UpdateType.Removed, (entity ?? localEntity)?.ToPlaceholder(), removeSync) { MergeType = uploadChanges.FindValue(changeKey)});

                        continue; //removed
                    }

                    // A local record in Change state keeps the Change type on its new sync; any
                    // other local record gets a Download sync.
                    ISync merge = item.BuildSync(localSync?.Type == SyncType.Change ? SyncType.Change : SyncType.Download);

                    // A matching tag with a local sync of type Change, Upload, Creating or
                    // Download means this version is already held, so no input is added.
                    if (localSync != null && localSync.Tag == merge.Tag)
                    {
                        if (localSync.Type == SyncType.Change || localSync.Type == SyncType.Upload || localSync.Type == SyncType.Creating || localSync.Type == SyncType.Download || localSync.Type == SyncType.Change)
                            continue; //already resolved
                    }

                    // Once the id is updated directly, any folded legacy binding for it is
                    // dropped.
                    dependantKeys?.Remove(entityId);

                    // Records whose modification is disabled are replaced rather than updated: the
                    // local record is removed and a fresh copy is created, both with the same
                    // download sync.
                    if (item.Entity.IsModifyDisabled())
                    {
                        ISync sync = item.BuildSync(SyncType.Download);

                        result.AddInput(_cache, new ClientActionInput(localId, UpdateType.Removed, (entity ?? localEntity)?.ToPlaceholder(), sync) { MergeType = uploadChanges.FindValue(changeKey) });
                        result.AddInput(_cache, new ClientActionInput(null, UpdateType.Created, entity.CopyEntity(), sync));
                        continue; //force create and remove
                    }

                    // IsReload is set when the local copy holds locally available data, which
                    // makes _DownloadLoadDataFilter select the input for a full load from the
                    // master.
                    result.AddInput(
                        _cache, 
                        new ClientActionInput(localId, UpdateType.Updated, entity.CopyEntity(), merge)
                        {
                            IsReload = localEntity.DataState.IsAvailableLocal(), //check if more data available
                            MergeType = uploadChanges.FindValue(changeKey)
                        });
                }
            }

            if (ClientTrace.IsTraceSync)
                Trace.TraceVerbose($"Download Merge - {result}");

            return result;
        }

        /// <summary>
        /// Maps a master data state to its local equivalent: a loaded state stays Loaded, an
        /// available state becomes AvailableLocal, and anything else becomes None. Loaded is tested
        /// first, so a state that passes both tests maps to Loaded.
        /// </summary>
        private DataState _DownloadTranslateDataState(DataState src)
        {
            if (src.IsLoaded())
                return DataState.Loaded;
            if (src.IsAvailable())
                return DataState.AvailableLocal;
            return DataState.None;
        }

        /// <summary>
        /// Translate delegate for download inputs. It hands the value to _UpdateTranslate with the
        /// local cache's access, the locked local id lookup and _DownloadTranslateDataState for
        /// data states.
        /// </summary>
        private ClientResult<IEntity> _DownloadTranslate(ICancel context, UpdateType update, Guid translatedId, IEntity value, ISync sync, IClientActionContext acontext)
        {
            return _UpdateTranslate(update, translatedId, _cache.Access, value, _findLocalIdLocked, _DownloadTranslateDataState, sync, acontext, false, true, true, true, true);
        }

        /// <summary>
        /// Stop delegate: syncs the updater when the start object is a DownloadContext and does
        /// nothing otherwise.
        /// </summary>
        private void _DownloadStop(ICancel context, IDisposable start)
        {
            (start as DownloadContext)?.Updater?.Sync();
        }

        /// <summary>
        /// Only inputs that _DownloadMerge flagged for reload have their data loaded; a null
        /// IsReload counts as false.
        /// </summary>
        private bool _DownloadLoadDataFilter(ClientActionInput input)
        {
            return input.IsReload == true;
        }

        /// <summary>
        /// Loads the full record from the master provider for a reload input, using the item's id
        /// and generated flag and the DownloadContext updater when there is one. Returns null for
        /// inputs the filter rejects; otherwise returns the query result rewrapped via Derived with
        /// false as the second tuple element.
        /// </summary>
        private async Task<ClientResult<Tuple<ILoadableEntity, bool>>> _DownloadLoadData(ICancel context, ClientActionInput input, ILoadableEntity item, IDisposable start)
        {
            if (_DownloadLoadDataFilter(input) == false)
                return null;

            ClientResult<ILoadableEntity> localLoad = await _taskQueryGetLoaded(context, MasterProvider, null, item?.EntityId, item?.IsGenerated == true, (start as DownloadContext)?.Updater).ConfigureAwait(false);

            return localLoad.Derived(Tuple.Create<ILoadableEntity, bool>(localLoad.Value, false));
        }

        /// <summary>
        /// Pre-action delegate: runs the DownloadContext's Order against the input entity before
        /// each action. Nothing runs when start is not a DownloadContext or has no Order.
        /// </summary>
        private void _DownloadPreAction(ICancel context, ClientActionInput input, IDisposable start)
        {
            (start as DownloadContext)?.Order?.Run(input.Entity);
        }

        /// <summary>
        /// Success delegate: applies the action to the local cache, then resolves the master id
        /// from the source sync id, else the result sync id, else a lookup from the local id. It
        /// then clears that id's entry in the remove check used by _DownloadMerge.
        /// </summary>
        private Task<ClientResult> _DownloadAction(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult tx, IDisposable start, ClientProcessType process)
        {
            _LocalCacheAction(context, src, dest, tx, start, process);

            EntityId localId = ((ClientActionBase)dest).EntityId;
            EntityId id = src?.Sync?.EntityId ?? dest?.Sync?.EntityId ?? (localId != null ? _findMainIdLocked(localId, TranslateSync) : null);

            _clearSyncDownloadRemoveId(id);

            return null;
        }

        /// <summary>
        /// Failure delegate: adds the failed result to the transfer and stores the error against
        /// the local and master ids. It then appends and notifies an action log item whose attempt
        /// count comes from the error store, or 1 when there is no store.
        /// </summary>
        private Task<ClientResult> _DownloadFailed(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult tx, IDisposable start, ClientProcessType process)
        {
            if (dest != null)
                tx?.Add(dest);

            EntityId localId = src?.EntityId;
            EntityId id = src?.Sync?.EntityId ?? dest?.Sync?.EntityId ?? (localId != null ? _findMainIdLocked(localId, TranslateSync) : null);

            _syncDownloadErrors?.SetAction(localId, id, dest);

            ClientActionLogItem logItem = _appendActionLogItem(src, dest, process, localId, id, 0, _syncDownloadErrors?.GetAttemptCount(localId, id) ?? 1);

            _notifyActionLogItem(logItem, process, false, false);

            return null;
        }

        /// <summary>
        /// Resolves each attribute value id through translate and the translated access, then
        /// appends an attribute built from the resolved value and its type. A null or empty input
        /// succeeds with dest unchanged, and a value already in dest by id is not added twice.
        /// </summary>
        private bool _TranslateAttributeValueIds(IEnumerable<Guid> srcValueIds, IList<ELTENOR.Model.Attribute> dest, IEntityAccess translatedAccess, Func<EntityId, IClientTranslate, EntityId> translate, ClientTranslateAttribute translateAttributeContext, bool allowPartial, ref bool isPartial)
        {
            if (srcValueIds == null || srcValueIds.Any() != true)
                return true;

            foreach (EntityLink<AttributeValue> attrValueLink in srcValueIds.Select(id => EntityLink<AttributeValue>.FromId(EntityType.AttributeValue, id)))
            {
                AttributeValue attrValue = attrValueLink?.Translate(translate, translatedAccess, translateAttributeContext)?.GetRecord(EntityParts.All, RegisterType.No);
                AttributeType attrType = attrValue?.Type?.GetRecord(EntityParts.All, RegisterType.No);

                // With allowPartial, an unresolvable id is skipped and isPartial is set. Without
                // it, dest is cleared, including entries added by earlier ids or calls, and false
                // is returned. Example: for ids [x, y, z] with y unresolvable, dest becomes [x, z]
                // with isPartial set, or empty with false returned.
                if (attrValue == null || attrType == null)
                {
                    if (allowPartial)
                    {
                        isPartial = true;
                        continue;
                    }
                    else
                    {
                        dest.Clear();
                        return false;
                    }
                }

                if (dest.ContainsAttributeValueId(attrValue.Id) == false)
                    dest.Add(new ELTENOR.Model.Attribute(attrType, attrValue));
            }

            return true;
        }

        /// <summary>
        /// Fills dest from srcValueIds first and then from the source attributes, and returns true
        /// only when everything resolved. With allowPartial, a missing item leaves the rest in dest
        /// and still yields false; without allowPartial, dest is emptied and false is returned.
        /// </summary>
        private bool _TranslateAttributes(IEnumerable<Guid> srcValueIds, IEnumerable<ELTENOR.Model.Attribute> src, IList<ELTENOR.Model.Attribute> dest, IEntityAccess translatedAccess, Func<EntityId, IClientTranslate, EntityId> translate, IClientActionContext acontext, bool allowPartial)
        {
            bool isPartial = false;

            ClientTranslateAttribute translateAttributeContext = new ClientTranslateAttribute(acontext);

            if (_TranslateAttributeValueIds(srcValueIds, dest, translatedAccess, translate, translateAttributeContext, allowPartial, ref isPartial) == false)
                return false;

            // Without a translated access, the source attributes are rebuilt: type and value ids
            // are translated, and new type and value objects are created from the names stored on
            // each source attribute. There is no duplicate check against dest in this branch.
            if (translatedAccess == null)
            {
                if (src != null)
                {
                    foreach (ELTENOR.Model.Attribute item in src)
                    {
                        EntityLink<AttributeType> attrType = item.Value?.Type?.Translate(translate, translatedAccess, translateAttributeContext);
                        EntityId attrValId = translate?.Invoke(item.ValueEntityId, translateAttributeContext);

                        if (attrType == null || attrValId == null)
                        {
                            if (allowPartial)
                            {
                                isPartial = true;
                                continue;
                            }
                            else
                            {
                                dest.Clear();
                                return false;
                            }
                        }

                        AttributeType attrTypeClone = new AttributeType(attrType.Id, item.TypeScope, item.TypeName, item.Type?.ShowInOverview == true);
                        attrTypeClone.SetAccess(translatedAccess, false);

                        AttributeValue attrValClone = new AttributeValue(attrValId.Id, attrType, item.ValueName);
                        attrValClone.SetAccess(translatedAccess, false);

                        dest.Add(new ELTENOR.Model.Attribute(attrTypeClone, attrValClone));
                    }
                }
            }
            else
            {
                // With an access, the source attributes are resolved by their value ids through
                // the same path as srcValueIds, so a value present in both lists is added once.
                if (_TranslateAttributeValueIds(src?.Select(attr => attr.ValueId), 
                    dest, 
                    translatedAccess, 
                    translate, 
                    translateAttributeContext, 
                    allowPartial, 
                    ref isPartial) == false)
                return false;
            }

            return isPartial == false;
        }
    }
}
