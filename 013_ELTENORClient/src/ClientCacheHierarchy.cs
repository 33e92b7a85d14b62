/*
 * Records parent and child links between cached entities in two mirrored indexes. Each index has
 * three levels: entity type, then entity id, then related type, then a set of related ids.
 * `ClientCacheHierarchy` works out an entity's parents from its owner and, for a `Jump`, its
 * recording. It writes each link into both indexes, so children can be found from a parent and
 * parents from a child. `Modify` compares newly derived parents with the stored ones and rewires
 * only on a difference. Removal prunes each level that becomes empty, and single-id lookups return
 * null when nothing is recorded.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    internal static class ClientCacheHierarchyExtensions
    {
        /// <summary>
        /// Returns null for `EntityType.None` or a missing container instead of throwing, so
        /// chained read lookups can propagate null.
        /// </summary>
        private static T _Get<T>(this Dictionary<EntityType, T> container, EntityType key) where T : class
        {
            if (key == EntityType.None)
                return null;
            if (container == null)
                return null;

            return container.FindValue(key);
        }

        /// <summary>
        /// Write-side counterpart of `_Get`: a null container or `None` key throws because nothing
        /// could be stored. A missing or null slot is replaced by a fresh `T`, so the caller always
        /// gets an instance it can fill.
        /// </summary>
        private static T _GetCreate<T>(this Dictionary<EntityType, T> container, EntityType key) where T : class, new()
        {
            if (container == null)
                throw new ArgumentNullException("container");
            if (key == EntityType.None)
                throw new ArgumentException("Invalid key");

            T value;
            if (!container.TryGetValue(key, out value) || value == null)
                container[key] = value = new T();

            return value;
        }

        /// <summary>
        /// Descends by the id's own type, then the id, then the requested subtype. A missing level
        /// at any point gives null. The returned set is the live index set, not a copy.
        /// </summary>
        private static HashSet<EntityId> _GetHashSet(this Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> container, EntityId id, EntityType subtype)
        {
            if (id == null)
                return null;
            if (container == null)
                return null;

            var map = container._Get(id.Entity);

            if (map == null)
                return null;

            var entityMap = map.FindValue(id);

            if (entityMap == null)
                return null;

            var typeMap = entityMap._Get(subtype);

            return typeMap;
        }

        /// <summary>
        /// Flattens every per-type set under `id` into one sequence. For example, sets {A: a1, a2}
        /// and {B: b1} yield a1, a2, b1. `SelectMany` is lazy, so the sets are read only when the
        /// result is enumerated.
        /// </summary>
        public static IEnumerable<EntityId> GetIds
        (
            this Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> container,
            EntityId id
        )
        {
            var map = container?._Get(id.Entity);
            var entityMap = map?.FindValue(id);
            return entityMap?.SelectMany(m => m.Value);
        }

        public static IEnumerable<EntityId> GetIds
        (
            this Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> container,
            EntityId id,
            EntityType subtype
        )
        {
            if (container == null)
                return null;

            var hashSet = container._GetHashSet(id, subtype);

            return hashSet;
        }

        public static IEnumerable<EntityId> GetIds
        (
            this Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> container,
            IEnumerable<EntityId> ids,
            EntityType subtype
        )
        {
            // A null or empty `ids` gives null rather than an empty sequence. Ids with no recorded
            // links contribute nothing instead of breaking the concatenation.
            if (ids == null || !ids.Any())
                return null;

            return ids
                .SelectMany(id =>
                    container?.GetIds(id, subtype) ??
                    Enumerable.Empty<EntityId>()
                );
        }

        /// <summary>
        /// Creates each missing level on demand. The innermost set is keyed by `addId`'s own type.
        /// `HashSet.Add` ignores duplicates, so recording the same link twice keeps one entry.
        /// </summary>
        public static void AddToHashSet
        (
            this Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> container,
            EntityId containerId,
            EntityId addId
        )
        {
            if (containerId == null)
                throw new ArgumentNullException("containerId");
            if (addId == null)
                throw new ArgumentNullException("addId");

            var map = container._GetCreate(containerId.Entity);

            Dictionary<EntityType, HashSet<EntityId>> entityMap;
            // The middle level is keyed by `EntityId`, not `EntityType`, so `_GetCreate` cannot be
            // used here and the slot is filled by hand.
            if (!map.TryGetValue(containerId, out entityMap) || entityMap == null)
                map[containerId] = entityMap = new Dictionary<EntityType, HashSet<EntityId>>();

            var typeMap = entityMap._GetCreate(addId.Entity);
            typeMap.Add(addId);
        }

        public static void RemoveFromHashSet
        (
            this Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> container,
            EntityId containerId,
            EntityId removeId
        )
        {
            var map = container._Get(containerId.Entity);
            if (map == null)
                return;

            var entityMap = map.FindValue(containerId);
            if (entityMap == null)
                return;

            var typeMap = entityMap._Get(removeId.Entity);
            if (typeMap == null)
                return;

            // After removal, each level that became empty is dropped, working outwards. For
            // example, removing the only link of the only entity of its type deletes the set, the
            // type entry, the id entry and finally the top-level type entry.
            typeMap.Remove(removeId);
            if (typeMap.Count > 0)
                return;

            entityMap.Remove(removeId.Entity);
            if (entityMap.Count > 0)
                return;

            map.Remove(containerId);
            if (map.Count > 0)
                return;

            container.Remove(containerId.Entity);
        }
    }

    internal class ClientCacheHierarchy
    {
        // key = subtype, entity map, key = entityId, typeMap key = subtype, values = EntityIds 
        private Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> _ParentMap { get; } =
            new Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>>();

        // key = subtype, entity map, key = entityId, typeMap key = subtype, values = EntityIds 
        private Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>> _ChildMap { get; } =
            new Dictionary<EntityType, Dictionary<EntityId, Dictionary<EntityType, HashSet<EntityId>>>>();

        /// <summary>
        /// Puts the recording id first, then the owner id. For example, a `Jump` with recording R
        /// and owner O gives [R, O], and one with R but no owner gives [R]. A non-`Jump` without an
        /// owner gives null.
        /// </summary>
        private IList<EntityId> _ExtractParents(IEntity value)
        {
            var parentId = value.Owner?.EntityId;

            if (value is Jump jump && jump.Recording?.EntityId is EntityId recordingId)
            {
                if (parentId != null)
                    return new[] { recordingId, parentId };

                return new[] { recordingId };
            }

            if (parentId != null)
                return new[] { parentId };

            return null;
        }

        /// <summary>
        /// Null and empty lists both count as zero, so they compare equal. For two or more items,
        /// order is ignored: [R, O] matches [O, R].
        /// </summary>
        private bool _IsSame(IList<EntityId> lhs, IList<EntityId> rhs)
        {
            var lhsCount = lhs != null ? lhs.Count : 0;
            var rhsCount = rhs != null ? rhs.Count : 0;
            
            if (lhsCount != rhsCount)
                return false;

            if (lhsCount == 0)
                return true;

            if (lhsCount == 1)
            {
                if (lhs[0] == rhs[0])
                    return true;
                return false;
            }

            var rhsHash = rhs.ToHash();
            foreach (var l in lhs)
                if (!rhsHash.Contains(l))
                    return false;

            return true;
        }

        /// <summary>
        /// `_ParentMap` is keyed by the child and lists its parents, while `_ChildMap` is keyed by
        /// the parent and lists its children. Both must be written together to stay mirrored.
        /// </summary>
        private void _AddLink(EntityId parentId, EntityId childId)
        {
            _ParentMap.AddToHashSet(childId, parentId);
            _ChildMap.AddToHashSet(parentId, childId);
        }

        private void _RemoveLink(EntityId parentId, EntityId childId)
        {
            _ParentMap.RemoveFromHashSet(childId, parentId);
            _ChildMap.RemoveFromHashSet(parentId, childId);
        }

        /// <summary>
        /// Null inputs are no-ops, so callers can pass the null from `_ExtractParents` or
        /// `GetParentIds` straight through.
        /// </summary>
        private void _AddLinks(IEnumerable<EntityId> parentIds, EntityId childId)
        {
            if (parentIds == null || childId == null)
                return;
            
            foreach (var parentId in parentIds)
                _AddLink(parentId, childId);
        }

        private void _RemoveLinks(IEnumerable<EntityId> parentIds, EntityId childId)
        {
            if (parentIds == null || childId == null)
                return;
            
            foreach (var parentId in parentIds)
                _RemoveLink(parentId, childId);
        }

        /// <summary>
        /// Entities without an id are ignored. Repeated adds do not duplicate links because the
        /// inner sets are hash sets.
        /// </summary>
        public void Add(IEntity value)
        {
            var id = value?.EntityId;
            if (id == null)
                return;
            
            var parentIds = _ExtractParents(value);

            _AddLinks(parentIds, id);
        }

        /// <summary>
        /// `oldValue` is used only to check that the id is unchanged. The previous parents come
        /// from `_ParentMap`, which is why `Update` can pass the same entity twice.
        /// </summary>
        public void Modify(IEntity newValue, IEntity oldValue)
        {
            var id = newValue?.EntityId;
            if (id == null || id != oldValue?.EntityId)
                return;

            var parentIds = _ExtractParents(newValue);
            // Materialised because `GetParentIds` is a lazy view over the same sets that
            // `_RemoveLinks` modifies. Enumerating the view while removing would change
            // collections during enumeration.
            var oldParentIds = GetParentIds(id)?.ToList();

            // If no re-parenting is needed
            if (_IsSame(parentIds, oldParentIds))
                return;

            // All old links are removed before the new ones are added, so a parent present in both
            // lists is dropped and then restored.
            _RemoveLinks(oldParentIds, id);
            _AddLinks(parentIds, id);
        }

        public void Update(IEntity value)
        {
            Modify(value, value);
        }

        /// <summary>
        /// Only links in which `id` is the child are dropped. Entries where `id` is a parent stay
        /// in both maps.
        /// </summary>
        public void Remove(EntityId id)
        {
            if (id == null)
                return;

            // Copied for the same reason as in `Modify`: removing links would otherwise change the
            // sets being enumerated.
            var parentIds = GetParentIds(id)?.ToList();

            _RemoveLinks(parentIds, id);
        }

        public void Clear()
        {
            _ParentMap.Clear();
            _ChildMap.Clear();
        }

        public IEnumerable<EntityId> GetChildIds(EntityId parentId)
        {
            return _ChildMap.GetIds(parentId);
        }

        public IEnumerable<EntityId> GetChildIds(EntityId parentId, EntityType childType)
        {
            return _ChildMap.GetIds(parentId, childType);
        }

        /// <summary>
        /// Results are concatenated per parent, so a child linked to two of the given parents
        /// appears twice.
        /// </summary>
        public IEnumerable<EntityId> GetChildIds(IEnumerable<EntityId> parentIds, EntityType childType)
        {
            return _ChildMap.GetIds(parentIds, childType);
        }

        public IEnumerable<EntityId> GetParentIds(EntityId childId)
        {
            return _ParentMap.GetIds(childId);
        }

        public IEnumerable<EntityId> GetParentIds(EntityId childId, EntityType parentType)
        {
            return _ParentMap.GetIds(childId, parentType);
        }
    }
}
