/*
 * Handles the upload half of synchronisation: it drops upload actions whose owning parent the
 * download is removing, tracks progress, and pre-creates or loads entities locally. For each
 * upload result it records logs and error attempts, then writes a follow-up action through
 * LocalProvider so the local cache shows the synced state; a successful result queues a Removed or
 * Created action, and a failed creation queues a Sync action. The handlers of those follow-up
 * transfers update the local cache and clear the upload-remove id. It also reads and creates token
 * records by name, and tracks contexts and sequences under locks. CancelContext cancels every
 * context and waits for activity to stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    public partial class ClientService
    {
        /// <summary>
        /// Returns false, meaning the upload should be dropped, when any dependant parent of the
        /// action is in the set of owners the download removes. Example: deletions {P} and
        /// dependant parents [Q, P]: Q does not match, P does, so (P, action id) is recorded and
        /// false is returned.
        /// </summary>
        private bool _UploadCheckDownloadOwnerDeletions(
            ClientActionResult localAction,
            HashSet<EntityId> downloadOwnerDeletions,
            List<Tuple<EntityId, EntityId>> uploadFilteredCreations
        )
        {
            // A null or empty set cannot filter anything, so the upload is kept.
            if (downloadOwnerDeletions == null || downloadOwnerDeletions.Count == 0)
                return true;
            var parent = localAction.EntityId;
            List<EntityId> dependantParentIds = null;
            // The cache query is turned into a list inside the lock, so no enumeration happens
            // after _cacheLocker is released; a null _cache or null answer leaves the list null.
            using (_cacheLocker.Lock())
                dependantParentIds = _cache
                    ?.GetDependantParentActions(parent)
                    ?.Select(a => a.EntityId)
                    .ToList();
            // An action with no dependant parents cannot be owned by a removed parent.
            if (dependantParentIds == null || dependantParentIds.Count == 0)
                return true;
            foreach (var parentId in dependantParentIds)
                if (downloadOwnerDeletions.Contains(parentId))
                {
                    if (ClientTrace.IsTraceSync)
                        Trace.TraceVerbose(
                            $@"Filtered upload action due to download-removal of the owning {parentId} - {localAction.GetVerboseInfo()}"
                        );
                    // The collection is optional; a null list means the caller does not collect
                    // filtered pairs, but the action is still dropped.
                    uploadFilteredCreations?.Add(Tuple.Create(parentId, parent));
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Delegates to _UpdateTranslate with _findMainIdLocked as the id lookup, null in the third
        /// argument, a lambda returning default for every input, and five fixed flags.
        /// </summary>
        private ClientResult<IEntity> _UploadTranslate(
            ICancel context,
            UpdateType update,
            Guid translatedId,
            IEntity value,
            ISync sync,
            IClientActionContext acontext
        )
        {
            return _UpdateTranslate(
                update,
                translatedId,
                null,
                value,
                _findMainIdLocked,
                ds => default,
                sync,
                acontext,
                false,
                true,
                true,
                true,
                true
            );
        }

        /// <summary>
        /// Sums the three step counts and creates one local progress updater sized to that total.
        /// Example: 3 actions + 1 pre-create + 2 loads gives 6 steps. A zero total returns null, so
        /// the later calls that cast start to IProgressUpdater report no progress.
        /// </summary>
        private IDisposable _UploadStart(
            ICancel context,
            int actionCount,
            int preCreateCount,
            int loadDataCount
        )
        {
            var total = actionCount + preCreateCount + loadDataCount;
            if (total == 0)
                return null;
            // CreateLocalUpdater may return null, which is passed back as the start handle.
            var localUpdater = CreateLocalUpdater(0);
            localUpdater?.Count("Synchronising uploaded data", total);
            return localUpdater;
        }

        /// <summary>
        /// Pushes the final progress state; a null start from a zero total does nothing.
        /// </summary>
        private void _UploadStop(ICancel context, IDisposable start)
        {
            (start as IProgressUpdater)?.Sync();
        }

        /// <summary>
        /// Stores the source value locally as a Created entity before upload, with its sync record
        /// in the Creating state for id, and returns the result of that local transfer.
        /// </summary>
        private async Task<ClientResult> _UploadPreCreate(
            ICancel context,
            ClientActionInput src,
            EntityId id,
            IDisposable start
        )
        {
            var transfer =
                new ClientTransferInput(EntitySourceType.Master)
                {
                    ShowProgress = ClientTransferShowProgress.No,
                };
            // Only the Core part is written; the sync timestamp is DateTime.MinValue.
            transfer.Add(
                new ClientActionInput(
                    src.Value?.EntityId,
                    UpdateType.Created,
                    src.Value,
                    Sync.Build(SyncType.Creating, id, null, DateTime.MinValue),
                    EntityParts.Core
                )
            );
            var oresult = await _outerActions(
                    context,
                    transfer,
                    LocalProvider,
                    null,
                    null,
                    false,
                    $@"Storing upload creation",
                    $@"Stored upload creation",
                    $@"Failed to store upload creation",
                    null,
                    true,
                    $@"sync action",
                    false,
                    start as IProgressUpdater
                )
                .ConfigureAwait(false);
            return oresult.Result;
        }

        /// <summary>
        /// Loads the item's data from LocalProvider, counting progress on the start updater, and
        /// wraps the loaded value with false via ldata.Derived.
        /// </summary>
        private async Task<ClientResult<Tuple<ILoadableEntity, bool>>> _UploadLoadData(
            ICancel context,
            ClientActionInput input,
            ILoadableEntity item,
            IDisposable start
        )
        {
            // A null item gives a null id and IsGenerated false.
            var ldata = await _taskQueryGetLoaded(
                    context,
                    LocalProvider,
                    null,
                    item?.EntityId,
                    item?.IsGenerated ?? false,
                    start as IProgressUpdater
                )
                .ConfigureAwait(false);
            return ldata.Derived(Tuple.Create(ldata.Value, false));
        }

        /// <summary>
        /// Handler for each completed upload result. It records the result and its log item, then,
        /// when the source and a local id are known, rewrites the cached action with an Uploaded
        /// sync and sends a placeholder through LocalProvider. It returns null where no local
        /// follow-up is needed.
        /// </summary>
        private Task<ClientResult> _UploadAction(
            ICancel context,
            ClientActionInput src,
            ClientActionResult dest,
            ClientTransferResult tx,
            IDisposable start,
            ClientProcessType process
        )
        {
            // Results with Update None take no progress step, so no updater is used for them.
            var sinner = dest.Update == UpdateType.None ? null : start as IProgressUpdater;
            tx?.Add(dest);
            // Created or modified uploads carry the local id in the source value; any other upload
            // maps the remote id back to a local one.
            var uploadId =
                src != null
                && (src.Update == UpdateType.Created || src.Update.IsModified())
                    ? src.Value?.EntityId
                    : _findLocalIdLocked(dest.EntityId, TranslateSync);
            var remoteId = dest.EntityId;
            var attempt = 0;
            // Attempts are counted only for the Upload process; otherwise the log gets 0. Example:
            // two earlier recorded attempts give attempt 3.
            if (process == ClientProcessType.Upload && _syncUploadErrors != null)
                attempt = _syncUploadErrors.GetAttemptCount(uploadId, remoteId) + 1;
            // Both error trackers get the result before the log item is built.
            _syncUploadErrors?.SetAction(uploadId, remoteId, dest);
            _syncDownloadErrors?.SetAction(uploadId, remoteId, dest);
            var logitem = _appendActionLogItem(src, dest, ClientProcessType.Upload, uploadId, remoteId, 0, attempt);
            // An error is notified as failed and its progress step skipped; nothing is written
            // locally.
            if (dest.IsError)
            {
                _notifyActionLogItem(logitem, process, true);
                sinner?.Skip(1);
                return null; // no load
            }

            // With no source the result is logged but not notified.
            if (src == null)
                return null; // no load
            _notifyActionLogItem(logitem, process, false);
            // Without a local id there is no entity to update, so the step is skipped.
            if (uploadId == null)
            {
                sinner?.Skip(1);
                return null; // nothing to change
            }

            // Got local uploaded real id, update local cache with final synced data
            var oinput = new ClientTransferInput(EntitySourceType.Master)
            {
                Delegates = new ClientTransferInputDelegates(ClientProcessType.Synchronise)
                {
                    Handled = _UploadSyncAction,
                    Failed = _LocalFailed,
                },
                ShowProgress = ClientTransferShowProgress.No,
            };
            // The Uploaded sync is taken from the server result and shared by every local input
            // built below.
            var sync = dest.BuildSync(SyncType.Uploaded);
            // The cache read, the cache rewrite and the building of the local input happen under
            // one lock so they see the same cached action.
            using (_cacheLocker.Lock())
            {
                // Every upload that is not a removal is synced locally as Created, including
                // modified ones.
                var uupdate = src.Update.IsRemoved() ? UpdateType.Removed : UpdateType.Created;
                var cacheAction = _cache?.GetAction(uploadId);
                if (cacheAction != null)
                {
                    // Side affect of 'post create' is the setting of the 'generated'
                    // flag on all items that have the onlyGeneratedDataState set. The
                    // whole list of these items also needs to be 'updated' with the flag
                    // ON within the client registry in order for the 'generate' attachment
                    // start and drop off tasks to respond correctly - they poll.
                    if (cacheAction.Value is ILoadableEntity loadable)
                    {
                        loadable.SetAvailable(DataState.Generated, true);
                        _UpdateRegisteredEntity(
                            uploadId,
                            CacheEntityUpdateFlag.Update
                        ); // Refresh any item observers
                    }

                    // A hidden cached action for a removal is written locally as a Removed
                    // placeholder built from the cached value, falling back to the server value.
                    if (cacheAction.IsHidden && src.Update.IsRemoved())
                    {
                        // use current local version (may not be same as logged dest version _for instance double delete_)
                        oinput.Add(
                            new ClientActionInput(
                                uploadId,
                                UpdateType.Removed,
                                (cacheAction.Value ?? dest.Value)?.ToPlaceholder(),
                                sync,
                                EntityParts.Core
                            )
                        );
                        // Note: remove recording unloads so need to download before that in `_UploadSyncAction`
                    }

                    // Rebuilds the cached action with the chosen update type and the Uploaded
                    // sync, keeping its other fields, then applies it to the cache and id map as a
                    // Synchronise step.
                    var localSync = new ClientActionResult(
                        cacheAction.EntityId,
                        uupdate,
                        cacheAction.Value,
                        cacheAction.Tag,
                        cacheAction.ModifiedDate,
                        cacheAction.CreatedDate,
                        cacheAction.LegacyId,
                        sync,
                        src.Part,
                        false,
                        cacheAction.Result,
                        cacheAction.Context
                    );
                    _cache?.ProcessAction(localSync, ClientProcessType.Synchronise);
                    _idCache?.MapLocalAction(localSync);
                }

                // When no Removed input was added, including on a cache miss, one placeholder
                // input is written with the cached value or else the source value.
                if (oinput.Count == 0)
                    oinput.Add(
                        new ClientActionInput(
                            uploadId,
                            uupdate,
                            (cacheAction?.Value ?? src.Value)?.ToPlaceholder(),
                            sync,
                            EntityParts.Core
                        )
                    );
            }

            // The local transfer runs after the lock is released; its items go to
            // _UploadSyncAction, or to _LocalFailed on failure.
            return _UploadActionTask(context, oinput, sinner);
        }

        /// <summary>
        /// Runs the follow-up transfer against LocalProvider through _outerActions, with progress
        /// on the given updater, and returns only the overall result.
        /// </summary>
        private async Task<ClientResult> _UploadActionTask(
            ICancel context,
            ClientTransferInput input,
            IProgressUpdater localUpdater
        )
        {
            var oresult = await _outerActions(
                    context,
                    input,
                    LocalProvider,
                    null,
                    null,
                    false,
                    $@"Synchronising uploaded changes",
                    $@"Synchronised uploaded changes",
                    $@"Failed to synchronise uploaded changes",
                    null,
                    true,
                    $@"sync action",
                    false,
                    localUpdater
                )
                .ConfigureAwait(false);
            return oresult.Result;
        }

        /// <summary>
        /// Handled delegate of the follow-up transfer: applies the item to the local cache, then
        /// clears its upload-remove id. Always returns null.
        /// </summary>
        private Task<ClientResult> _UploadSyncAction(
            ICancel context,
            ClientActionInput src,
            ClientActionResult dest,
            ClientTransferResult tx,
            IDisposable start,
            ClientProcessType process
        )
        {
            _LocalCacheAction(context, src, dest, tx, start, process);
            _clearSyncUploadRemoveId(dest?.EntityId);

            // Need to download after local unload
            if (
                dest != null
                && dest.Entity == EntityType.Recording
                && IsRemoveRecordingData
            )
                _DemandRemoveDataLocked(
                    new[] { dest.EntityId },
                    true
                ); // local system unloads remove data automatically on removal of final measurement data

            return null;
        }

        /// <summary>
        /// Handler for a failed upload. It records the failure against the upload error tracker and
        /// logs it as failed. For a created entity that has a sync id, a local id and no Conflict
        /// response, it writes a Sync action locally; otherwise it skips one progress step.
        /// </summary>
        private Task<ClientResult> _UploadFailed(
            ICancel context,
            ClientActionInput src,
            ClientActionResult dest,
            ClientTransferResult tx,
            IDisposable start,
            ClientProcessType process
        )
        {
            // With neither side present there is nothing to record.
            if (dest == null && src == null)
                return null;
            var sinner = dest == null || dest.Update == UpdateType.None ? null : start as IProgressUpdater;
            if (dest != null)
                tx?.Add(dest);
            // Same id rule as _UploadAction, but a missing result gives a null id instead of a
            // lookup.
            var uploadId =
                src != null
                && (src.Update == UpdateType.Created || src.Update.IsModified())
                    ? src.Value?.EntityId
                    : dest != null
                        ? _findLocalIdLocked(dest.EntityId, TranslateSync)
                        : null;
            var remoteId = dest?.EntityId;
            // Only the upload tracker records failures; the download tracker is not touched here.
            _syncUploadErrors?.SetAction(uploadId, remoteId, dest);
            // With no tracker the attempt number logged is 1.
            var logitem = _appendActionLogItem(
                src,
                dest,
                process,
                uploadId,
                remoteId,
                0,
                _syncUploadErrors?.GetAttemptCount(uploadId, remoteId) ?? 1
            );
            _notifyActionLogItem(logitem, process, true);
            if (src != null && src.Update == UpdateType.Created)
                // Check not concurrently deleted explicitly (in which case should already be locally tracked)
                if (
                    src.Sync?.EntityId != null
                    && uploadId != null
                    && dest?.Result?.Error?.ContainsServerResponse(System.Net.HttpStatusCode.Conflict)
                    != true
                )
                {
                    var oinput = new ClientTransferInput(EntitySourceType.Master)
                    {
                        Delegates = new ClientTransferInputDelegates(ClientProcessType.Synchronise)
                        {
                            Handled = _UploadFailedSyncAction,
                            Failed = _LocalFailed,
                        },
                        ShowProgress = ClientTransferShowProgress.No,
                    };
                    // This sync is built without the server result, unlike the success path.
                    var sync = Sync.Build(SyncType.Uploaded);
                    using (_cacheLocker.Lock())
                    {
                        var cacheAction = _cache?.GetAction(uploadId);
                        if (cacheAction != null)
                        {
                            // The cached action is re-marked as Sync and applied as an Upload
                            // step, not a Synchronise one.
                            var localSync = new ClientActionResult(
                                cacheAction.EntityId,
                                UpdateType.Sync,
                                cacheAction.Value,
                                cacheAction.Tag,
                                cacheAction.ModifiedDate,
                                cacheAction.CreatedDate,
                                cacheAction.LegacyId,
                                sync,
                                src.Part,
                                false
                            );
                            _cache?.ProcessAction(localSync, ClientProcessType.Upload);
                            _idCache?.MapLocalAction(localSync);
                        }

                        // One input is always added: the cached value itself when cached, else a
                        // placeholder of the source value.
                        oinput.Add(
                            new ClientActionInput(
                                uploadId,
                                UpdateType.Sync,
                                cacheAction?.Value ?? src.Value?.ToPlaceholder(),
                                sync,
                                EntityParts.Core
                            )
                        );
                    }

                    // Synchronise failed upload into the local cache
                    return _UploadFailedTask(context, oinput, sinner);
                }

            // Every case that does not start a local transfer consumes its progress step here.
            sinner?.Skip(1);
            // No more to do
            return null;
        }

        /// <summary>
        /// Runs the failure follow-up transfer through LocalProvider, like _UploadActionTask but
        /// with failure messages, and returns the overall result.
        /// </summary>
        private async Task<ClientResult> _UploadFailedTask(
            ICancel context,
            ClientTransferInput input,
            IProgressUpdater localUpdater
        )
        {
            var oresult = await _outerActions(
                    context,
                    input,
                    LocalProvider,
                    null,
                    null,
                    false,
                    $@"Synchronising upload failure changes",
                    $@"Synchronised upload failure changes",
                    $@"Failed to synchronise upload failure changes",
                    null,
                    true,
                    $@"sync action",
                    false,
                    localUpdater
                )
                .ConfigureAwait(false);
            return oresult.Result;
        }

        /// <summary>
        /// Handled delegate for a failure follow-up: updates the local cache and clears the
        /// upload-remove id, with no recording data handling.
        /// </summary>
        private Task<ClientResult> _UploadFailedSyncAction(
            ICancel context,
            ClientActionInput src,
            ClientActionResult dest,
            ClientTransferResult tx,
            IDisposable start,
            ClientProcessType process
        )
        {
            _LocalCacheAction(context, src, dest, tx, start, process);
            _clearSyncUploadRemoveId(dest?.EntityId);
            return null;
        }

        /// <summary>
        /// Queries tokens by name; returns null when there is no single result or its value is not
        /// Tokens.
        /// </summary>
        private async Task<Tokens> _loadTokens(
            IClientProvider localProvider,
            IProgressUpdater localUpdater,
            string name
        )
        {
            var lQueryResult = await localProvider
                .Query(
                    localUpdater,
                    ClientQueryInput.Build(EntityType.Tokens, name)
                )
                .ConfigureAwait(false);
            return lQueryResult.Single?.Value as Tokens;
        }

        /// <summary>
        /// Returns the stored tokens with true. When none are stored, an empty named set is created
        /// through _saveTokens, whose flag then tells whether that save succeeded.
        /// </summary>
        private async Task<Tuple<ClientCacheTokens, bool>> _ensureTokens(
            IClientProvider localProvider,
            IProgressUpdater localUpdater,
            string name,
            bool? isQuiet = false
        )
        {
            var ltokens = (await localProvider
                .Query(localUpdater, ClientQueryInput.Build(EntityType.Tokens, name))
                .ConfigureAwait(false)).Single?.Value as Tokens;
            // Creation passes requireChecked false so the new set is not refused for being
            // unchecked.
            if (ltokens == null)
                return await _saveTokens(
                    localProvider,
                    localUpdater,
                    null,
                    name,
                    false,
                    isQuiet
                );
            return Tuple.Create(
                new ClientCacheTokens { Tokens = ltokens },
                true
            );
        }

        /// <summary>
        /// Writes tokens to the local provider and reports whether any action succeeded. A null
        /// wrapper becomes a new empty set with the given name. A wrapper that is not saveable, or
        /// unchecked when requireChecked is set, is returned unchanged with false and nothing is
        /// written.
        /// </summary>
        private async Task<Tuple<ClientCacheTokens, bool>> _saveTokens(
            IClientProvider localProvider,
            IProgressUpdater localUpdater,
            ClientCacheTokens tokens,
            string name,
            bool requireChecked,
            bool? isQuiet = default
        )
        {
            if (tokens == null)
                tokens = new ClientCacheTokens
                {
                    Tokens = new Tokens { Name = name },
                };
            else if (!tokens.IsSaveable || requireChecked && !tokens.IsChecked)
                return Tuple.Create(tokens, false);

            var input = new ClientTransferInput(EntitySourceType.Master)
            {
                ShowProgress = ClientTransferShowProgress.No,
            };
            // A wrapper with an EntityId is updated; otherwise a new record is created.
            var isUpdate = tokens.EntityId != null;
            // The quiet flag is isQuiet when given; with null, updates are quiet and creations are
            // not.
            input.Add(
                new ClientActionInput(
                    tokens.EntityId,
                    isUpdate ? UpdateType.Updated : UpdateType.Created,
                    tokens.Tokens,
                    null,
                    EntityParts.Core,
                    null,
                    isQuiet ?? isUpdate
                )
            );
            var ltResult = await localProvider.Actions(localUpdater, input).ConfigureAwait(false);
            // If no token value comes back, the tokens held are kept (or an empty set with the same
            // name), so Tokens is never null afterwards. The Boolean is true only when at least one
            // action succeeded.
            tokens.Tokens = ltResult.FirstAction?.Value as Tokens ?? tokens.Tokens ?? new Tokens { Name = name };
            return Tuple.Create(tokens, ltResult.NonErrorCount > 0);
        }

        private ISettings SettingsSource { get; }

        private IDispatcherService DispatcherService { get; }

        protected static TraceSource Trace => ClientTrace.Source;

        protected static TraceSource LogTrace => ClientTrace.LogSource;

        protected ObservableTraceListener LogListener { get; }

        private ClientSequence LaunchSequence { get; }

        private ClientSequence BackgroundSequence { get; }

        private ClientSequence OuterSequence { get; }

        private ClientSequence OnlineSequence { get; }

        private ClientSequence LocalSequence { get; }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate without holding it.
        /// </summary>
        private ClientSequence[] RegisteredSequences
        {
            get
            {
                using (_registeredSequencesLocker.Lock())
                    return _registeredSequences.ToArray();
            }
        }

        /// <summary>
        /// Adds or removes a sequence under the same lock that guards the snapshot.
        /// </summary>
        internal void RegisterSequence(ClientSequence sequence, bool add)
        {
            using (_registeredSequencesLocker.Lock())
            {
                if (add)
                {
                    _registeredSequences.Add(sequence);
                    return;
                }

                _registeredSequences.Remove(sequence);
            }
        }

        internal IClientLauncher CreateLauncher([CallerMemberName] string name = null)
        {
            return new ClientLauncher(this, name);
        }

        /// <summary>
        /// Resets the sequences before creating the launcher; the name defaults to the calling
        /// member.
        /// </summary>
        internal IClientLauncher CreateLauncherReset([CallerMemberName] string name = null)
        {
            _resetSequences();
            return new ClientLauncher(this, name);
        }

        private ClientConfig Config { get; }

        /// <summary>
        /// Creates the single "Main" context on first use and makes it the Cancel source of each
        /// provider present; the lock keeps a concurrent caller from creating a second one.
        /// </summary>
        internal ClientContext GetCreateContext()
        {
            using (_contextLocker.Lock())
            {
                if (_context == null)
                {
                    _context = new ClientContext(this, "Main");
                    var mainProvider = MainProvider;
                    if (mainProvider != null)
                        mainProvider.Cancel = _context;
                    var localProvider = LocalProvider;
                    if (localProvider != null)
                        localProvider.Cancel = _context;
                }

                return _context;
            }
        }

        /// <summary>
        /// Detaches the main context and hands it to the caller, who disposes it; the next
        /// GetCreateContext creates a fresh one.
        /// </summary>
        internal ClientContext RemoveContext()
        {
            using (_contextLocker.Lock())
            {
                var context = _context;
                _context = null;
                return context;
            }
        }

        /// <summary>
        /// Registered contexts share _contextLocker with the main context, so HasContext sees a
        /// consistent pair.
        /// </summary>
        internal void RegisterContext(ClientContext context, bool add)
        {
            using (_contextLocker.Lock())
            {
                if (add)
                {
                    _registeredContexts.Add(context);
                    return;
                }

                _registeredContexts.Remove(context);
            }
        }

        private ClientContext[] RegisteredContexts
        {
            get
            {
                using (_contextLocker.Lock())
                    return _registeredContexts.ToArray();
            }
        }

        /// <summary>
        /// True when there is a main context or any registered one.
        /// </summary>
        internal bool HasContext()
        {
            using (_contextLocker.Lock())
                return _context != null || _registeredContexts.Count > 0;
        }

        /// <summary>
        /// Cancels every context, waits for activity to stop, then disposes the main context. The
        /// registered snapshot is taken before the main context is detached.
        /// </summary>
        internal async Task CancelContext(string reason)
        {
            if (HasContext())
                _setServiceState(ClientStateEnum.Cancel);
            var registered = RegisteredContexts;
            var context = RemoveContext();
            if (context == null && registered.Length == 0)
                return;
            // The Teams update flags are reset only when there is something to cancel.
            IsTeamsUpdateActive = false;
            TeamsUpdateHadErrors = false;
            context?.Cancel(reason);
            // The main context is skipped here so it is not cancelled twice when it is also
            // registered.
            foreach (var other in registered)
                if (!ReferenceEquals(context, other))
                    other?.Cancel(reason);

            var waited = false;
            // Polls _getActive up to 100 times at 100 ms, at most about 10 seconds, then continues
            // even if still active.
            for (var i = 0; i < 100 && _getActive(); i++)
            {
                waited = true;
                await Task.Delay(100).ConfigureAwait(false);
            }

            // The main context is disposed only after the wait, so running work can still see its
            // cancelled state.
            context?.Dispose();
            // An extra 500 ms settle delay is added only when some activity was waited on.
            if (waited)
                await Task.Delay(500).ConfigureAwait(false);
        }

        private IClientProvider MainProvider { get; set; }

        private IClientProvider LocalProvider { get; set; }
    }
}
