/*
 * Keeps a two-way translation between main and local Guids, grouped per entity type. `Add` writes
 * both directions. `RemoveLocal` deletes both and drops a type's group once it is empty. The
 * extension walks a local action result and its embedded actions. It records the main id from the
 * sync info against the action's local id, or forgets the local id when an upload hid it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    internal class ClientCacheIdMap : IClientCacheIdMap
    {
        private class Maps
        {
            public Dictionary<Guid, Guid> _mainToLocal { get; } = new Dictionary<Guid, Guid>();
            public Dictionary<Guid, Guid> _localToMain { get; } = new Dictionary<Guid, Guid>();
            public bool IsEmpty => ( _mainToLocal.Count == 0 && _localToMain.Count == 0 );
            public override string ToString() { return IsEmpty ? "Empty" : $"{_mainToLocal.Count} <--> {_localToMain.Count}"; }
        }

        private Dictionary<EntityType, Maps> _entityMaps { get; } = new Dictionary<EntityType, Maps>();

        public void Clear()
        {
            _entityMaps?.Clear();
        }

        public bool IsEmpty => ( _entityMaps.Count == 0 );

        /// <summary>
        /// Null ids or ids of different entity types are ignored silently, so only same-type pairs
        /// are stored.
        /// </summary>
        public void Add(EntityId mainId, EntityId localId)
        {
            if (mainId == null || localId == null)
                return;

            var entityType = mainId.Entity;
            if (entityType != localId.Entity)
                return;

            Maps maps;
            if (!_entityMaps.TryGetValue(entityType, out maps) || maps == null)
                _entityMaps[entityType] = maps = new Maps();

            // Both entries are overwritten rather than checked. For example, adding (M, L2) after
            // (M, L1) points M at L2 but leaves L1→M in `_localToMain`.
            maps._mainToLocal[mainId.Id] = localId.Id;
            maps._localToMain[localId.Id] = mainId.Id;
        }

        public bool RemoveLocal(EntityId localId)
        {
            if (localId == null)
                return false;

            var entityType = localId.Entity;
            var maps = _entityMaps.FindValue(entityType);
            if (maps == null)
                return false;

            var mainId = maps._localToMain.FindValue(localId.Id);

            // Removal counts as success if either direction held an entry.
            bool removed = false;
            if (maps._localToMain.Remove(localId.Id))
                removed = true;
            if (maps._mainToLocal.Remove(mainId))
                removed = true;

            // Dropping an empty group keeps the outer `IsEmpty` true only while some type still
            // has entries.
            if (removed && maps.IsEmpty)
                _entityMaps.Remove(entityType);

            return removed;
        }

        public EntityId FindMainId(EntityId localId)
        {
            if (localId == null)
                return null;

            var mainId = _entityMaps
                .FindValue(localId.Entity)
                ?._localToMain.FindValue(localId.Id);

            return EntityId.FromValue(localId.Entity, mainId);
        }

        public EntityId FindLocalId(EntityId mainId)
        {
            if (mainId == null)
                return null;

            var localId = _entityMaps
                .FindValue(mainId.Entity)
                ?._mainToLocal.FindValue(mainId.Id);

            return EntityId.FromValue(mainId.Entity, localId);
        }

        public override string ToString() { return IsEmpty ? "Empty" : $"{_entityMaps.Sum(kv => kv.Value._mainToLocal.Count)} <--> {_entityMaps.Sum(kv => kv.Value._localToMain.Count)}"; }
    }

    internal static class ClientCacheIdMapExtensions
    {
        /// <summary>
        /// Returns false for a null result, an error, or missing sync info. An upload whose update
        /// is `Hidden` forgets the local id and succeeds.
        /// </summary>
        internal static bool MapLocalAction(this IClientCacheIdMap self,
            LorreTra.ClientModel.ClientActionResult localAction)
        {
            if (localAction == null || localAction.IsError)
                return false;

            var sync = localAction.Sync;
            if (sync == null)
                return false;

            var entityId = localAction.EntityId;

            if (sync.Type == SyncType.Upload && localAction.Update == UpdateType.Hidden &&
                entityId != null)
            {
                self.RemoveLocal(entityId);
                return true;
            }

            // An invalid sync is still accepted when it is an upload that carries an entity id.
            if (!sync.IsValid)
            {
                if (sync.Type != SyncType.Upload || sync.EntityId == null)
                    return false;
            }

            // Removed actions synced as `Upload` or `Keep` succeed without adding any mapping.
            if (localAction.IsRemoved)
                if (sync.Type == SyncType.Upload || sync.Type == SyncType.Keep)
                    return true;

            if (entityId == null)
                return false;

            var syncId = sync.EntityId;
            if (syncId == null)
                return false;

            if (entityId.Entity != syncId.Entity)
                return false;

            // The sync id is stored as the main side and the action's own id as the local side.
            self.Add(syncId, entityId);

            // If any embedded action fails to map, the result is false, even though this action's
            // own pair has already been added.
            if (localAction.EmbeddedActions != null &&
                !localAction.EmbeddedActions.TrueForAll(embeddedAction => self.MapLocalAction(embeddedAction)))
                return false;

            return true;
        }
    }
}
