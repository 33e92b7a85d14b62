using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public partial class ClientService
    {
        #region Load ------------------------------------------

        /// <summary>
        /// Load local tokens.
        /// </summary>
        private async Task<ClientResult> _taskLoadInitial(
            IClientLauncher launcher,
            IClientContext context,
            IProgressUpdater parentOuter)
        {
            using var updater = parentOuter.Snapshot(30);
            try
            {
                _CleanCache();

                var result = (await _taskLoad(launcher, context, updater,
                    EntityTypeFlagExtensions.CoreEntitiesFlag, CoreTokensName).ConfigureAwait(false)).Derived();
                PromptCache();

                // If in dropped test mode don't check test tokens
                if (!Config.IsIgnoreDropped && result.IsDropped)
                    return result;

                // Test tokens are ensured only after core tokens load, and this step is skipped
                // when a dropped result returns early.
                await _taskEnsureTokens(TestTokensName).ConfigureAwait(false);

                // This skips the remaining outer progress steps so the snapshot finishes full
                // whether or not every load step reported.
                updater.Skip(_LoadOuterCount);

                return result;
            }
            catch (Exception e)
            {
                updater.Exception("Failed to load initial values", e);
                return new ClientResult(e);
            }
        }

        /// <summary>
        /// Load permissions tokens.
        /// </summary>
        private async Task<ClientResult<EffectivePermissions>> _taskLoadPermissions(
            IClientProvider localProvider,
            string name)
        {
            // Used exclusively internally so no need to update status bar
            using var launcher = CreateLauncher($"_LoadPermissions ({name})");
            using var updater = CreateLocalUpdater();
            try
            {
                var tokens = await _loadTokens(localProvider, updater, name).ConfigureAwait(false);
                // A missing holder or a missing permission list both count as "not found" and fall
                // through to the catch.
                var list = tokens?.Holder?.ToPermissions();
                if (list == null)
                    throw new ClientException($"Cannot find tokens for {name}");

                // The permissions are built from the token list alone, with no user passed.
                var permissions = EffectivePermissions.BuildPermissions(null, true, list);

                if (ClientTrace.IsTracePermission)
                    Trace.TraceVerbose($"Loaded {name} - {permissions}");

                return new ClientResult<EffectivePermissions>(permissions);
            }
            catch (Exception e)
            {
                if (ClientTrace.IsTracePermission)
                    Trace.TraceWarning($"Failed to load {name} - {e.Message}");

                // Any errors set to empty local tokens
                return new ClientResult<EffectivePermissions>(e, new EffectivePermissions());
            }
        }

        #endregion
        #region ClientService updates -------------------------

        /// <summary>
        /// Launch delete the entity.
        /// </summary>
        private async Task<ClientResult<Tuple<EntityId, bool>>> _launchDeleteEntity(
            IEntity entity, IProgressBarUpdate progress, LaunchFlag flags)
        {
            // The null-conditional call here does not protect the lines below, which dereference
            // entity without a check.
            entity?.SetShowAttributes(ShowAttributes);

            if (ClientTrace.IsTraceControl)
                Trace.TraceVerbose($"_launchDeleteEntity ({entity.GetInfo(EntityInfoFlag.Type)})");

            var source = _findSourceSync(entity);
            // Photos are always deleted outright, even in hide mode. Hiding any other entity
            // re-inserts only its core part instead of deleting all parts.
            var hide = _isHideMode && !((entity as AthleteMedia)?.IsPhoto ?? false);
            var type = hide ? UpdateType.Insert : UpdateType.Delete;
            var part = hide ? EntityPart.Core : EntityPart.All;

            var input = new ClientActionInput(entity.EntityId, type, entity, source, part);
            var result = await _launchAction(input, progress, flags).ConfigureAwait(false);

            // The flag is true only when the entity was really deleted, and false when it was
            // hidden.
            return result.Derived(Tuple.Create(result.Value?.EntityId, !hide));
        }

        #endregion
        #region Merging ---------------------------------------

        /// <summary>
        /// Launch record sources are merged into local destination.
        /// </summary>
        private async Task<ClientResult> _launchMergeRecords(
            EntityId destId, IEnumerable<EntityId> sourceIds, IProgressBarUpdate progress, ICancel cancel)
        {
            // Entity type comes from the destination, else the first non-null source, else the
            // default value. It is worked out before validation so log names and messages can use
            // it even when the destination is null.
            var entityType = destId?.Entity ??
                sourceIds?.Where(id => id != null).FirstOrDefault()?.Entity ?? default(EntityType);

            using var launcher = CreateLauncherReset(
                $"_launchMergeRecords ({(sourceIds == null ? "<NULL SOURCES>" : !sourceIds.Any() ? "<EMPTY SOURCES>" : string.Join(", ", sourceIds))} --> {destId?.ToString() ?? "<NULL DEST>"})");

            using var logItem = ELTENOR.Library.OperationLog.StartFinish(
                entityType == 0 ? "ClientMergeRecords" : $"ClientMerge{entityType}s", OperationLevel.User);

            // Could use LaunchUpdater but it's meant to be used for launching updates
            using var statusUpdater = new ClientUpdater(LaunchSequence, _appendActionLogItem, updater: false);
            using var parentUpdater = new ClientSequence(this, progress, ClientProgressType.User, "Merge");
            using var updater = new ClientUpdater(parentUpdater);
            using var bulk = BulkOperation(false);
            ClientResult result = null;

            // Enumerating sourceIds here and again in the loop means the sequence is read twice,
            // so it must give the same items each time.
            var count = sourceIds?.Count() ?? 0;
            var destDesc = "the destination";

            try
            {
                // Merging and deleting must be completed atomically.
                // That means the editor cannot initiate an update (ie. saving a record) or
                // load until the merge and deletes are complete.
                launcher.Context = GetCreateContext();
                (await launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();

                if (destId != null)
                    destDesc = GetVisibleEntity(destId)?.InfoName ?? "the destination";

                // The status line is logged before validation so a rejected merge still leaves a
                // logged start entry in the action log.
                statusUpdater.Count(
                    $"Merging {count} {count.CheckPluralEntityType().GetRecord(entityType).Lower} into {destDesc}",
                    1, null, ProgressLogged.Logged);

                if (destId == null)
                    throw new ClientTraceException("Null destination");

                if (destId.Entity != EntityType.Athlete)
                    throw new ClientTraceException($"{destId.Entity.ToValueString()} merge is unsupported");

                if (sourceIds == null)
                    throw new ClientTraceException("Null sources");

                if (count == 0)
                    throw new ClientTraceException($"No sources specified");

                sourceIds.ForEach(_checkSourceId);

                // Each source reserves one step for its own update and success plus the steps of
                // the athlete merge. For example, 3 sources with an athlete merge count of 4 gives
                // 3 * (4 + 1) = 15 steps.
                updater.Count(
                    $"Merging {count} {count.CheckPluralEntityType().GetRecord(entityType).Lower} into {destDesc}",
                    count * (_taskMergeAthletesUpdaterCount + 1));

                var index = 0;

                foreach (var id in sourceIds)
                {
                    updater.Update($"Merging {entityType.ToValueString()} {++index} of {count}");

                    // Validation above already limits the destination to Athlete, but the type
                    // used here may come from a source id only when the destination is null, which
                    // has already thrown.
                    switch(entityType)
                    {
                        case EntityType.Athlete:
                            await _taskMergeAthletes(destId, id, cancel, updater).ConfigureAwait(false);
                            break;

                        default:
                            throw new NotSupportedException();
                    }

                    updater.Success($"Merged {entityType.ToValueString()} {index} of {count}");
                }

                result = new ClientResult(ClientResultType.Ok, $"Merged {count} {count.CheckPluralEntityType().GetRecord(entityType).Lower} into {destDesc}");
            }
            catch (Exception e)
            {
                updater.Exception($"Failed to merge {count.CheckPluralEntityType().GetRecord(entityType).Lower} into {destDesc}", e);
                result = new ClientResult(e);
            }

            // This fallback stays in place in case neither the try nor the catch assigns a result.
            if (result == null)
                result = new ClientResult("Unknown result");

            // The final status is written after the catch, so it runs on both success and failure.
            statusUpdater.Value(result.Message, 1, result.Result.ToProgressState(ProgressState.Done), ProgressLogged.Logged);

            // This runs after the bulk mutex work, on every exit that reaches it.
            _ManualUpdateLaunchBegin();

            return result;
        }

        #endregion
    }
}
