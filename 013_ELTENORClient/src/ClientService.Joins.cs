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
    // Members of ClientService that its other files call and that were declared nowhere.
    public partial class ClientService
    {
        /// <summary>
        /// Adds a reason to keep the record's data in the cache (several reasons are ORed together).
        /// Called under the cache lock.
        /// </summary>
        private void _AddCacheProtectData(EntityId entityId, ProtectDataReasonFlag reason)
        {
            if (entityId == null || reason == ProtectDataReasonFlag.None) return;
            _cacheProtectData[entityId] = _cacheProtectData.FindValue(entityId) | reason;
        }

        /// <summary>
        /// Removes the given reasons; once no reason is left the record's data may be unloaded
        /// again, at once when demandUnload is set. Called under the cache lock.
        /// </summary>
        private void _RemoveCacheProtectData(EntityId entityId, ProtectDataReasonFlag reasons, bool demandUnload)
        {
            if (entityId == null || !_cacheProtectData.TryGetValue(entityId, out var current)) return;
            current &= ~reasons;
            if (current != ProtectDataReasonFlag.None)
            {
                _cacheProtectData[entityId] = current;
                return;
            }
            _cacheProtectData.Remove(entityId);
            if (demandUnload) _DemandUnloadEntityData(entityId);
        }
        /// <summary>
        /// Copies of the given cached entities for a bound list, registered so that later cache
        /// updates reach them; with isAdded, entities already in the target are left out.
        /// </summary>
        private IEnumerable<IEntity> UpdateEntities(IEnumerable<IEntity> entities, ObservableCollectionEx<IEntity> target, bool isAdded = false)
        {
            List<IEntity> copies;
            using (_cacheLocker.Lock())
            {
                copies = entities?.Where(e => !isAdded || !target.Any(t => t.EntityId == e.EntityId)).CopyRecords().ToList() ?? new List<IEntity>();
            }
            RegisterEntities(copies, RegisterType.Basic);
            return copies;
        }

        /// <summary>
        /// Bound list of test recordings, refreshed by _PromptTestRecordings.
        /// </summary>
        private ObservableCollectionEx<JumpRecording> _ObservableTestRecordings(bool create)
        {
            return _BasicObservable(create, _cacheTestRecordings, target => _PromptTestRecordings(target, null));
        }
        private WeakReference<ObservableCollectionEx<JumpRecording>> _cacheTestRecordings = new WeakReference<ObservableCollectionEx<JumpRecording>>(null);
        private const string _launchMergeRecordsOp = "MergeRecords";
        private const string InfoSeparator = ", ";
        private const string NullSources = "<NULL SOURCES>";
        private const string EmptySources = "<EMPTY SOURCES>";
        private const string NullDest = "<NULL DEST>";

        /// <summary>
        /// Joins the parts of a launch description, e.g. CreateInfo("_launchX", "(", "a, b", ")").
        /// </summary>
        private static string CreateInfo(params string[] parts)
        {
            return string.Concat(parts);
        }
        /// <summary>
        /// Start of a download save: progress over all its steps, and the permission refresh run
        /// when the download reaches athletes (downloads run in entity dependency order).
        /// </summary>
        private IDisposable _DownloadStart(ICancel context, int actionCount, int preCreateCount, int loadDataCount, Action updatePermissions)
        {
            var total = actionCount + preCreateCount + loadDataCount;
            var updater = total == 0 ? null : CreateLocalUpdater(0);
            updater?.Count("Synchronising downloaded data", total);
            var order = updatePermissions == null ? null : new OrderedActions<EntityType>(new PermissionRefresh { updatePermissions = updatePermissions }.OnEntityTypeChanged,
                EntityTypeExtensions.EntityTypeList().OrderBy(e => e.DependencyOrder()));
            return new DownloadContext { Updater = updater, Order = order };
        }
        /// <summary>
        /// The location types whose local copy a location of this type may use: a local copy
        /// belongs to the type of location it was made from.
        /// </summary>
        private static IEnumerable<ClientLocationType> _CheckLocalEquivalentTypes(ClientLocationType type)
        {
            return new[] { type };
        }
        /// <summary>
        /// Loads a recording with its data from the import source (for matching CSV files).
        /// </summary>
        private async Task<Recording> _ImportLoadRecording(ICancel context, IClientProvider sourceProvider, IProgressUpdater sourceUpdater, Guid recordingId, IProgressUpdater updater)
        {
            var result = await _taskQueryGetLoaded(context, sourceProvider, sourceUpdater, EntityId.FromValue(EntityType.Recording, recordingId), false, updater).ConfigureAwait(false);
            result.ThrowIfError();
            return result.Value as Recording;
        }
    }
}
