/*
 * Loads full entity data on demand for the client. The public helpers turn Guids into typed entity
 * IDs and pass them to one private loader. That loader returns copies straight from the cache when
 * every requested entity is already loaded. Otherwise it protects each unloaded ID for loading,
 * starts a request per ID, awaits a request task, then copies the now-loaded entities from the
 * cache and drops that protection. Cache reads and protection changes run under _cacheLocker, and
 * any exception is traced and returned inside a ClientResult instead of being thrown.
 */
namespace ELTENOR.Client
{
    using LorreTra.ClientModel;
    using ELTENOR.Core;
    using ELTENOR.ImportExport;
    using ELTENOR.Library;
    using ELTENOR.Model;
    using ELTENOR.Sample;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    /// <summary>
    /// ClientService
    /// </summary>
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {

        /// <summary>
        /// Update main permissions
        /// </summary>
        /// <param name="outer"></param>
        private async void _UpdatePermissions(IProgressUpdater outer, ClientSyncResult _permissionUpdates, LorreTra.ClientModel.Interfaces.IClientContext context, IClientProvider localProvider)
        {
            // The current progress text is saved here so it can be put back at the end, after the
            // temporary "Updating main permissions" message.
            string progress = outer.ProgressInfo;
            outer.Update("Updating main permissions");

            // Saving and refreshing happen only when the merge reports a change; otherwise nothing
            // is saved and only an "Unchanged" message is logged.
            if (_MergePermissions(_permissionUpdates.IsPermissionAbsolute, _permissionUpdates.PermissionUpdates, false, _findLocalIdLocked))
            {
                await _SaveAllPermissions(context, localProvider).ConfigureAwait(false);
                _UpdatePermissions(true);
                outer.Information("Updated main " + PermissionInfo);
            }
            else
            {
                outer.Information("Unchanged main " + PermissionInfo);
            }

            // Restores the progress text saved at the start, whichever branch ran.
            outer.UpdateInfo(progress);
        }

        /// <summary>
        /// Assign athlete from recording
        /// </summary>
        /// <param name="translatedAccess"></param>
        /// <param name="njump"></param>
        /// <param name="jrecording"></param>
        private static void _AssignRecordingAthlete(IEntityAccess translatedAccess, Jump njump, Recording jrecording)
        {
            // A null recording leaves the jump's athlete as it was, while a recording with a null
            // athlete sets the jump's athlete to null.
            if (jrecording != null)
            {
                njump.Athlete = jrecording.Athlete?.UpdateCopy(translatedAccess, true, false);
            }
        }

        /// <summary>
        /// Validate source against destination
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="destId"></param>
        private static void _ValidateSourceId(EntityId sourceId, EntityId destId)
        {
            // Throws a ClientTraceException for a null source, for a source of a different entity
            // type than the destination, or for a source that compares equal to the destination.
            if (sourceId == null)
                throw new ClientTraceException("Null source");
            if (sourceId.Entity != destId.Entity)
                throw new ClientTraceException("Mismatch from " + sourceId.Entity.ToValueString() + " to " + destId.Entity.ToValueString());
            if (sourceId == destId)
                throw new ClientTraceException("Same source and destination");
        }

        /// <summary>
        /// Load recordings
        /// </summary>
        /// <param name="recordingIds"></param>
        /// <param name="register"></param>
        /// <param name="immediate"></param>
        public async Task<IList<Recording>> LoadDatasAsync(IEnumerable<Guid> recordingIds, RegisterType register, bool immediate)
        {
            // Every Guid becomes a Recording ID; items that are not Recording are dropped, and a
            // result with no Value yields an empty list rather than null.
            var result = await _DemandLoadEntityDatasAsync(recordingIds.Select(id => EntityId.FromValue(EntityType.Recording, id)).ToList(), register, immediate).ConfigureAwait(false);
            return result?.Value?.Select(e => e as Recording)?.Where(r => r != null)?.ToList() ?? new List<Recording>();
        }

        /// <summary>
        /// Load Test
        /// </summary>
        /// <param name="jumpId"></param>
        /// <param name="immediate"></param>
        public async Task<JumpRecording> LoadJumpAsync(Guid jumpId, RegisterType register, bool immediate)
        {
            EntityId testId = EntityId.FromValue(EntityType.Test, jumpId);
            // A null ID, or a test with no known recording, makes the method return null without
            // loading anything.
            if (testId == null)
                return null;

            EntityId recordingId = GetRecordingIdFromTestId(testId);
            if (recordingId == null)
                return null;

            // Both IDs go in one call, so index 0 of the result is the jump and index 1 the
            // recording, matching the request order.
            var result = await _DemandLoadEntityDatasAsync(new List<EntityId> { testId, recordingId }, register, immediate).ConfigureAwait(false);
            Jump jump = result?.Value?.IndexedItem(0) as Jump;
            Recording recording = result?.Value?.IndexedItem(1) as Recording;
            // If either entity is missing or of the wrong type, no partial pair is returned.
            if (jump == null || recording == null)
                return null;
            return new JumpRecording(jump, recording);
        }

        /// <summary>
        /// Load Tests
        /// </summary>
        /// <param name="jumpIds"></param>
        /// <param name="register"></param>
        /// <param name="immediate"></param>
        public async Task<IList<Jump>> LoadJumpsAsync(IEnumerable<Guid> jumpIds, RegisterType register, bool immediate)
        {
            // Same pattern as LoadDatasAsync but for Test IDs, keeping only Jump items.
            var result = await _DemandLoadEntityDatasAsync(jumpIds.Select(id => EntityId.FromValue(EntityType.Test, id)).ToList(), register, immediate).ConfigureAwait(false);
            return result?.Value?.Select(e => e as Jump)?.Where(j => j != null)?.ToList() ?? new List<Jump>();
        }

        /// <inheritdoc/>
        public Task<ClientResult<IList<ILoadableEntity>>> DemandLoadEntityDatasAsync(IList<EntityId> entityIds, RegisterType register, bool immediate)
        {
            return _DemandLoadEntityDatasAsync(entityIds, register, immediate);
        }

        /// <inheritdoc/>
        private async Task<ClientResult<IList<ILoadableEntity>>> _DemandLoadEntityDatasAsync(IList<EntityId> entityIds, RegisterType register, bool immediate)
        {
            HashSet<EntityId> requestIds = null;
            try
            {
                // Validation throws ClientException, which the catch below turns into an error
                // result.
                if (entityIds == null || entityIds.Count == 0 || entityIds.Any(entityId => entityId == null))
                    throw new LorreTra.ClientModel.ClientException("Invalid IDs");
                if (!entityIds.All(entityId => entityId.Entity.CanLoadData()))
                {
                    EntityId invalidEntityId = entityIds.Where(entityId => !entityId.Entity.CanLoadData()).FirstOrDefault();
                    throw new LorreTra.ClientModel.ClientException(((invalidEntityId?.Entity.ToValueString()) ?? "Unknown Entity") + " is not loadable");
                }

                List<ILoadableEntity> retrieveResults = new List<ILoadableEntity>();
                // First pass: every ID must be visible in the cache or the whole call fails;
                // loaded entities are copied and registered, unloaded ones get a null placeholder
                // at the same index.
                using (var locker = _cacheLocker.Lock())
                {
                    foreach (var entityId in entityIds)
                    {
                        ILoadableEntity cacheEntity = (_cache?.GetVisibleEntity(entityId) as ILoadableEntity);
                        if (cacheEntity == null)
                            throw new LorreTra.ClientModel.ClientException(entityId.Entity.ToValueString() + " not found");

                        retrieveResults.Add((cacheEntity.IsLoaded() ? _RegisterRecord(cacheEntity.CopyEntity((EntityPart)_LoadOuterCount) as ILoadableEntity, register) : null));
                    }
                }
                // Fast path when every entity was already loaded, so no request or protection is
                // needed.
                if (retrieveResults.All(r => r != null))
                {
                    return new ClientResult<IList<ILoadableEntity>>(retrieveResults);
                }

                // i indexes retrieveResults in step with entityIds. For IDs [A, B, C] with only B
                // unloaded, retrieveResults is [a, null, c] and only B is requested and protected.
                int i = 0;
                requestIds = new HashSet<EntityId>();
                Task<ClientResult> requestTask = null;
                foreach (var entityId in entityIds)
                {
                    if (retrieveResults[i] == null)
                    {
                        // Start request
                        requestIds.Add(entityId);
                        using (var locker = _cacheLocker.Lock())
                        {
                            _AddCacheProtectData(entityId, ProtectDataReasonFlag.Loading);
                        }

                        Task<ClientResult> localTask = null;
                        if (_DemandLoadEntityData(entityId, false, ProtectDataReasonFlag.Loading, out localTask))
                        {
                            // requestTask keeps the task of the last request reported as started,
                            // and that is the task awaited below.
                            requestTask = localTask;
                        }
                    }
                    i++;
                }

                // When no request was started, nothing is awaited and the second pass reads the
                // cache as it is.
                if (requestTask != null)
                {
                    // Called only after every request has been queued and before the wait, passing
                    // on the immediate flag.
                    _DemandLoadLaunchBegin(false, immediate);
                    var result = await requestTask.ConfigureAwait(false);
                    // A failed request throws here, which moves control to the catch block and its
                    // cleanup.
                    result.ThrowIfError();
                }

                // Second pass: fills each placeholder from the cache and removes its Loading
                // protection.
                using (var locker = _cacheLocker.Lock())
                {
                    i = 0;
                    foreach (var entityId in entityIds)
                    {
                        if (retrieveResults[i] == null)
                        {
                            var entity = _cache?.GetVisibleEntity(entityId) as ILoadableEntity;
                            if (entity == null)
                                throw new LorreTra.ClientModel.ClientException(entityId.Entity.ToValueString() + " not found");
                            var retrieveResult = entity.CopyEntity((EntityPart)_LoadOuterCount) as ILoadableEntity;
                            _RemoveCacheProtectData(entityId, ProtectDataReasonFlag.Loading, false);
                            // Removing the ID from requestIds keeps the catch block from removing
                            // the same protection a second time.
                            requestIds.Remove(entityId);

                            retrieveResults[i] = _RegisterRecord(retrieveResult, register);
                        }
                        i++;
                    }
                }
                retrieveResults.Any(value => value == null || !value.IsLoaded() && !value.IsLoadingFailed());

                return new ClientResult<IList<ILoadableEntity>>(retrieveResults);
            }
            catch (Exception exception)
            {
                // Any failure is traced here.
                Trace.TraceError($"Data load error - {exception.Message}");
                // Only IDs still in requestIds, those not yet copied in the second pass, have
                // their protection removed.
                if (requestIds != null && requestIds.Count > 0)
                {
                    using (var locker = _cacheLocker.Lock())
                    {
                        requestIds.ForEach(entityId => _RemoveCacheProtectData(entityId, ProtectDataReasonFlag.Loading, false));
                    }
                }
                // The exception travels inside the result, so helpers such as LoadJumpsAsync see
                // no Value and return an empty list.
                return new ClientResult<IList<ILoadableEntity>>(exception);
            }
        }
    }
}
