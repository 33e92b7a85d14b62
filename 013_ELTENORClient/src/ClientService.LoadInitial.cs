/*
 * Loads the client's initial tokens and its permission tokens, and launches the deletion of an
 * entity as a client action. The initial load clears the cache and loads the core data tokens
 * within a progress snapshot. It then refreshes the prompt cache and awaits the test token check,
 * unless the result is dropped and dropped mode is not ignored. Permission loading reads named
 * tokens into effective permissions and falls back to empty permissions on any failure. Deletion
 * either removes the whole entity or, in hide mode for anything but a photo, sends a core-only
 * created update.
 */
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
            // The snapshot is scoped by using, so it is disposed on both the return paths and the
            // exception path.
            using var updater = parentOuter.Snapshot(30);
            try
            {
                _CleanCache();

                var result = (await _taskLoad(launcher, context, updater,
                    EntityTypeFlags.CoreData, CoreTokensName).ConfigureAwait(false)).Derived();
                PromptCache();

                // If in dropped test mode don't check test tokens
                if (!Config.IsIgnoreDropped && result.IsDropped)
                    return result;

                await _taskEnsureTokens(TestTokensName).ConfigureAwait(false);

                // This step is reached only after the test tokens were checked, because the early
                // dropped return above bypasses this skip.
                updater.Skip(_LoadOuterCount);

                return result;
            }
            catch (Exception e)
            {
                // Any failure is reported to the updater and returned as a failed ClientResult
                // rather than rethrown.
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
                // Null tokens, a null holder or a null list all raise the ClientException below,
                // which the catch turns into empty permissions.
                var list = tokens?.Holder?.ToPermissions();
                if (list == null)
                    throw new ClientException($"Cannot find tokens for {name}");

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
            entity?.SetShowAttributes(ShowAttributes);

            if (ClientTrace.IsTraceControl)
                Trace.TraceVerbose($"_launchDeleteEntity ({entity.GetInfo(EntityInfoFlag.Type)})");

            var source = _findSourceSync(entity);
            // Hide mode covers every entity except AthleteMedia with IsPhoto set; a non-media
            // entity counts as not a photo.
            var hide = _isHideMode && !((entity as AthleteMedia)?.IsPhoto ?? false);
            // Example: in hide mode a non-photo entity produces UpdateType.Created with
            // EntityParts.Core, while a photo or non-hide mode produces UpdateType.Removed with
            // EntityParts.All.
            var type = hide ? UpdateType.Created : UpdateType.Removed;
            var part = hide ? EntityParts.Core : EntityParts.All;

            var input = new ClientActionInput(entity.EntityId, type, entity, source, part);
            var result = await _launchAction(input, progress, flags).ConfigureAwait(false);

            // The flag is true when the entity was removed and false when it was only hidden; the
            // id is null when the action result has no value.
            return result.Derived(Tuple.Create(result.Value?.EntityId, !hide));
        }

        #endregion
    }
}
