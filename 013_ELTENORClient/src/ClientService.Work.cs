/*
 * Runs several synchronisation steps for the client service: preloading local records that a
 * downloaded or uploaded transfer refers to into the cache, creating backup athletes for tests and
 * recordings that were filtered out of an upload, tracking per-direction sync errors and pending
 * removals, reducing a transfer result to its direct actions, and refreshing tokens. Both preload
 * methods follow the same sequence: collect ids, load them through the local provider, apply
 * PermissionFilter, check for cancellation, merge into the cache, then report on the outer
 * updater. When there is nothing to load, they call Skip instead. Error and removal state lives in
 * four shared fields that are reset to null and, for removals, recreated lazily on first use.
 * Cache reads are made while holding _cacheLocker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using Serilog;
using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Client
{
    public partial class ClientService
    {
        /// <summary>
        /// Preloads local copies of records referenced by a received transfer, so that later
        /// processing finds them in the cache. Only ids without a known local mapping are loaded.
        /// </summary>
        private async Task _taskSyncPreloadDownload(IClientContext context, IProgressUpdater outer, ClientTransferResult tx1, IClientProvider localProvider, IProgressUpdater localUpdater)
        {
            // When the changes contain no data entity type, the outer updater is marked skipped
            // rather than given a value.
            if (tx1.Changes.MatchOne(EntityTypeFlags.AllData) == false) { outer.Skip(); return; }

            // Collects ids of received actions whose entity type can load data;
            // null ids are dropped so the set holds only loadable local targets.
            var ids = tx1.Actions.Select(a => a.EntityId).Where(id => id != null && id.Entity.CanLoadData()).ToHash();
            // A Test action also contributes the recording id carried by its Jump value. A test
            // whose value is not a Jump, or that has no recording, adds nothing.
            ids.AddRange(tx1.Actions.Where(a => a.Entity == EntityType.Test).Select(a => (a.Value as Jump)?.Recording?.EntityId).Where(id => id != null));

            // Keeps only ids for which _idCache finds no local id. If _idCache is null, the lookup
            // yields null and every id is kept.
            using (_cacheLocker.Lock()) { ids = ids.Where(id => _idCache?.FindLocalId(id) == null).ToHash(); }

            if (ids.Count > 0)
            {
                // The ids are sorted by their entity type's dependency order before they are
                // handed to a remote-keyed load.
                var input = ClientSyncInput.BuildRemote(ids.OrderBy(id => id.Entity.DependencyOrder()).ToList(), EntityTypeFlags.AllData);
                outer.Update("Loading download-relevant local records" + input.Things);

                var result = (await localProvider.Load(localUpdater, input).ConfigureAwait(false));
                // Only the first item of PermissionFilter's result is used. Cancellation is
                // checked after the load and before the cache is touched.
                var tx3 = PermissionFilter(result).Item1;
                ((ICancel)context).CheckCancel("_taskSyncPreloadDownload");

                // The loaded records are merged into the cache before the final progress value is
                // reported.
                _UpdateCache(tx3, localUpdater, ClientProcessType.Load);
                outer.Value("Loaded download-relevant local records" + input.Things + " - " + tx3.ResultInfo, 1, tx3.Result.Result.ToProgressState());
            }
            else
            {
                outer.Skip();
            }
        }

        /// <summary>
        /// Upload counterpart: loads only the recordings referenced by non-removed Test actions
        /// whose recording is not yet in the cache.
        /// </summary>
        private async Task _taskSyncPreloadUpload(IClientContext context, IProgressUpdater outer, ClientTransferResult tx2, IClientProvider localProvider, IProgressUpdater localUpdater)
        {
            if (tx2.Changes.MatchOne(EntityTypeFlags.AllData) == false) { outer.Skip(); return; }

            var ids = tx2.Actions.Where(a =>
            {
                if (a.Entity != EntityType.Test || a.IsRemoved == true) { return false; }

                var id = (a.Value as Jump)?.Recording?.EntityId;

                if (id == null) { return false; }

                // The lock is taken separately for each action while the predicate runs.
                using (_cacheLocker.Lock()) { if (_cache.GetEntityExists(id)) { return false; } }

                return true;
            }).Select(a => (a.Value as Jump).Recording.EntityId).ToHash();

            if (ids.Count > 0)
            {
                // These ids are built as local ids and passed in set order, with no dependency
                // sort.
                var input = ClientSyncInput.BuildLocal(ids.ToList(), EntityTypeFlags.AllData);
                outer.Update("Loading upload-relevant local records" + input.Things);

                var result = (await localProvider.Load(localUpdater, input).ConfigureAwait(false));
                var tx3 = PermissionFilter(result).Item1;
                ((ICancel)context).CheckCancel("_taskSyncPreloadUpload");

                _UpdateCache(tx3, localUpdater, ClientProcessType.Load);
                outer.Value("Loaded upload-relevant local records" + input.Things + " - " + tx3.ResultInfo, 1, tx3.Result.Result.ToProgressState());
            }
            else
            {
                outer.Skip();
            }
        }

        /// <summary>
        /// Each pair in uploadFilteredCreations has a parent id first and a child id second. For
        /// every athlete that parents a recording or test, a renamed copy is created under a new id
        /// and merged with the original using the collected ids.
        /// </summary>
        private async Task _taskSyncBackupNonUploadedTests(IClientContext context, List<Tuple<EntityId, EntityId>> uploadFilteredCreations)
        {
            // Example: pairs (A1,R1), (A1,T1), (A2,R2) give 2 athletes, 2 recordings and 1 test.
            // Pairs with any other parent type are ignored.
            var athleteIds = uploadFilteredCreations.Where(f => f.Item1.Entity == EntityType.Athlete && (f.Item2.Entity == EntityType.Recording || f.Item2.Entity == EntityType.Test)).Select(f => f.Item1).ToHash();

            if (athleteIds.Count == 0) { return; }

            var recordingIds = uploadFilteredCreations.Where(f => f.Item1.Entity == EntityType.Athlete && f.Item2.Entity == EntityType.Recording).Select(f => f.Item2).ToHash();
            var testIds = uploadFilteredCreations.Where(f => f.Item1.Entity == EntityType.Athlete && f.Item2.Entity == EntityType.Test).Select(f => f.Item2).ToHash();

            using (var launcher = CreateLauncher("_taskSyncBackupNonUploadedTests (" + uploadFilteredCreations.Count + ", " + athleteIds.Count + ", " + recordingIds.Count + ", " + testIds.Count + ")"))
            using (var background = new ClientUpdater(BackgroundSequence))
            using (var parentOuter = new ClientUpdater(OuterSequence))
            {
                var info = athleteIds.Count + " backup " + ELTENOR.Model.ModelResources.CheckPluralEntityType(athleteIds.Count).Athlete.Lower + " for "
                             + recordingIds.Count + " " + ELTENOR.Model.ModelResources.CheckPluralEntityType(recordingIds.Count).Recording.Lower + " and "
                             + testIds.Count + " " + ELTENOR.Model.ModelResources.CheckPluralEntityType(testIds.Count).Test.Lower;

                try
                {
                    background.Count("Creating " + info, 1);
                    // Each athlete is counted as one creation step plus
                    // _taskMergeAthletesUpdaterCount merge steps. For example, a merge count of 3
                    // with 2 athletes gives 8 steps.
                    parentOuter.Count("Creating " + info, athleteIds.Count * (_taskMergeAthletesUpdaterCount + 1));

                    var okcount = 0;
                    var flags = LaunchFlag.Internal | LaunchFlag.Locked | LaunchFlag.Permission;

                    foreach (var athleteId in athleteIds)
                    {
                        var name = athleteId.ToString();

                        // Each athlete gets its own snapshot, and its failure is caught inside the
                        // loop. This means one bad athlete is reported on its own and the
                        // remaining athletes are still processed.
                        using (var outer = parentOuter.Snapshot(_taskMergeAthletesUpdaterCount + 1))
                        {
                            try
                            {
                                var athlete = GetAthlete(athleteId.Id, RegisterType.Basic);

                                // A missing athlete throws here and is reported by the per-athlete
                                // catch, which uses the id text as the name.
                                if (athlete == null) { throw new ClientException("Cannot find " + ELTENOR.Model.ModelResources.EntityType.Athlete.Lower); }

                                name = athlete.Name;
                                outer.Update("Creating backup for deleted " + ELTENOR.Model.ModelResources.EntityType.Athlete.Lower + " '" + name + "'");

                                // A fresh Guid makes the create produce a new record instead of
                                // targeting the original one.
                                athlete.Id = Guid.NewGuid();

                                var deleted = "(Deleted)";

                                // The suffix is appended only when the name does not already end
                                // with it, so a backup of a backup does not repeat it.
                                if (athlete.Name.Right(deleted.Length) != deleted) { athlete.AppendName(" " + deleted); }

                                athlete.Photo = null; // clear photo link

                                athlete.AppendNote("Backup " + ELTENOR.Model.ModelResources.EntityType.Athlete.Lower + ", created for containment of " + ELTENOR.Model.ModelResources.PluralEntityType.Test.Lower + " and "
                                                   + ELTENOR.Model.ModelResources.PluralEntityType.Recording.Lower + " that were not uploaded before removal of the master " + ELTENOR.Model.ModelResources.EntityType.Athlete.Lower + " record.", true);

                                var result = await _launchCreateEntity(athlete, EntityParts.Basic | EntityPart.Members, progress: null, flags: flags).ConfigureAwait(false);
                                result.ThrowIfErrorOrNoValue();

                                // The full recording and test sets are passed for every athlete,
                                // not only the ones paired with this athlete.
                                await _taskMergeAthletes(result.Value.EntityId, athleteId, null, outer, flags, recordingIds, testIds).ConfigureAwait(false);

                                outer.Success("Created backup " + ELTENOR.Model.ModelResources.EntityType.Athlete.Lower + " '" + athlete.Name + "' for deleted " + ELTENOR.Model.ModelResources.EntityType.Athlete.Lower + " '" + name + "'");

                                ++okcount;
                            }
                            catch (Exception exc) { outer.Exception("Failed to create backup " + ELTENOR.Model.ModelResources.EntityType.Athlete.Lower + " for '" + name + "'", exc); }
                        }
                    }

                    // When all athletes succeed the result is a success, when none succeed it is
                    // an error, and otherwise it is a warning that includes the success count.
                    if (okcount == athleteIds.Count) { background.Success("Created " + info); }
                    else if (okcount == 0) { background.Error("Failed to create " + info); }
                    else { background.Warning("Created " + okcount + " of " + info); }
                }
                catch (Exception exc) { parentOuter.Sync(); background.Exception("Failed to create " + info, exc); }
            }
        }

        // results and removals

        private void _clearSyncErrors()
        {
            _syncDownloadErrors = null;
            _syncUploadErrors = null;
        }

        private bool _clearSyncErrorsIfNone()
        {
            // A direction counts as clear when its errors object is null or ClearError does not
            // return false. Both calls run because they are separate statements, with no short
            // circuit.
            var x = _syncDownloadErrors?.ClearError() != false;
            var y = _syncUploadErrors?.ClearError() != false;

            return x && y;
        }

        private bool _isSyncErrors()
        {
            // A null errors object means that direction has no error.
            if (_syncDownloadErrors?.IsError == true) { return true; }

            if (_syncUploadErrors?.IsError == true) { return true; }

            return false;
        }

        private void _clearSyncRemovals()
        {
            _syncDownloadRemovals = null;
            _syncUploadRemovals = null;
        }

        private bool _isSyncRemovals()
        {
            // A removals object that is null, or whose CheckActive is not true, means that
            // direction has no active removal.
            if (_syncDownloadRemovals?.CheckActive() == true) { return true; }

            if (_syncUploadRemovals?.CheckActive() == true) { return true; }

            return false;
        }

        private bool _checkSyncDownloadRemoveId(EntityId id)
        {
            var ids = _syncDownloadRemovals;

            // The set is created lazily on first use. _isSyncErrors is passed as a delegate so the
            // check can consult the error state at the time it runs.
            if (ids == null) { _syncDownloadRemovals = ids = new ClientSyncRemovals(); }

            return ids.CheckId(id, _isSyncErrors);
        }

        private bool _checkSyncUploadRemoveId(EntityId id)
        {
            var ids = _syncUploadRemovals;

            if (ids == null) { _syncUploadRemovals = ids = new ClientSyncRemovals(); }

            return ids.CheckId(id, _isSyncErrors);
        }

        private HashSet<EntityId> _getSyncDownloadRemoveIds()
        {
            // Returns null when no download removal has been checked since the last clear.
            return _syncDownloadRemovals?.GetIds();
        }

        private void _clearSyncDownloadRemoveId(EntityId id)
        {
            _syncDownloadRemovals?.ClearId(id);
        }

        private void _clearSyncUploadRemoveId(EntityId id)
        {
            _syncUploadRemovals?.ClearId(id);
        }

        /// <summary>
        /// Builds a new result with the same tokens and result that keeps only non-error,
        /// non-embedded actions that change something. Removals are re-expressed as placeholders of
        /// the cached value. Returns null for null input.
        /// </summary>
        private ClientTransferResult _DirectFilter(ClientTransferResult tx)
        {
            if (tx == null) { return null; }

            var directTx = new ClientTransferResult(tx.SourceType, tx) { Tokens = tx.Tokens, Result = tx.Result };
            directTx.CopyFiltered(tx); // keep filtered top level properties

            // Actions are processed in dependency order, so the output keeps that order.
            var txList = tx.Actions.SortDepends().ToList();

            foreach (var action in txList)
            {
                if (action.IsError == true || action.Update == UpdateType.None) { continue; }

                var id = action.EntityId;

                if (id == null) { continue; }

                var removed = action.IsRemoved;
                var value = action.Value;

                // A non-removed action without a value has nothing to pass on.
                if (removed == false && value == null) { continue; }

                if (value?.Entity.IsEmbedded() == true) { continue; }

                if (removed == true)
                {
                    ClientActionResult oldAction;

                    using (_cacheLocker.Lock()) 
                    {
                        oldAction = _cache?.GetAction(id);

                        // A removal of an entity that is not in the cache is dropped. The continue
                        // leaves the using block, which releases the lock.
                        if (oldAction == null) { continue; }

                        var oldValue = oldAction.Value;

                        if (oldValue == null) { continue; }

                        // The removal keeps the original action's metadata but carries a
                        // placeholder of the incoming value, or of the cached value when there is
                        // none.
                        directTx.Add(new ClientActionResult(id, action.Update, (value ?? oldValue)?.ToPlaceholder(), action.Tag, action.ModifiedDate, action.CreatedDate, action.LegacyId, action.Sync, action.Part, false, action.Result, action.Context, action.IsQuiet));
                    }
                }
                else
                {
                    directTx.Add(action);
                }
            }

            return directTx;
        }

        private async Task _taskEnsureTokens(string tokensName)
        {
            // This only runs when both the main and local providers are set. The tokens come from
            // the local provider and are passed to the cache-side token handlers only when
            // non-null.
            if (MainProvider != null && LocalProvider != null)
            {
                var tokens = (await _ensureTokens(LocalProvider, null, tokensName, false).ConfigureAwait(false))?.Item1;

                if (tokens != null)
                {
                    _ensureCacheTokens(tokensName, tokens);
                    _returnCacheTokens(tokensName, tokens);
                }
            }
        }
    }
}
