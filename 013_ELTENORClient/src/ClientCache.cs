namespace ELTENOR.Client
{
    using LorreTra.ClientModel;
    using Library;
    using Model;
    using Serilog;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ClientTypeMap = System.Collections.Generic.Dictionary<ELTENOR.Model.EntityType, System.Collections.Generic.Dictionary<ELTENOR.Model.EntityId, LorreTra.ClientModel.ClientActionResult>>;
    using ResourcesClient = ELTENOR.Client.Properties.Resources;

    /// <summary>
    /// A client cache containing entities of different types and allowing permission filtering.
    /// If the register is applied then any changes to the entities propagate to it.
    /// It is also aware of removed, hidden and loaded entity in its collection.
    /// It manages linkage between entities ensuring that only those entities needing recalculation are affected.
    /// </summary>
    internal class ClientCache : IFindEntity, IDisposable
    {
        #region Folder Properties
        /// <summary>
        /// The entity access interface implementation to return to callers.
        /// </summary>
        public IEntityAccess Access { get; }

        /// <summary>
        /// The source type supported by this cache.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The trace to use.
        /// </summary>
        private static TraceSource Trace => ClientTrace.CacheSource;

        /// <summary>
        /// The containment trace to use on demand.
        /// </summary>
        private static TraceSource TraceContainment => ClientTrace.IsTraceCacheContainment ? Trace : null;

        /// <summary>
        /// The linkage trace to use on demand.
        /// </summary>
        private static TraceSource TraceLinkage => ClientTrace.IsTraceCacheLinkage ? Trace : null;

        /// <summary>
        /// The post processing trace to use on demand.
        /// </summary>
        private static TraceSource TracePostProcessing => ClientTrace.IsTraceCachePostProcessing ? Trace : null;

        /// <summary>
        /// The trace tag message tracing prefix text.
        /// </summary>
        private string TracePre => $"{(Process == ClientProcessType.None ? "" : $"{Process.ToValueString("Action")} ")}{Name} Cache ({UpdatedCount}{(RemovedCount == 0 ? "" : $", R{RemovedCount}")}{(HiddenCount == 0 ? "" : $", H{HiddenCount}")}) -";

        /// <summary>
        /// The optional register operating on this cache.
        /// </summary>
        public IClientRegister Register { get; }

        /// <summary>
        /// The optional show attributes settings.
        /// </summary>
        public IShowAttributes ShowAttributes { get; }

        /// <summary>
        /// Determine whether this cache has a register applied.
        /// </summary>
        public bool IsRegister => Register != null;

        /// <summary>
        /// The optional properties supporting globally unique id's for each source.
        /// </summary>
        public ClientCacheIdMap IdMap { get; }

        /// <summary>
        /// Determine whether this cache is for the master source.
        /// </summary>
        public bool IsMaster { get; }
        #endregion

        #region Folder Model Fields
        /// <summary>
        /// Gets a map containing each entity, keyed by type, id and wrapping the respective entity class as a client action.
        /// </summary>
        private Dictionary<EntityId, ClientActionResult> _GetMap(EntityType entityType)
        {
            // None is never a valid key. It returns null instead of a map, and the callers treat
            // that as "no entities".
            if (entityType == EntityType.None)
                return null;
            return _Map.FindValue(entityType);
        }

        /// <summary>
        /// Gets a map containing each entity, keyed by type, id and wrapping the respective entity class as a client action.
        /// It will be created if missing.
        /// </summary>
        private Dictionary<EntityId, ClientActionResult> _GetCreateMap(EntityType entityType)
        {
            if (entityType == EntityType.None)
                return null;
            // A missing or null entry is replaced with a new map, so callers always receive a map
            // they can write to.
            if (!_Map.TryGetValue(entityType, out var result) || result == null)
                _Map[entityType] = result = new Dictionary<EntityId, ClientActionResult>();
            return result;
        }

        /// <summary>
        /// Determines whether the given entity is hidden in this cache.
        /// </summary>
        internal bool IsHidden(EntityId entityId)
        {
            return _TypeHidden.Contains(entityId);
        }

        /// <summary>
        /// Determines whether the given action and its parent are hidden.
        /// </summary>
        private bool _testHidden(ClientActionResult action)
        {
            // Hidden status is inherited. An action is hidden if its own flag is set, if it is in
            // the hidden set, or if any owner or linked recording is hidden, checked recursively
            // upward.
            if (action == null)
                return false;
            if (action.IsHidden)
                return true;
            if (_TypeHidden.Contains(action.EntityId))
                return true;
            var parents = GetDependantOwnerActions(action);
            if (parents == null)
                return false;
            return parents.Any(parent => _testHidden(parent));
        }

        /// <summary>
        /// Adds the given action and descends to add all its children (with or without their own value).
        /// </summary>
        private void _addHidden(ClientActionResult action)
        {
            var entityId = action?.EntityId;
            if (entityId == null)
                return;
            // The id is marked as updated only when it becomes newly hidden. Children are still
            // visited every time, so a subtree added later under a hidden parent also becomes
            // hidden.
            if (_TypeHidden.Add(entityId))
                _AddUpdateId(entityId);
            foreach (var child in GetChildActions(entityId))
                _addHidden(child);
        }

        /// <summary>
        /// Removes the given action and descends to remove all its children (with or without their own value), if it and its parent are not hidden.
        /// </summary>
        private void _removeHidden(ClientActionResult action)
        {
            var entityId = action?.EntityId;
            if (entityId == null)
                return;

            // Only remove its hidden status of its value is not hidden nor its parent
            if (action.IsHidden)
                return;
            var parents = GetDependantOwnerActions(action);
            // If any parent, such as the athlete or, for a test, the recording, is still hidden,
            // the entity stays hidden even though its own flag is clear.
            if (parents?.Any(parent => _testHidden(parent)) ?? false)
                return;

            if (_TypeHidden.Remove(entityId))
                _AddUpdateId(entityId);
            foreach (var child in GetChildActions(entityId))
                _removeHidden(child);
        }

        /// <summary>
        /// Updates - adding or removing - the given action and descends to update all its children (with or without their own value) as required.
        /// </summary>
        private void _updateHidden(ClientActionResult action)
        {
            if (action.IsHidden)
            {
                _addHidden(action);
                return;
            }
            _removeHidden(action);
        }

        /// <summary>
        /// Removes loadable given entity and descends to remove all its children if it is a part.
        /// </summary>
        private void _removeTypeLoadedEntity(IEntity item)
        {
            if (item == null)
                return;

            // Remove any loaded children
            if (item is IEmbeddedParentEntity embeddedParent &&
                embeddedParent.EmbeddedContained is { } children)
            {
                children.ForEach(child => _removeTypeLoadedEntity(child));
            }

            // Remove loaded status
            _TypeLoaded.Remove(item.EntityId);
            // The id is marked as updated even if it was not in the loaded set. Callers always
            // hear about an unload request.
            _AddUpdateId(item.EntityId);
        }

        /// <summary>
        /// Update loadable given entity and descends to update all its ancestors.
        /// </summary>
        private void _updateTypeLoadedDescend(IEntity item)
        {
            if (item == null)
                return;

            // Update loaded status
            _TypeLoaded.Update(item.EntityId, item.IsLoaded());

            // Update loaded status of ancestors
            var parentId = (item as IEmbeddedChildEntity)?.EmbeddedParentId;
            // The walk goes up the embedded parent chain, because a parent's loaded state can
            // depend on its parts. For example, a trial that becomes loaded may change its test's
            // state. The walk stops at the first ancestor not in the cache.
            while (parentId != null)
            {
                var parentItem = GetEntity(parentId);
                if (parentItem == null)
                    return;

                _TypeLoaded.Update(parentId, parentItem.IsLoaded());

                parentId = (parentItem as IEmbeddedChildEntity)?.EmbeddedParentId;
            }
        }

        /// <summary>
        /// Determine whether the attribute type is used by other entities.
        /// </summary>
        public bool IsAttributeTypeUsed(EntityId attributeTypeId)
        {
            // Only attribute type ids are accepted. A value id with the same guid will not match
            // here.
            if (attributeTypeId == null || attributeTypeId.Entity != EntityType.AttributeType)
                return false;
            return _AttributeUsage.ContainsKey(attributeTypeId);
        }

        /// <summary>
        /// Determine whether the attribute value is used by other entities.
        /// </summary>
        public bool IsAttributeValueUsed(EntityId attributeValueId)
        {
            if (attributeValueId == null || attributeValueId.Entity != EntityType.AttributeValue)
                return false;
            return _AttributeUsage.ContainsKey(attributeValueId);
        }

        /// <summary>
        /// Get the attribute usage count.
        /// </summary>
        public int GetAttributeUsageCount(EntityId id)
        {
            if (id == null)
                return 0;
            return _AttributeUsage.GetCount(id);
        }

        /// <summary>
        /// Remove attribute usage.
        /// </summary>
        private void _RemoveAttributeUsage(IEntity record)
        {
            if (record == null)
                return;
            var entityType = record.Entity;
            // When an attribute type or value itself leaves the cache, its whole usage entry is
            // dropped, whichever entities used it.
            if (entityType == EntityType.AttributeType || entityType == EntityType.AttributeValue)
            {
                _AttributeUsage.RemoveKey(record.EntityId);
                return;
            }
            // Other entities remove themselves as users of each attribute they carry. A record
            // with no attribute list is ignored.
            _RemoveAttributeUsage(record as IAttributesEntity);
        }

        /// <summary>
        /// Remove attribute usage.
        /// </summary>
        private void _RemoveAttributeUsage(IAttributesEntity record)
        {
            var entityId = (record as IEntity)?.EntityId;
            if (entityId == null)
                return;

            var list = record.AttributeList;
            if (list == null || list.Count == 0)
                return;

            foreach (var item in list)
            {
                var attributeTypeId = item.TypeEntityId;
                // An attribute type or value is marked as updated only when its usage actually
                // changed, so its used or unused state refreshes.
                if (_AttributeUsage.Remove(attributeTypeId, entityId))
                    _AddUpdateId(attributeTypeId);
                var attributeValueId = item.ValueEntityId;
                if (_AttributeUsage.Remove(attributeValueId, entityId))
                    _AddUpdateId(attributeValueId);
            }
        }

        /// <summary>
        /// Add attribute usage.
        /// </summary>
        private void _AddAttributeUsage(IAttributesEntity record)
        {
            if (record == null)
                return;

            var entityId = (record as IEntity)?.EntityId;
            if (entityId == null)
                return;

            // Hidden entities are not counted as users, so an attribute used only by hidden
            // records counts as unused in the filters.
            if (IsHidden(entityId))
                return;

            var list = record.AttributeList;
            if (list == null || list.Count == 0)
                return;

            foreach (var item in list)
            {
                var attributeType = item.TypeEntityId;
                if (_AttributeUsage.Add(attributeType, entityId))
                    _AddUpdateId(attributeType);
                var attributeValue = item.ValueEntityId;
                if (_AttributeUsage.Add(attributeValue, entityId))
                    _AddUpdateId(attributeValue);
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// The count of entities contained.
        /// </summary>
        public int ContainedCount => _TypeContained.Count;

        /// <summary>
        /// The count of entities visible.
        /// </summary>
        public int UpdatedCount => ContainedCount - HiddenCount;

        /// <summary>
        /// The count of entities removed.
        /// </summary>
        public int RemovedCount => _TypeRemoved.Count;

        /// <summary>
        /// The count of entities hidden.
        /// </summary>
        public int HiddenCount => _TypeHidden.Count;

        /// <summary>
        /// The count of entities filtered.
        /// </summary>
        public int FilteredCount => _TypeFiltered.Count;

        /// <summary>
        /// The count of entities loaded.
        /// </summary>
        public int LoadedCount => _TypeLoaded.Count;

        /// <summary>
        /// Determines the last process action processing invoked at the time of any merge/update processing.
        /// </summary>
        private ClientProcessType Process { get; set; } = ClientProcessType.None;

        /// <summary>
        /// Determines whether a attribute merge/update is currently.
        /// </summary>
        private bool IsAttributeChanged { get; set; }

        /// <summary>
        /// The types updated since the last time the entity types to update was retrieved.
        /// </summary>
        private EntityTypeFlag _UpdateTypes { get; set; }

        /// <summary>
        /// The entities updated since the last time the ids to update was retrieved.
        /// This is only maintained if there is a register.
        /// </summary>
        private HashSet<EntityId> _UpdateIds { get; set; }

        /// <summary>
        /// A map containing each entity, keyed by type, id and wrapping the respective entity class as a client action.
        /// </summary>
        private Dictionary<EntityType, Dictionary<EntityId, ClientActionResult>> _Map { get; } = new();

        /// <summary>
        /// A model containing each entity's parent-children relationship.
        /// </summary>
        private ClientCacheHierarchy _Hierarchy { get; } = new();

        /// <summary>
        /// A model tracking each entity type contained in the cache.
        /// </summary>
        private ClientCacheTypeEntityCount _TypeContained { get; } = new();

        /// <summary>
        /// A model tracking each entity type removed from the cache.
        /// </summary>
        private ClientCacheTypeEntityCount _TypeRemoved { get; } = new();

        /// <summary>
        /// A model tracking each entity type hidden.
        /// </summary>
        private ClientCacheTypeEntityIdSet _TypeHidden { get; } = new();

        /// <summary>
        /// A model tracking each entity type filtered.
        /// </summary>
        private ClientCacheTypeEntityIdSet _TypeFiltered { get; } = new();

        /// <summary>
        /// A model tracking each entity type loaded.
        /// </summary>
        private ClientCacheTypeEntityIdSet _TypeLoaded { get; } = new();

        /// <summary>
        /// A model tracking which entities use each attribute type and value.
        /// </summary>
        private ClientCacheEntityIdEntityIdSet _AttributeUsage { get; } = new();

        /// <summary>
        /// The set of changed attribute type entity ids that occurred during merge/update processing.
        /// </summary>
        private HashSet<Guid> AttributeTypesChanged { get; } = new();

        /// <summary>
        /// The set of changed attribute value entity ids that occurred during merge/update processing.
        /// </summary>
        private HashSet<Guid> AttributeValuesChanged { get; } = new();

        /// <summary>
        /// The set of changed athlete entity ids that occurred during merge/update processing.
        /// </summary>
        private HashSet<Guid> AthletesChanged { get; } = new();

        /// <summary>
        /// The set of changed recording entity ids that occurred during merge/update processing.
        /// </summary>
        private HashSet<Guid> RecordingsChanged { get; } = new();

        /// <summary>
        /// The set of removed test entity ids that occurred during merge/update processing.
        /// </summary>
        private HashSet<Guid> TestsRemoved { get; } = new();
        #endregion

        #region Access
        /// <summary>
        /// Entity Access implementation.
        /// </summary>
        private class _CacheAccess : IEntityAccess
        {
            private ClientCache _Cache { get; }

            public EntitySourceType SourceType { get; }

            public Locker Locker { get; }

            public _CacheAccess(EntitySourceType sourceType, Locker locker, ClientCache cache)
            {
                SourceType = sourceType;
                // Without a supplied locker, the access has its own. It then only serialises
                // callers that go through this access, not direct users of the cache.
                Locker = locker ?? new Locker("CacheAccess");
                _Cache = cache;
            }

            public IEntity GetEntity(EntityId entityId, EntityPart copy = EntityPart.None, RegisterType register = RegisterType.No)
            {
                using (Locker.Lock())
                {
                    var action = _Cache.GetAction(entityId);
                    // With no copy part requested, the cached instance itself is returned.
                    // Otherwise a copy of the requested part is returned. Only copies are
                    // registered, so the cached instance is never handed to the register.
                    var entity = action == null ? null : copy == EntityPart.None ? action.Value : action.Value?.CopyEntity(copy);
                    if (copy != EntityPart.None && register != RegisterType.No && _Cache.Register != null)
                        _Cache.Register.RegisterEntity(entity, register);
                    return entity;
                }
            }

            public bool IsHidden(EntityId entityId)
            {
                using (Locker.Lock())
                    return _Cache.IsHidden(entityId);
            }

            public override string ToString() => $"{SourceType} Cache Access - {_Cache} - {(Locker == null ? "Without" : "With")} Locker";
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientCache(EntitySourceType sourceType, Locker locker, IClientRegister register, IShowAttributes showAttributes, ClientCacheIdMap idMap = null)
        {
            // Access is created first, because entities added later receive this object through
            // SetAccess.
            Access = new _CacheAccess(sourceType, locker, this);
            Name = sourceType.ToValueString();
            Register = register;
            ShowAttributes = showAttributes;
            IdMap = idMap;
            IsMaster = sourceType == EntitySourceType.Master;

            // TracePre reads the counts, and the models they use are already initialised by their
            // field initialisers.
            Trace.TraceVerbose($"{TracePre} Created");
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void Dispose()
        {
            // Dispose empties the cache and resets all state. The object stays usable afterwards,
            // and trace output still works.
            _Map.Clear();
            _Hierarchy.Clear();
            _TypeContained.Clear();
            _TypeRemoved.Clear();
            _TypeHidden.Clear();
            _TypeFiltered.Clear();
            _TypeLoaded.Clear();
            _AttributeUsage.Clear();

            _UpdateTypes = EntityTypeFlag.None;
            // Null, not an empty set, so GetUpdateIds reports no changes until the next update.
            _UpdateIds = null;

            Process = ClientProcessType.None;
            IsAttributeChanged = false;
            AttributeTypesChanged.Clear();
            AttributeValuesChanged.Clear();
            AthletesChanged.Clear();
            RecordingsChanged.Clear();
            TestsRemoved.Clear();

            Trace.TraceVerbose($"{TracePre} Disposed");
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get the given entity's client action, if any.
        /// </summary>
        public ClientActionResult GetAction(EntityId entityId)
        {
            if (entityId == null)
                return null;
            var typeMap = _GetMap(entityId.Entity);
            if (typeMap == null)
                return null;
            return typeMap.FindValue(entityId);
        }

        /// <summary>
        /// Get the given type's client actions.
        /// </summary>
        public IEnumerable<ClientActionResult> GetActions(EntityType entity)
        {
            return _GetMap(entity)?.Values ?? Enumerable.Empty<ClientActionResult>();
        }

        /// <summary>
        /// Get the given type's client entity ids.
        /// </summary>
        public IEnumerable<EntityId> GetIds(EntityType entity)
        {
            return _GetMap(entity)?.Keys ?? Enumerable.Empty<EntityId>();
        }

        /// <summary>
        /// Gets the given entity, if any.
        /// </summary>
        public IEntity GetEntity(EntityId entityId)
        {
            return GetAction(entityId)?.Value;
        }

        /// <summary>
        /// Gets the given entity, if any and not hidden.
        /// </summary>
        public IEntity GetVisibleEntity(EntityId entityId)
        {
            var action = GetAction(entityId);
            // Hidden status comes from the hidden set only, not from the action's own flag. The
            // two agree only after _updateHidden or _addHidden has run.
            if (action == null || IsHidden(entityId))
                return null;
            return action.Value;
        }

        /// <summary>
        /// Determine whether the given entity, if any, exists.
        /// </summary>
        public bool GetEntityExists(EntityId entityId)
        {
            var action = GetAction(entityId);
            // Exists means present and not marked as removed. Hidden entities count as existing.
            return action != null && !action.IsRemoved;
        }

        /// <summary>
        /// Gets the given type and id entity as a class, if any.
        /// </summary>
        public T GetRecord<T>(EntityId entityId) where T : class, IEntity
        {
            return GetAction(entityId)?.Value as T;
        }

        /// <summary>
        /// Gets the given type and id entity as a class, if any and not hidden.
        /// </summary>
        public T GetVisibleRecord<T>(EntityId entityId) where T : class, IEntity
        {
            var action = GetAction(entityId);
            if (action == null || IsHidden(entityId))
                return null;
            return action.Value as T;
        }

        /// <summary>
        /// Gets the given type and id entity as a class, if any.
        /// </summary>
        public T GetRecord<T>(EntityType entity, Guid id) where T : class, IEntity
        {
            return GetAction(EntityId.FromValue(entity, id))?.Value as T;
        }

        /// <summary>
        /// Gets the given type and id entity as a class, if any and not hidden.
        /// </summary>
        public T GetVisibleRecord<T>(EntityType entity, Guid id) where T : class, IEntity
        {
            var action = GetAction(EntityId.FromValue(entity, id));
            // The action's id is checked rather than the constructed one. Both refer to the same
            // type and guid.
            if (action == null || IsHidden(action.EntityId))
                return null;
            return action.Value as T;
        }

        /// <summary>
        /// Gets the given entity ids as enumerable.
        /// </summary>
        public IEnumerable<T> GetRecords<T>(IEnumerable<EntityId> entityIds) where T : class, IEntity
        {
            // Ids that are missing, or whose entity is not of type T, are dropped silently, so the
            // result can be shorter than the input.
            return entityIds?.Select(entityId => GetRecord<T>(entityId)).Where(record => record != null) ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Gets the given visible entity ids as enumerable.
        /// </summary>
        public IEnumerable<T> GetVisibleRecords<T>(IEnumerable<EntityId> entityIds) where T : class, IEntity
        {
            return entityIds?.Select(entityId => GetVisibleRecord<T>(entityId)).Where(record => record != null) ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Get all client actions in this cache, each including their entity and any embedded actions.
        /// </summary>
        public IEnumerable<ClientActionResult> GetActions(EntityTypeFlag entities = EntityTypeFlags.AllData) => entities
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            .ToTypeList().SelectMany(entity => GetActions(entity));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation

        /// <summary>
        /// Gets all of the entities for the given type from the client cache.
        /// If the type is invalid then an empty list of entities is returned..
        /// </summary>
        public IEnumerable<T> GetValues<T>(EntityType entity) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return _GetMap(entity)?.Values.Select(a => a.Value as T).Where(e => e != null) ?? Enumerable.Empty<T>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all of the visible entities for the given type from the client cache.
        /// If the type is invalid then an empty list of entities is returned..
        /// </summary>
        public IEnumerable<T> GetVisibleValues<T>(EntityType entity) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return _GetMap(entity)?.Values.Select(a => a.Value as T).Where(e => e != null && !IsHidden(e.EntityId)) ?? Enumerable.Empty<T>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the parent's child client entities, if any.
        /// </summary>
        public IEnumerable<ClientActionResult> GetChildActions(EntityId parentId)
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // Children come from the hierarchy. A child id whose entity is no longer in the map is
            // skipped rather than returned as null.
            return _Hierarchy.GetChildIds(parentId)?
                .Select(childId => GetAction(childId))
                    .Where(action => action != null) ?? Enumerable.Empty<ClientActionResult>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the parent's child client entities of the given type, if any.
        /// </summary>
        public IEnumerable<ClientActionResult> GetChildActions(EntityId parentId, EntityType childType)
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return _Hierarchy.GetChildIds(parentId, childType)?
                .Select(childId => GetAction(childId))
                    .Where(action => action != null) ?? Enumerable.Empty<ClientActionResult>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the parent's child entities as a class of the given type, if any.
        /// </summary>
        public IEnumerable<T> GetChildRecords<T>(EntityId parentId, EntityType childType) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return _Hierarchy.GetChildIds(parentId, childType)?
                .Select(childId => GetRecord<T>(childId))
                    .Where(record => record != null) ?? Enumerable.Empty<T>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the parent's visible child entities as a class of the given type, if any.
        /// </summary>
        public IEnumerable<T> GetVisibleChildRecords<T>(EntityId parentId, EntityType childType) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return _Hierarchy.GetChildIds(parentId, childType)?
                .Select(childId => GetVisibleRecord<T>(childId))
                    .Where(record => record != null) ?? Enumerable.Empty<T>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the parents' child entities as a class of the given type, if any.
        /// </summary>
        public IEnumerable<T> GetChildRecords<T>(IEnumerable<EntityId> parentIds, EntityType childType) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return _Hierarchy.GetChildIds(parentIds, childType)?
                .Select(childId => GetRecord<T>(childId))
                    .Where(record => record != null) ?? Enumerable.Empty<T>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the parents' visible child entities as a class of the given type, if any.
        /// </summary>
        public IEnumerable<T> GetVisibleChildRecords<T>(IEnumerable<EntityId> parentIds, EntityType childType) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return _Hierarchy.GetChildIds(parentIds, childType)?
                .Select(childId => GetVisibleRecord<T>(childId))
                    .Where(record => record != null) ?? Enumerable.Empty<T>();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Finds the client actions of the given type that match the given condition from the client cache.
        /// </summary>
        public IEnumerable<ClientActionResult> FindActions(EntityType entity, Func<ClientActionResult, bool> test)
        {
            return GetActions(entity).Where(a => test(a));
        }

        /// <summary>
        /// Finds the first of the given type of entities that matches the given condition from the client cache.
        /// If the type is invalid then a default value is returned.
        /// </summary>
        public T FindVisibleRecord<T>(EntityType entity, Func<T, bool> test) where T : class, IEntity
        {
            return FindVisibleRecords(entity, test).FirstOrDefault();
        }

        /// <summary>
        /// Finds the entities of the given type that match the given condition from the client cache.
        /// If the type is invalid then an empty list is returned.
        /// </summary>
        public IEnumerable<T> FindRecords<T>(EntityType entity, Func<T, bool> test) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetValues<T>(entity).Where(e => test(e));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Finds the visible entities of the given type that match the given condition from the client cache.
        /// If the type is invalid then an empty list is returned.
        /// </summary>
        public IEnumerable<T> FindVisibleRecords<T>(EntityType entity, Func<T, bool> test) where T : class, IEntity
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // The test runs before the hidden check, so the predicate also sees hidden records.
            return GetValues<T>(entity).Where(e => test(e) && !IsHidden(e.EntityId));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all of the athletes from the client cache.
        /// If the cache is empty then an empty list of entities is returned..
        /// </summary>
        public IEnumerable<Athlete> GetAthletes()
        {
            return GetValues<Athlete>(EntityType.Athlete);
        }

        /// <summary>
        /// Gets all of the visible athletes from the client cache.
        /// If the cache is empty then an empty list of entities is returned.
        /// </summary>
        public IEnumerable<Athlete> GetVisibleAthletes()
        {
            return GetVisibleValues<Athlete>(EntityType.Athlete);
        }

        /// <summary>
        /// Gets all of the visible athlete media from the client cache.
        /// If the cache is empty then an empty list of entities is returned.
        /// </summary>
        public IEnumerable<AthleteMedia> GetVisibleAthleteMedia()
        {
            return GetVisibleValues<AthleteMedia>(EntityType.AthleteMedia);
        }

        /// <summary>
        /// Gets all the athlete media for the given athlete from the client cache if any match the given photo flag (if supplied).
        /// If the athlete id is empty or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<AthleteMedia> GetAthleteMediaByAthleteId(Guid athleteId, bool? photos = null)
        {
            if (athleteId == Guid.Empty)
                return Enumerable.Empty<AthleteMedia>();
            var results = GetChildRecords<AthleteMedia>(EntityId.FromValue(EntityType.Athlete, athleteId), EntityType.AthleteMedia);
            if (photos == null)
                return results;
            // photos true keeps photos only. false keeps only non-photo media.
            return results.Where(e => photos.Value ? e.IsPhoto : !e.IsPhoto);
        }

        /// <summary>
        /// Gets an athlete media photo for the given athlete from the client cache.
        /// If the athlete id is empty or there is no photo then null is returned.
        /// </summary>
        public AthleteMedia GetAthleteMediaPhoto(Guid athleteId)
        {
            // If an athlete has several photos, the first one the hierarchy yields is used. That
            // order is not defined here.
            return GetAthleteMediaByAthleteId(athleteId, true).FirstOrDefault();
        }

        /// <summary>
        /// Gets an athlete media photo action for the given athlete from the client cache.
        /// If the athlete id is empty or there is no photo then null is returned.
        /// </summary>
        public ClientActionResult GetAthleteMediaPhotoAction(Guid athleteId)
        {
            var ed = GetAthleteMediaPhoto(athleteId);
            if (ed != null)
                return GetAction(ed.EntityId);
            return null;
        }

        /// <summary>
        /// Gets all of the attribute types from the client cache.
        /// If the cache is empty then an empty list of entities is returned..
        /// </summary>
        public IEnumerable<AttributeType> GetAttributeTypes()
        {
            return GetValues<AttributeType>(EntityType.AttributeType);
        }

        /// <summary>
        /// Gets all of the visible attribute types from the client cache.
        /// If the cache is empty then an empty list of entities is returned..
        /// </summary>
        public IEnumerable<AttributeType> GetVisibleAttributeTypes()
        {
            return GetVisibleValues<AttributeType>(EntityType.AttributeType);
        }

        /// <summary>
        /// Gets all of the visible attribute types from the client cache by the given scope and whether to filter unused types.
        /// If the cache is empty then an empty list of entities is returned.
        /// </summary>
        public IEnumerable<AttributeType> GetVisibleAttributeTypesByScope(AttributeScope scope, bool isFilterUnused)
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // Attribute types are filtered by scope and by the hidden set only. Visibility is not
            // inherited from any parent here.
            var visible = GetAttributeTypes().Where(e => e.Scope == scope && !IsHidden(e.EntityId));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            if (!isFilterUnused)
                return visible;
            // With filtering on, only types that some non-hidden entity carries are kept, as
            // counted by _AttributeUsage.
            return visible.Where(at => IsAttributeTypeUsed(at?.EntityId));
        }

        /// <summary>
        /// Gets all of the visible attribute values from the client cache.
        /// If the cache is empty then an empty list of entities is returned.
        /// </summary>
        public IEnumerable<AttributeValue> GetVisibleAttributeValues()
        {
            return GetVisibleValues<AttributeValue>(EntityType.AttributeValue);
        }

        /// <summary>
        /// Gets all attribute value client actions for the given type id from the client cache.
        /// If the type id is empty or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<ClientActionResult> GetAttributeValueActionsByTypeId(Guid typeId)
        {
            if (typeId == Guid.Empty)
                return Enumerable.Empty<ClientActionResult>();
            return GetChildActions(EntityId.FromValue(EntityType.AttributeType, typeId), EntityType.AttributeValue);
        }

        /// <summary>
        /// Gets all attribute values for the given type id from the client cache.
        /// If the type id is empty or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<AttributeValue> GetAttributeValuesByTypeId(Guid typeId)
        {
            if (typeId == Guid.Empty)
                return Enumerable.Empty<AttributeValue>();
            return GetChildRecords<AttributeValue>(EntityId.FromValue(EntityType.AttributeType, typeId), EntityType.AttributeValue);
        }

        /// <summary>
        /// Gets the visible attribute values for the given type id from the client cache.
        /// If the type id is empty or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<AttributeValue> GetVisibleAttributeValuesByTypeId(Guid typeId, bool isFilterUnused)
        {
            if (typeId == Guid.Empty)
                return Enumerable.Empty<AttributeValue>();
            var values = GetVisibleChildRecords<AttributeValue>(EntityId.FromValue(EntityType.AttributeType, typeId), EntityType.AttributeValue);
            if (!isFilterUnused)
                return values;
            return values.Where(av => IsAttributeValueUsed(av?.EntityId));
        }


        /// <summary>
        /// Gets the attribute value name (or id converted to a string) for the given attribute value id, if any
        /// </summary>
        internal string GetAttributeValueName(Guid attributeValueId)
        {
            var value = GetRecord<AttributeValue>(EntityType.AttributeValue, attributeValueId);
            var fullName = value?.FullName;
            // When the value is missing or its name is blank, the guid text is shown instead, so
            // the caller always gets a non-empty label.
            return fullName.IsEmptyOrWhiteSpace() ? attributeValueId.ToString() : fullName;
        }

        /// <summary>
        /// Creates a lax attribute for the given attribute value id, if any.
        /// </summary>
        internal Model.Attribute CreateAttribute(Guid attributeValueId)
        {
            var value = GetRecord<AttributeValue>(EntityType.AttributeValue, attributeValueId);
            if (value == null)
                return null;
            // An attribute is only created when both the value and the type it names are cached.
            // Otherwise the result is null, and GetAttributes leaves it out.
            var type = GetRecord<AttributeType>(EntityType.AttributeType, value.TypeId);
            if (type == null)
                return null;
            return new Model.Attribute(type, value);
        }

        /// <summary>
        /// Gets all of the visible recordings from the client cache.
        /// If the cache is empty then an empty list of entities is returned.
        /// </summary>
        public IEnumerable<Recording> GetVisibleRecordings()
        {
            return GetVisibleValues<Recording>(EntityType.Recording);
        }

        /// <summary>
        /// Gets all of the visible recordings for the given recording ids.
        /// Returns an empty list of recordings if no recording ids or not any active.
        /// </summary>
        public IEnumerable<Recording> GetVisibleRecordingsByIds(IEnumerable<Guid> recordingIds)
        {
            // Any() on a lazy sequence enumerates it once here, and once more when the result is
            // read.
            if (recordingIds == null || !recordingIds.Any())
                return Enumerable.Empty<Recording>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetVisibleRecords<Recording>(recordingIds.Select(recordingId => EntityId.FromValue(EntityType.Recording, recordingId)));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all the recordings for the given athlete from the client cache.
        /// If the athlete id is invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Recording> GetRecordingsByAthleteId(Guid athleteId)
        {
            if (athleteId == Guid.Empty)
                return Enumerable.Empty<Recording>();
            var id = EntityId.FromValue(EntityType.Athlete, athleteId);
            return GetChildRecords<Recording>(id, EntityType.Recording);
        }

        /// <summary>
        /// Gets all the visible recordings for the given athlete from the client cache.
        /// If the athlete id is invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Recording> GetVisibleRecordingsByAthleteId(Guid athleteId)
        {
            if (athleteId == Guid.Empty)
                return Enumerable.Empty<Recording>();
            var id = EntityId.FromValue(EntityType.Athlete, athleteId);
            return GetVisibleChildRecords<Recording>(id, EntityType.Recording);
        }

        /// <summary>
        /// Gets the most recently dated visible recording for the given athlete from the client cache.
        /// If the athlete id is invalid or there are not any then null is returned.
        /// </summary>
        public Recording GetLastVisibleRecordingByAthleteId(Guid athleteId)
        {
            if (athleteId == Guid.Empty)
                return null;
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // If two recordings share the latest date, either one may be returned.
            return GetVisibleRecordingsByAthleteId(athleteId).OrderByDescending(e => e.Recorded).FirstOrDefault();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all the recordings for the given athletes from the client cache.
        /// If the athlete ids are invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Recording> GetRecordingsByAthleteIds(IEnumerable<Guid> athleteIds)
        {
            if (athleteIds == null || !athleteIds.Any())
                return Enumerable.Empty<Recording>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetChildRecords<Recording>(athleteIds.Select(athleteId => EntityId.FromValue(EntityType.Athlete, athleteId)), EntityType.Recording);
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all of the tests from the client cache.
        /// If the cache is empty then an empty list of entities is returned..
        /// </summary>
        public IEnumerable<Jump> GetTests()
        {
            return GetValues<Jump>(EntityType.Test);
        }

        /// <summary>
        /// Gets all of the visible tests from the client cache.
        /// If the cache is empty then an empty list of entities is returned..
        /// </summary>
        public IEnumerable<Jump> GetVisibleTests()
        {
            return GetVisibleValues<Jump>(EntityType.Test);
        }

        /// <summary>
        /// Gets all of the visible tests for the given jump ids.
        /// Returns an empty list of tests if there are no recording ids or they are not active.
        /// </summary>
        public IEnumerable<Jump> GetVisibleTestsByIds(IEnumerable<Guid> jumpIds)
        {
            if (jumpIds == null || !jumpIds.Any())
                return Enumerable.Empty<Jump>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetVisibleRecords<Jump>(jumpIds.Select(jumpId => EntityId.FromValue(EntityType.Test, jumpId)));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all the tests for the given athlete from the client cache.
        /// If the athlete id is empty or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Jump> GetTestsByAthleteId(Guid athleteId)
        {
            if (athleteId == Guid.Empty)
                return Enumerable.Empty<Jump>();
            var id = EntityId.FromValue(EntityType.Athlete, athleteId);
            return GetChildRecords<Jump>(id, EntityType.Test);
        }

        /// <summary>
        /// Gets all the visible tests for the given athlete from the client cache.
        /// If the athlete id is empty or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Jump> GetVisibleTestsByAthleteId(Guid athleteId)
        {
            if (athleteId == Guid.Empty)
                return Enumerable.Empty<Jump>();
            var id = EntityId.FromValue(EntityType.Athlete, athleteId);
            return GetVisibleChildRecords<Jump>(id, EntityType.Test);
        }

        /// <summary>
        /// Counts the number of tests for the given athlete and jump type from the client cache if the given date's recording matches.
        /// If the athlete id is empty or there are not any (or not the date) then 0 is returned.
        /// </summary>
        public int CountVisibleMatchingTests(Guid athleteId, DateTime recordingDate, string jumpTypeId)
        {
            if (athleteId == Guid.Empty || jumpTypeId.IsEmptyOrWhiteSpace())
                return 0;

            // A test counts only when its jump type matches exactly, its recording is cached and
            // visible, and the recording date equals the given value exactly, including the time
            // part.
            return GetVisibleTestsByAthleteId(athleteId).Where(e =>
            {
                if (e.JumpTypeId != jumpTypeId)
                    return false;

                if (e.Recording == null)
                    return false;

                var recording = GetVisibleRecord<Recording>(e.Recording.EntityId);
                if (recording == null || recording.Recorded != recordingDate)
                    return false;

                return true;
            }).Count();
        }

        /// <summary>
        /// Gets the latest dated visible test for the given athlete from the client cache.
        /// If the athlete id is empty or there are not any then null is returned.
        /// </summary>
        public Jump GetLastVisibleTestByAthleteId(Guid athleteId)
        {
            if (athleteId == Guid.Empty)
                return null;

#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetVisibleTestsByAthleteId(athleteId).OrderByDescending(e => e.Metadata.DateOfRecording).FirstOrDefault();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Determines whether the given test is in a athlete hash set.
        /// </summary>
        /// <param name="jump">The test to test against the set.</param>
        /// <param name="athleteIds">The hash set of athlete ids.</param>
        /// <returns>Whether the test is in the hash set.</returns>
        public static bool FilterTestByAthleteIds(Jump jump, HashSet<Guid> athleteIds)
        {
            // An empty set matches nothing, not everything.
            if (jump == null || athleteIds == null || !athleteIds.Any())
                return false;

            return jump.Athlete != null && athleteIds.Contains(jump.Athlete.Id);
        }

        /// <summary>
        /// Gets all the tests in the given athlete hash set from the client cache.
        /// If the athlete ids are invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Jump> GetTestsByAthleteIds(IEnumerable<Guid> athleteIds)
        {
            if (athleteIds == null || !athleteIds.Any())
                return Enumerable.Empty<Jump>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetChildRecords<Jump>(athleteIds.Select(athleteId => EntityId.FromValue(EntityType.Athlete, athleteId)), EntityType.Test);
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all the tests in the given athlete hash set from the client cache.
        /// If the athlete ids are invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Jump> GetVisibleTestsByAthleteIds(IEnumerable<Guid> athleteIds)
        {
            if (athleteIds == null || !athleteIds.Any())
                return Enumerable.Empty<Jump>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetVisibleChildRecords<Jump>(athleteIds.Select(athleteId => EntityId.FromValue(EntityType.Athlete, athleteId)), EntityType.Test);
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all the test recordings in the given athlete hash set from the client cache.
        /// If the athlete ids are invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<JumpRecording> GetVisibleTestRecordingsByAthleteIds(IEnumerable<Guid> athleteIds)
        {
            if (athleteIds == null || !athleteIds.Any())
                return Enumerable.Empty<JumpRecording>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetVisibleTestsByAthleteIds(athleteIds).Select(e =>
            {
                if (e.Recording == null)
                    return null;
                var recording = GetVisibleRecord<Recording>(e.Recording.EntityId);
                if (recording == null)
                    return null;
                return new JumpRecording(e, recording);
            }).Where(jr => jr != null);
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all the test recordings for the given test ids from the client cache.
        /// If the test ids are invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<JumpRecording> GetVisibleTestRecordingsByJumpIds(IEnumerable<Guid> jumpIds)
        {
            if (jumpIds == null || !jumpIds.Any())
                return Enumerable.Empty<JumpRecording>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetVisibleTestsByIds(jumpIds).Select(e =>
            {
                if (e.Recording == null)
                    return null;
                var recording = GetVisibleRecord<Recording>(e.Recording.EntityId);
                if (recording == null)
                    return null;
                return new JumpRecording(e, recording);
            }).Where(jr => jr != null);
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the test recordings for the given test id from the client cache, if any.
        /// </summary>
        public JumpRecording GetVisibleTestRecordingByJumpId(EntityId jumpId)
        {
            var jump = GetVisibleRecord<Jump>(jumpId);
            if (jump == null || jump.Recording == null)
                return null;
            var recording = GetVisibleRecord<Recording>(jump.Recording.EntityId);
            if (recording == null)
                return null;
            return new JumpRecording(jump, recording);
        }

        /// <summary>
        /// Gets all the tests for the given recording from the client cache.
        /// If the recording id is empty or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Jump> GetTestsByRecordingId(Guid recordingId)
        {
            if (recordingId == Guid.Empty)
                return Enumerable.Empty<Jump>();
            var id = EntityId.FromValue(EntityType.Recording, recordingId);
            return GetChildRecords<Jump>(id, EntityType.Test);
        }

        /// <summary>
        /// Gets all the tests in the given recording ids from the client cache.
        /// If the athlete ids are invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Jump> GetTestsByRecordingIds(IEnumerable<Guid> recordingIds)
        {
            if (recordingIds == null || !recordingIds.Any())
                return Enumerable.Empty<Jump>();
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return GetChildRecords<Jump>(recordingIds.Select(recordingId => EntityId.FromValue(EntityType.Recording, recordingId)), EntityType.Test);
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets all the trials for the given test from the client cache.
        /// If the test id is invalid or there are not any then an empty list is returned.
        /// </summary>
        public IEnumerable<Trial> GetTrialsByTestId(Guid testId)
        {
            if (testId == Guid.Empty)
                return Enumerable.Empty<Trial>();
            var id = EntityId.FromValue(EntityType.Test, testId);
            return GetChildRecords<Trial>(id, EntityType.Trial);
        }

        /// <summary>
        /// Find all hidden entities from the cache.
        /// </summary>
        public IEnumerable<IEntity> FindHidden()
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // This uses the action's own hidden flag, so entities hidden only through a parent are
            // not returned.
            return GetActions(EntityTypeFlags.AllData)
                .Where(a => a?.Value != null && a.IsHidden)
                .Select(a => a.Value);
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Gets the total count for the given entity.
        /// </summary>
        public int GetTotalCount(EntityType entity)
        {
            // Total is contained plus removed. Filtered entities are not included, because a
            // permission filter does not increase the removed count.
            return GetContainedCount(entity) + GetRemovedCount(entity);
        }

        /// <summary>
        /// Gets the contained count for the given entity.
        /// </summary>
        public int GetContainedCount(EntityType entity)
        {
            return _TypeContained.GetCount(entity);
        }

        /// <summary>
        /// Gets the updated count for the given entity.
        /// </summary>
        public int GetUpdatedCount(EntityType entity)
        {
            // For example, 10 contained athletes with 3 hidden gives 7 updated.
            return GetContainedCount(entity) - GetHiddenCount(entity);
        }

        /// <summary>
        /// Gets the removed count for the given entity.
        /// </summary>
        public int GetRemovedCount(EntityType entity)
        {
            return _TypeRemoved.GetCount(entity);
        }

        /// <summary>
        /// Gets the hidden count for the given entity.
        /// </summary>
        public int GetHiddenCount(EntityType entity)
        {
            return _TypeHidden.GetCount(entity);
        }

        /// <summary>
        /// Gets the filtered count for the given entity.
        /// </summary>
        public int GetFilteredCount(EntityType entity)
        {
            return _TypeFiltered.GetCount(entity);
        }

        /// <summary>
        /// Gets the loaded count for the given entity.
        /// </summary>
        public int GetLoadedCount(EntityType entity)
        {
            return _TypeLoaded.GetCount(entity);
        }

        /// <summary>
        /// Gets the loaded ids for the given entity.
        /// </summary>
        public IEnumerable<EntityId> GetLoadedIds(EntityType entity)
        {
            return _TypeLoaded.GetValues(entity);
        }

        /// <summary>
        /// Get the action's parent owner action.
        /// </summary>
        public IEnumerable<ClientActionResult> GetDependantOwnerActions(ClientActionBase action, Func<EntityId, IClientTranslate, EntityId> translateId = null)
        {
            // Returns null, not an empty list, when there are no parents. Callers must check for
            // null.
            if (action?.Value == null)
                return null;

            // Always add the owner
            var ownerId = action.Value.Owner?.EntityId;
            // The translator maps ids across sources. An owner and a linked recording are marked
            // with different translate kinds.
            if (translateId != null && ownerId != null)
                ownerId = translateId(ownerId, new ClientTranslateOwner(action.Context));
            var owner = GetAction(ownerId);

            // Add any second parent
            if (action.Value is Jump test)
            {
                var recordingId = test.Recording?.EntityId;
                if (translateId != null && recordingId != null)
                    recordingId = translateId(recordingId, new ClientTranslateLink(action.Context));
                // A test has up to two parents: its recording and its owner. The recording comes
                // first in the list. Only parents that are in the cache are returned.
                if (GetAction(recordingId) is { } recording)
                {
                    if (owner != null)
                        return new List<ClientActionResult> { recording, owner };
                    return new List<ClientActionResult> { recording };
                }
            }
            if (owner != null)
                return new List<ClientActionResult> { owner };
            return null;
        }

        /// <summary>
        /// Recursive get the given action and any actions that rely on it and any above.
        /// </summary>
        public IEnumerable<ClientActionResult> GetDependantActions(ClientActionBase action, Func<EntityId, IClientTranslate, EntityId> translateParentId, bool isIncludeSelf = true)
        {
            var list = new List<ClientActionResult>();
            if (isIncludeSelf)
            {
                var self = GetAction(action.EntityId);
                if (self != null)
                    list.Add(self);
            }
            // A breadth-first walk over all ancestors. Only the starting action's parents are
            // translated. Later levels use their own ids as they are.
            var queue = GetDependantOwnerActions(action, translateParentId)?.ToQueue();
            while (queue != null && queue.Count > 0)
            {
                var current = queue.Dequeue();
                // An ancestor reached by two paths, such as an athlete reached through both a test
                // and its recording, is listed once.
                list.AddDistinct(current);
                // Parents already waiting in the queue are not added again. Parents already
                // visited are removed by AddDistinct.
                if (GetDependantOwnerActions(current)?.Where(a => !queue.Contains(a)) is { } found)
                {
                    foreach (var a in found)
                        queue.Enqueue(a);
                }
            }
            return list;
        }

        /// <summary>
        /// Recursive get the action for the given entity and any parent actions that rely on it and any above, if any.
        /// </summary>
        public IEnumerable<ClientActionResult> GetDependantParentActions(EntityId entityId)
        {
            if (entityId == null)
                return null;
            if (GetAction(entityId) is not { } action)
                return null;
            return GetDependantActions(action, null, false);
        }

        /// <summary>
        /// Gets the non-deleted actions updated or added - with their changed value, if any.
        /// </summary>
        internal IEnumerable<Tuple<ClientActionResult, ClientActionResult>> GetChanges(IEnumerable<ClientActionResult> actions)
        {
            if (actions == null)
                return null;

            return actions
                .Where(action =>
                {
                    var entityId = action?.EntityId;
                    if (entityId == null)
                        return false;

                    var descendant = GetAction(entityId);
                    // A removal is a change only if the cache still holds a live copy. An add or
                    // modify is a change if the cache lacks the entity or holds a different tag.
                    // Matching tags mean the cache already has this version.
                    if (action.IsRemoved)
                    {
                        if (descendant != null && !descendant.IsRemoved)
                            return true;
                    }
                    else if (action.Update == UpdateType.Created || action.Update.IsModified())
                    {
                        if (descendant == null || descendant.Tag != action.Tag)
                            return true;
                    }

                    return false;
                })
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
                .Select(action => Tuple.Create(action, GetAction(action.EntityId)));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }
        #endregion

        #region Update
        /// <summary>
        /// Add to the updated ids.
        /// </summary>
        private void _AddUpdateId(EntityId entityId)
        {
            // Load processes do not record updates, because nothing has been shown yet. Types are
            // always collected. Ids are collected only when a register exists to use them.
            if (Process.IsLoad() || entityId == null)
                return;
            _UpdateTypes |= entityId.Entity.ToFlag();
            if (IsRegister)
            {
                if (_UpdateIds == null)
                    _UpdateIds = new HashSet<EntityId>();
#pragma warning disable HeapAnalyzerInvocationInLoopHint // Invocation in Loop
                _UpdateIds.Add(entityId);
#pragma warning restore HeapAnalyzerInvocationInLoopHint // Invocation in Loop
            }
        }

        /// <summary>
        /// Determines the types updated since the last time the entity types to update was retrieved.
        /// </summary>
        public EntityTypeFlag GetUpdateTypes()
        {
            // Reading the types resets them, so each change is reported to one caller only.
            var types = _UpdateTypes;
            _UpdateTypes = EntityTypeFlag.None;
            return types;
        }

        /// <summary>
        /// Determines the ids updated since the last time the entity ids to update was retrieved.
        /// </summary>
        public HashSet<EntityId> GetUpdateIds()
        {
            // The set is handed over and replaced with null. The caller owns the returned set, and
            // the next change starts a new one. Null means nothing changed since the last read.
            var ids = _UpdateIds;
            if (ids == null)
                return null;
            _UpdateIds = null;
            return ids;
        }

        /// <summary>
        /// Process the list.
        /// </summary>
        public void ProcessActions(IEnumerable<ClientActionResult> list, IProgressUpdater updater, ClientProcessType process, Tuple<Func<ClientActionResult, bool>, Action> runOnce = null)
        {
            // The previous process is restored through the dispose action even if handling throws.
            // This lets nested or re-entrant calls keep their own process type.
            var oldProcess = Process;
            Process = process;
            using (new DisposeAction(() => Process = oldProcess))
            {
                HandleActions(list, runOnce);
                // Linking and post processing run only for link-type processes. Other processes
                // only update containment, and they leave IsProcessed unset so the actions can be
                // linked later.
                if (!Process.IsLink())
                    return;

                // A master cache only links trials temporarily. It does not run full linkage,
                // which would collect athletes, recordings and attributes.
                if (IsMaster)
                    LinkMasterActions(list);
                else
                    LinkActions(list);
                // Post processing runs after all actions in the list are linked, so recordings and
                // athletes are refreshed once per batch, not once per action.
                PostProcess(updater);

                // Actions are flagged as processed only after post processing. A later
                // HandleAction or LinkAction call will then skip them.
                list?.ForEach(item => item.IsProcessed = true);
            }
        }

        /// <summary>
        /// Process the item.
        /// </summary>
        public void ProcessAction(ClientActionResult item, ClientProcessType process)
        {
            var oldProcess = Process;
            Process = process;
            using (new DisposeAction(() => Process = oldProcess))
            {
                HandleAction(item);
                if (!Process.IsLink())
                    return;

                // A single action is linked but not post processed. Any changes collected in the
                // changed sets wait for the next batch's PostProcess.
                LinkAction(item);
                item.IsProcessed = true;
            }
        }

        /// <summary>
        /// Go through the client actions updating cache accordingly.
        /// </summary>
        private void HandleActions(IEnumerable<ClientActionResult> list, Tuple<Func<ClientActionResult, bool>, Action> runOnce)
        {
            // The run-once callback fires before the first item that its predicate accepts. If no
            // item is accepted, it fires after the loop, so it always runs exactly once when
            // supplied.
            var hasRun = runOnce == null;
            foreach (var item in list)
            {
                if (!hasRun && runOnce.Item1(item))
                {
                    runOnce.Item2();
                    hasRun = true;
                }

                HandleAction(item);
            }

            // This also covers an empty list: the callback still runs once.
            if (!hasRun)
                runOnce.Item2();
        }

        /// <summary>
        /// Handle a client action.
        /// </summary>
        private void HandleAction(ClientActionResult newAction)
        {
            // Skip nulls and errors
            var entityId = newAction.EntityId;
            if (entityId == null || newAction.IsError)
                return;

            // Actions already linked in an earlier run are skipped. This prevents double counting
            // when the same list is processed again.
            if (newAction.IsProcessed)
                return;

            // Track key changes
            var entity = newAction.Entity;
            var update = newAction.Update;
            // IsAttributeChanged is set only once per run, and only for update processes on a
            // non-master cache. Any modify, remove or hide of a type or value triggers the
            // attribute pass in PostProcess, which cleans up athletes and tests.
            if (!IsAttributeChanged && Process.IsUpdate() && !IsMaster)
            {
                if (entity == EntityType.AttributeType || entity == EntityType.AttributeValue)
                {
                    if (update.IsModified() || update.IsRemovedOrHidden())
                        IsAttributeChanged = true;
                }
            }

            var trace = TraceContainment;
            // Ensure a test is updated from its recording
            if (!update.IsRemoved() && entity == EntityType.Test)
            {
                if (newAction.Value is Jump jump && GetRecord<Recording>(jump.Recording?.EntityId) is { } recording)
                {
                    if (jump.Athlete == null)
                        jump.Athlete = recording.Athlete;
                    jump.Metadata.UpdateFromRecording(recording);
                }
            }

            // Find nothing, add or remove entity
            var map = _GetCreateMap(entity);
            // A null map means the entity type is None. Such actions are logged as invalid and are
            // not processed any further, including their embedded actions.
            if (map == null)
            {
                Trace.TraceWarning($"{TracePre} Ignored invalid {newAction.GetVerboseInfo()}");
                return;
            }
            var handled = false;
            // There are two branches. An entity already in the cache may be removed or replaced. A
            // new entity may only be added. A removal for an entity that is not in the cache does
            // nothing here, but it can still mark the id as updated below.
            if (map.TryGetValue(entityId, out var oldAction))
            {
                if (update.IsRemoved())
                {
                    // Merge and plain load processes never take entities out of the cache. A
                    // removal seen during them is only logged, and the existing entry stays.
                    if (Process.IsMerge() || Process == ClientProcessType.Load)
                    {
                        Trace.TraceWarning($"{TracePre} Ignored removal of {newAction.GetVerboseInfo()}");
                    }
                    else
                    {
                        // A removal clears every per-entity record: map, hierarchy, contained
                        // count, id map, loaded and hidden sets. It then adds one to the removed
                        // count. Contained plus removed therefore stays equal to the total that
                        // GetTotalCount reports.
                        map.Remove(entityId);
                        _Hierarchy.Remove(entityId);
                        _TypeContained.Dec(entity);
                        IdMap?.RemoveLocal(entityId);
                        _TypeLoaded.Remove(entityId);
                        _TypeHidden.Remove(entityId);
                        _TypeRemoved.Inc(entity);

                        // The attribute usage is dropped using the old value, because it carried
                        // the attribute list that was counted when it was added.
                        _RemoveAttributeUsage(oldAction.Value);

                        handled = true;
                        trace?.TraceVerbose($"{TracePre} Removed {oldAction.GetVerboseInfo()}");
                    }
                }
                else if (Process == ClientProcessType.Load)
                {
                    trace?.TraceVerbose($"{TracePre} Ignored update of {newAction.GetVerboseInfo()}");
                }
                else if (Process == ClientProcessType.Direct)
                {
                    // A change process only merges loaded data into the existing entity. The
                    // entity itself is never replaced, so the hierarchy, hidden state and
                    // attributes stay as they were.
                    if (entity.CanMergeData())
                    {
                        if ((oldAction.Value as ILoadableEntity)?.MergeLoad(newAction.Value as ILoadableEntity, true) ?? false)
                        {
                            // The loaded set is refreshed only when the merge reports success. It
                            // is refreshed for the entity and every embedded ancestor, because a
                            // parent's loaded state may depend on its children.
                            _updateTypeLoadedDescend(oldAction.Value);
                            trace?.TraceVerbose($"{TracePre} Merged data for {newAction.GetVerboseInfo()}");
                        }
                        else
                            trace?.TraceVerbose($"{TracePre} Did not merge data for {newAction.GetVerboseInfo()}");
                    }
                    else
                        trace?.TraceVerbose($"{TracePre} Did not merge data for {newAction.GetVerboseInfo()}");
                }
                else if (Process == ClientProcessType.SaveData || Process == ClientProcessType.RemoveData)
                {
                    var flag = false;
                    // A filter process always copies the data state, and it passes false for the
                    // second argument of SetAvailable. An available process copies the state only
                    // when the new state is available, so an older or unavailable state never
                    // overwrites the cached one.
                    var filter = Process == ClientProcessType.RemoveData;
                    if (entity.CanMergeData())
                    {
                        if (newAction.Value is ILoadableEntity newData && oldAction.Value is ILoadableEntity oldData)
                        {
                            if (filter || newData.DataState.IsAvailable())
                            {
                                oldData.SetAvailable(newData.DataState, !filter);
                                flag = true;
                            }
                        }
                    }
                    if (flag)
                        trace?.TraceVerbose($"{TracePre} Merged data availability for {newAction.GetVerboseInfo()}");
                    else
                        trace?.TraceVerbose($"{TracePre} Did not merge data availability for {newAction.GetVerboseInfo()}");
                }
                else if (newAction.Value?.IsPlaceholder ?? false)
                {
                    trace?.TraceVerbose($"{TracePre} Ignored placeholder update for {newAction.GetVerboseInfo()}");
                }
                else if (update == UpdateType.None)
                {
                    trace?.TraceVerbose($"{TracePre} Ignored {newAction.GetVerboseInfo()}");
                }
                else
                {
                    var fullyMerged = false;
                    var fullyUnloaded = false;
                    // This applies when an update brings an unloaded copy of an entity whose
                    // cached copy is loaded. A change process marks it unloaded. Otherwise the new
                    // copy first tries to take over the old loaded data. If that merge fails, the
                    // entity counts as fully unloaded.
                    if (Process.IsUpdate() && entity.CanMergeData())
                    {
                        if (oldAction.Value is ILoadableEntity oldData &&
                            newAction.Value is ILoadableEntity newData &&
                            !newData.IsLoaded() && oldData.IsLoaded())
                        {
                            if (Process.IsChange() || !newData.MergeLoad(oldData, true))
                                fullyUnloaded = true;
                            else
                                fullyMerged = true;
                        }
                    }

                    // Show-attribute settings and access are set before the value goes into the
                    // map. Readers of the map then never see a value without them.
                    newAction.Value?.SetShowAttributes(ShowAttributes);
                    newAction.Value?.SetAccess(Access, false);

                    map[entityId] = newAction;
                    // The hierarchy is modified using both the new and the old value, so parent
                    // links that changed between versions are moved rather than duplicated.
                    _Hierarchy.Modify(newAction.Value, oldAction.Value);

                    _updateTypeLoadedDescend(newAction.Value);
                    // Hidden state is re-evaluated after the hierarchy update. This is needed
                    // because _removeHidden checks the parents, and both add and remove walk the
                    // children.
                    _updateHidden(newAction);

                    // The old usage is removed before the new usage is added. An attribute present
                    // in both versions ends up counted once. An attribute that was dropped loses
                    // this entity as a user.
                    _RemoveAttributeUsage(oldAction.Value as IAttributesEntity);
                    _AddAttributeUsage(newAction.Value as IAttributesEntity);

                    // The old value's athlete, or attribute type, is marked as updated, so it
                    // refreshes even if the new value points at a different parent.
                    ReplacedEntity(oldAction.Value);

                    if (fullyMerged)
                        trace?.TraceVerbose($"{TracePre} Updated and merged data for {newAction.GetVerboseInfo()}");
                    else if (fullyUnloaded)
                        trace?.TraceVerbose($"{TracePre} Updated and unloaded data for {newAction.GetVerboseInfo()}");
                    else
                        trace?.TraceVerbose($"{TracePre} Updated {newAction.GetVerboseInfo()}");

                    handled = true;
                }
            }
            else if (!update.IsRemoved())
            {
                // A merge never adds entities. It only enriches entities already in the cache.
                if (Process.IsMerge())
                {
                    Trace.TraceWarning($"{TracePre} Ignored missing {newAction.GetVerboseInfo()}");
                }
                else if (!IsMaster && newAction.Value?.IsPlaceholder == true)
                {
                    trace?.TraceVerbose($"{TracePre} Ignored placeholder update for missing {newAction.GetVerboseInfo()}");
                }
                else
                {
                    // A newly added entity is no longer counted as filtered. It may have been
                    // filtered out by permissions earlier.
                    _TypeFiltered.Remove(entityId);

                    newAction.Value?.SetShowAttributes(ShowAttributes);
                    newAction.Value?.SetAccess(Access, false);

                    map.Add(entityId, newAction);
                    _Hierarchy.Add(newAction.Value);
                    _TypeContained.Inc(entity);
                    // A new entity is hidden if its update says so, or if it or any parent is
                    // already hidden. _addHidden then spreads the hidden flag to any children
                    // already linked in the hierarchy.
                    if (update.IsHidden() || _testHidden(newAction))
                        _addHidden(newAction);
                    if (newAction.Value?.IsLoaded() ?? false)
                        _TypeLoaded.Add(entityId);

                    // Usage is added after the hidden check on purpose. _AddAttributeUsage skips
                    // hidden entities, so hidden records do not count as users of an attribute
                    // type or value.
                    _AddAttributeUsage(newAction.Value as IAttributesEntity);

                    handled = true;
                    trace?.TraceVerbose($"{TracePre} Added {newAction.GetVerboseInfo()}");
                }
            }

            // An entity is marked as updated when it was added, replaced or removed, and also
            // whenever the process is a merge or a save. During an update process only the listed
            // update kinds mark it. This lets the register refresh an entity even when the cache
            // ignored its payload, such as a merge onto a missing entry or a link-only change.
            if (handled || Process.IsMerge() || Process == ClientProcessType.SaveData ||
                (Process.IsUpdate() && (update == UpdateType.Embedded || update == UpdateType.Created || update == UpdateType.Updated ||
                update == UpdateType.Modified || update == UpdateType.Existed || update == UpdateType.Queried || update == UpdateType.Embedded)))
            {
                _AddUpdateId(entityId);
            }

            // Embedded actions are handled after the parent has been stored. Their own hierarchy
            // and hidden checks can then find the parent in the map. Each embedded action goes
            // through the same null, error and processed checks as a top-level action.
            if (newAction.EmbeddedActions != null)
            {
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                foreach (var ea in newAction.EmbeddedActions)
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    HandleAction(ea);
            }
        }

        /// <summary>
        /// Removes loadable given entity.
        /// </summary>
        public bool UnloadEntity(ILoadableEntity item)
        {
            if (item == null)
                return false;
            // The entity unloads its own data first. Then it and its embedded parts leave the
            // loaded set and are marked as updated.
            item.Unload();
            _removeTypeLoadedEntity(item);
            return true;
        }
        #endregion

        #region Linkage
        /// <summary>
        /// Gets a list of attributes from the given attribute ids and existing attributes.
        /// </summary>
        private List<Model.Attribute> GetAttributes(IReadOnlyList<Guid> attributeValueIds, IReadOnlyList<Model.Attribute> existingAttributes)
        {
            var attributes = new List<Model.Attribute>();
            if ((attributeValueIds == null || attributeValueIds.Count == 0) &&
                (existingAttributes == null || existingAttributes.Count == 0))
            {
                return attributes;
            }

            // Existing attribute values are combined with the incoming ids, and duplicates are
            // removed. For example, existing {A, B} plus incoming {B, C} gives A, B and C, each
            // made into an attribute when its value and type are cached.
            var ids = existingAttributes?.Select(a => a.ValueId) ?? new List<Guid>();
            if (attributeValueIds != null)
                ids = ids.Concat(attributeValueIds);
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            attributes.AddRange(ids.Distinct().Select(id => CreateAttribute(id)).Where(a => a != null));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            return attributes;
        }

        /// <summary>
        /// Link relationships.
        /// </summary>
        private void LinkActions(IEnumerable<ClientActionResult> list)
        {
            foreach (var action in list)
                LinkAction(action);
        }

        /// <summary>
        /// Link relationships.
        /// </summary>
        private void LinkAction(ClientActionResult action)
        {
            // No-change, errored and already processed actions are not linked again.
            if (action.IsError || action.IsNoChange)
                return;
            if (action.IsProcessed)
                return;
            if (action.IsRemoved)
            {
                // Removals seen during a load do not unlink anything, because HandleAction kept
                // those entities.
                if (Process.IsLoad())
                    return;
                TraceLinkage?.TraceVerbose($"{TracePre} Unlinking {action.GetVerboseInfo()}");
                // false means this is a real removal: dependants are counted as removed, not
                // filtered.
                UnlinkEntity(action.Value, false);
                return;
            }
            TraceLinkage?.TraceVerbose($"{TracePre} Linking {action.GetVerboseInfo()}");
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // Only embedded actions that are successful, not removed and carry a value are passed
            // on. For tests, these decide which trials to keep.
            LinkEntity(action.Value, action.EmbeddedActions?.Where(ea => !ea.IsError && !ea.IsRemoved && ea.IsValue).Select(ea => ea.Value));
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Link relationships.
        /// </summary>
        private void LinkEntity(IEntity value, IEnumerable<IEntity> embedded)
        {
            if (value == null)
                return;
            // Access is set again here, because a value kept from an earlier pass may not have it.
            value.SetAccess(Access, false);
            switch (value.Entity)
            {
                case EntityType.None:
                    break;
                case EntityType.Athlete:
                    if (value is Athlete athlete)
                    {
                        AthletesChanged.Add(value.Id);
                        var clientA = athlete as LorreTra.ClientModel.ClientAthlete;
#pragma warning disable HeapAnalyzerDelegateOnConversionHint // Implicit Conversion To Delegate
                        // Athlete attributes are rebuilt from the client's pending value ids plus
                        // the ones it already has. The pending ids are then cleared, so a later
                        // link does not add them again.
                        athlete.SetAttributes(GetAttributes(clientA?.AttributeValueIds, athlete.Attributes));
                        clientA?.AttributeValueIds.Clear();
                        // Usage is added again after the attributes are rebuilt. A repeated add
                        // does not mark an attribute as updated, because Add reports whether
                        // anything changed.
                        _AddAttributeUsage(athlete);
#pragma warning restore HeapAnalyzerDelegateOnConversionHint // Implicit Conversion To Delegate
                        // The photo link is taken again from the cache on each link. An athlete
                        // linked before its media is fixed when that media is linked.
                        var photo = GetAthleteMediaPhoto(athlete.Id);
                        athlete.Photo = photo?.GetEntityLink();
                    }
                    break;
                case EntityType.AthleteMedia:
                    if (value is AthleteMedia ed && ed.IsPhoto &&
                        GetRecord<Athlete>(ed.Athlete?.EntityId) is Athlete edAthlete)
                    {
                        // A linked photo updates its athlete's photo link, and the athlete is
                        // marked as updated. Non-photo media do not change the athlete.
                        _AddUpdateId(edAthlete.EntityId);
                        edAthlete.Photo = ed.GetEntityLink();
                    }
                    break;
                case EntityType.AttributeType:
                    if (value is AttributeType)
                        AttributeTypesChanged.Add(value.Id);
                    break;
                case EntityType.AttributeValue:
                    if (value is AttributeValue attr)
                    {
                        AttributeValuesChanged.Add(value.Id);
                        // Changing a value also refreshes its attribute type, because the type's
                        // children changed.
                        _AddUpdateId(attr.Type?.EntityId);
                    }
                    break;
                case EntityType.Test:
                    if (value is Jump jump)
                    {
                        var clientJ = jump as LorreTra.ClientModel.ClientJump;
#pragma warning disable HeapAnalyzerDelegateOnConversionHint // Implicit Conversion To Delegate
                        jump.SetAttributes(GetAttributes(clientJ?.AttributeValueIds, jump.Attributes));
                        clientJ?.AttributeValueIds.Clear();
                        _AddAttributeUsage(jump);
#pragma warning restore HeapAnalyzerDelegateOnConversionHint // Implicit Conversion To Delegate
                        if (GetRecord<Recording>(jump.Recording?.EntityId) is { } recording)
                            RecordingsChanged.Add(recording.Id);

                        // The test's athlete is marked as updated, so its test lists refresh.
                        _AddUpdateId(jump.Athlete?.EntityId);

                        _LinkTrials(jump, embedded);
                    }
                    break;
                case EntityType.Recording:
                    if (value is Recording re)
                    {
                        RecordingsChanged.Add(value.Id);
                        _AddUpdateId(re.Athlete?.EntityId);
                    }
                    break;
                case EntityType.Trial:
                    break;
            }
        }

        /// <summary>
        /// Link test trial relationships.
        /// </summary>
        private bool _LinkTrials(Jump jump, IEnumerable<IEntity> embedded)
        {
            // Without an embedded list, the trials are left untouched.
            if (embedded == null)
                return false;

            // The cached trials are read before the jump's list is cleared. This snapshot is the
            // source for the rebuilt list.
            var testTrials = GetTrialsByTestId(jump.Id).ToList();
            jump.ClearTrials();
            // When the client jump says its trial set is defined, only cached trials also in the
            // embedded list are kept. The others are removed from the cache as unused. Otherwise
            // every cached trial under the test is attached.
            if (jump is LorreTra.ClientModel.ClientJump clientJ && clientJ.IsTrialsDefined)
            {
                var embeddedIds = embedded.Select(e => e.Id).ToHash();
                foreach (var trial in testTrials)
                {
                    if (embeddedIds.Contains(trial.Id))
                    {
                        jump.AddTrial(trial);
                        _TypeLoaded.Update(trial.EntityId, trial.IsLoaded());

                        _AddUpdateId(trial.EntityId);
                        TraceLinkage?.TraceVerbose($"{TracePre} Ensured {jump.GetInfo(EntityInfoFlag.Type)} contains {trial.GetInfo(EntityInfoFlag.ShortType)}");
                    }
                    else
                        _UnlinkEntity(trial, "unused");
                }
            }
            else
            {
                foreach (var trial in testTrials)
                {
                    jump.AddTrial(trial);
                    _TypeLoaded.Update(trial.EntityId, trial.IsLoaded());

                    _AddUpdateId(trial.EntityId);
                    TraceLinkage?.TraceVerbose($"{TracePre} Ensured {jump.GetInfo(EntityInfoFlag.Type)} contains {trial.GetInfo(EntityInfoFlag.ShortType)}");
                }
            }

            // Trials are sorted after they are all added. The test's loaded state is refreshed
            // last, because it may depend on the trials just attached.
            jump.SortTrials();
            jump.SetAccess(Access, false);
            _TypeLoaded.Update(jump.EntityId, jump.IsLoaded());

            return true;
        }

        /// <summary>
        /// Determines whether to unlink with filtering.
        /// </summary>
        private bool IsFiltering { get; set; }

        /// <summary>
        /// Unlink relationships.
        /// </summary>
        private void UnlinkEntity(IEntity value, bool isFiltering)
        {
            if (value == null)
                return;

            // When filtering, the process becomes PermissionFilter, and IsFiltering makes the root
            // entity leave the cache as well. Both flags are restored in finally, even if an
            // unlink throws.
            var oldProcess = Process;
            if (isFiltering)
            {
                IsFiltering = true;
                Process = ClientProcessType.PermissionFilter;
            }
            try
            {
                switch (value.Entity)
                {
                    case EntityType.Athlete:
                        // true marks the root. Outside filtering a root is only detached from its
                        // dependants and stays in the map, because HandleAction has already
                        // removed it.
                        _UnlinkAthlete(value, true);
                        break;
                    case EntityType.AttributeType:
                        _UnlinkAttributeType(value, true);
                        break;
                    case EntityType.AttributeValue:
                        _UnlinkAttributeValue(value, true);
                        break;
                    case EntityType.Recording:
                        _UnlinkRecording(value, true);
                        break;
                    case EntityType.Test:
                        _UnlinkTest(value, true);
                        break;
                    case EntityType.Trial:
                        _UnlinkTrial(value, true);
                        break;
                    case EntityType.AthleteMedia:
                        _UnlinkAthleteMedia(value, true);
                        break;
                }
            }
            finally
            {
                Process = oldProcess;
                IsFiltering = false;
            }
        }

        /// <summary>
        /// Unlink athlete relationships and the entity itself.
        /// </summary>
        private void _UnlinkAthlete(IEntity value, bool root)
        {
            if (value == null)
                return;

            // The lists are copied with ToList before unlinking, because unlinking changes the
            // hierarchy that the queries read.
            foreach (var ed in GetAthleteMediaByAthleteId(value.Id).ToList())
                _UnlinkAthleteMedia(ed, false);
            foreach (var recording in GetRecordingsByAthleteId(value.Id).ToList())
                _UnlinkRecording(recording, false);
            foreach (var test in GetTestsByAthleteId(value.Id).ToList())
                _UnlinkTest(test, false);

            // Outside filtering the root was already removed by HandleAction. Only its dependants
            // are removed here.
            if (root && !IsFiltering)
                return;

            _UnlinkEntity(value, root ? "root" : "dependant");
        }

        /// <summary>
        /// Unlink athlete media relationships and the entity itself.
        /// </summary>
        private void _UnlinkAthleteMedia(IEntity value, bool root)
        {
            if (value == null)
                return;

            // The athlete loses its photo link only when the link points at this media.
            if (GetRecord<Athlete>(value.Owner?.EntityId) is { } athlete && athlete.Photo != null && athlete.Photo.EntityId == value.EntityId)
            {
                athlete.Photo = null;
                // During a load the athlete is not marked as updated, unless this is a permission
                // filter.
                if (IsFiltering || !Process.IsLoad())
                    _AddUpdateId(athlete.EntityId);
                TraceLinkage?.TraceVerbose($"{TracePre} Removed {value.GetInfo(EntityInfoFlag.Type)} from {athlete.GetInfo(EntityInfoFlag.Type)}");
            }

            if (root && !IsFiltering)
                return;

            _UnlinkEntity(value, root ? "root" : "dependant");
        }

        /// <summary>
        /// Unlink attribute type relationships and the entity itself.
        /// </summary>
        private void _UnlinkAttributeType(IEntity value, bool root)
        {
            if (value == null)
                return;

            // Unlinking a type or value, in an update on a non-master cache, triggers the
            // attribute pass so entities that carry it are cleaned up.
            if (!IsAttributeChanged && Process.IsUpdate() && !IsMaster)
                IsAttributeChanged = true;

            foreach (var av in GetAttributeValuesByTypeId(value.Id).ToList())
                _UnlinkAttributeValue(av, false);

            if (root && !IsFiltering)
                return;

            _UnlinkEntity(value, root ? "root" : "dependant");
        }

        /// <summary>
        /// Unlink attribute value relationships and the entity itself.
        /// </summary>
        private void _UnlinkAttributeValue(IEntity value, bool root)
        {
            if (value == null)
                return;

            if (!IsAttributeChanged && Process.IsUpdate() && !IsMaster)
                IsAttributeChanged = true;

            if (root && !IsFiltering)
                return;

            _UnlinkEntity(value, root ? "root" : "dependant");
        }

        /// <summary>
        /// Unlink recording relationships and the entity itself.
        /// </summary>
        private void _UnlinkRecording(IEntity value, bool root)
        {
            if (value == null)
                return;

            // The recording is listed as changed even while it is being removed. PostProcess looks
            // it up again and skips it if it is gone.
            RecordingsChanged.Add(value.Id);
            foreach (var jump in GetTestsByRecordingId(value.Id).ToList())
                _UnlinkTest(jump, false);

            if (root && !IsFiltering)
                return;

            _UnlinkEntity(value, root ? "root" : "dependant");
        }

        /// <summary>
        /// Unlink test relationships and the entity itself.
        /// </summary>
        private void _UnlinkTest(IEntity value, bool root)
        {
            if (value == null)
                return;

            // Removed test ids are later taken off every changed recording's test list in
            // PostProcess.
            TestsRemoved.Add(value.Id);

            if (GetRecord<Recording>(((value as Jump)?.Recording)?.EntityId) is { } recording)
                RecordingsChanged.Add(recording.Id);

            // Trials go along with their test. They are always removed as dependants, never as
            // roots.
            foreach (var trial in GetTrialsByTestId(value.Id).ToList())
                _UnlinkEntity(trial, "dependant");

            if (root && !IsFiltering)
                return;

            _UnlinkEntity(value, root ? "root" : "dependant");
        }

        /// <summary>
        /// Unlink trial relationships and the entity itself.
        /// </summary>
        private void _UnlinkTrial(IEntity value, bool root)
        {
            if (value == null)
                return;

            if (GetRecord<Jump>(value.Owner?.EntityId) is { } test)
            {
                // A trial removed directly is also detached from its test's trial list.
                test.RemoveTrial(value.Id);
                if (IsFiltering || !Process.IsLoad())
                    _AddUpdateId(test.EntityId);
                TraceLinkage?.TraceVerbose($"{TracePre} Removed {value.GetInfo(EntityInfoFlag.Type)} from {test.GetInfo(EntityInfoFlag.Type)}");
            }

            if (root && !IsFiltering)
                return;

            _UnlinkEntity(value, root ? "root" : "dependant");
        }

        /// <summary>
        /// Unlink an entity that is dependant solely on its parent.
        /// </summary>
        private void _UnlinkEntity(IEntity value, string reason = "dependant")
        {
            var entityId = value?.EntityId;
            if (entityId == null)
                return;

            var entity = entityId.Entity;
            var map = _GetMap(entity);
            // An entity that is not in the cache is still marked as updated below, so the register
            // drops any view it has of it.
            if (map != null && map.TryGetValue(entityId, out var oldValue))
            {
                map.Remove(entityId);
                _Hierarchy.Remove(entityId);
                _TypeContained.Dec(entity);
                IdMap?.RemoveLocal(entityId);
                _TypeHidden.Remove(entityId);
                _TypeLoaded.Remove(entityId);
                // A permission filter moves the entity to the filtered count, not the removed
                // count. The two counts stay separate in the summary text.
                if (IsFiltering)
                {
                    _TypeFiltered.Add(entityId);
                    TraceContainment?.TraceVerbose($"{TracePre} Filtered {reason} {oldValue.GetVerboseInfo()}");
                }
                else
                {
                    _TypeRemoved.Inc(entity);
                    TraceContainment?.TraceVerbose($"{TracePre} Removed {reason} {oldValue.GetVerboseInfo()}");
                }

                _RemoveAttributeUsage(oldValue.Value);
            }

            // During a load, ids are not tracked unless this is a filter. _AddUpdateId would skip
            // them anyway while the process is a load.
            if (IsFiltering || !Process.IsLoad())
                _AddUpdateId(entityId);
        }

        /// <summary>
        /// Link master relationships.
        /// </summary>
        private void LinkMasterActions(IEnumerable<ClientActionResult> list)
        {
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // The master cache only needs trials attached to their tests. No changed sets are
            // filled, so PostProcess has nothing to collect from them.
            foreach (var action in list.Where(action => !action.IsRemoved && !action.IsError && !action.IsNoChange && !action.IsProcessed))
            {
                TraceLinkage?.TraceVerbose($"{TracePre} Temporarily linking {action.GetVerboseInfo()}");
                LinkMaster(action.Value, action.EmbeddedActions?.Where(ea => !ea.IsError && !ea.IsRemoved && ea.IsValue).Select(ea => ea.Value));
            }
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
        }

        /// <summary>
        /// Link master ancestors relationships.
        /// </summary>
        private void LinkMaster(IEntity value, IEnumerable<IEntity> embedded)
        {
            if (value == null)
                return;

            switch (value.Entity)
            {
                case EntityType.Test:
                    if (value is Jump jump)
                        _LinkTrials(jump, embedded);
                    break;
            }
        }

        /// <summary>
        /// Unlink relationships.
        /// </summary>
        private void ReplacedEntity(IEntity oldValue)
        {
            if (oldValue == null)
                return;

            switch (oldValue.Entity)
            {
                case EntityType.Test:
                    if (oldValue is Jump oldTest)
                        _AddUpdateId(oldTest.Athlete?.EntityId);
                    break;
                case EntityType.Recording:
                    if (oldValue is Recording oldRecording)
                        _AddUpdateId(oldRecording.Athlete?.EntityId);
                    break;
                case EntityType.AttributeValue:
                    if (oldValue is AttributeValue oldValueValue)
                        _AddUpdateId(oldValueValue.Type?.EntityId);
                    break;
            }
        }

        /// <summary>
        /// Post process attributes.
        /// </summary>
        private void PostProcess(IProgressUpdater updater)
        {
            var trace = TracePostProcessing;
            // Update attributes
            if (IsAttributeChanged)
            {
                PostProcessAttributes(updater);
                IsAttributeChanged = false;
            }

            // Update athlete attribute types
            if (AttributeTypesChanged.Count > 0 || AttributeValuesChanged.Count > 0)
            {
                // Athletes and tests that carry a changed type or value are marked as updated.
                // Their stored attributes are not changed in this step.
                var athletes = FindRecords<Athlete>(EntityType.Athlete,
                    athlete => athlete.Attributes.Any(attr => AttributeTypesChanged.Contains(attr.TypeId) || AttributeValuesChanged.Contains(attr.ValueId))).ToList();
                if (athletes.Count > 0)
                {
                    trace?.TraceVerbose($"{TracePre} Post processing {athletes.Count} athlete{(athletes.Count == 1 ? "" : "s")} for " +
                        $"{(AttributeTypesChanged.Count == 0 ? "" : $"{AttributeTypesChanged.Count} attribute type{(AttributeTypesChanged.Count == 1 ? "" : "s")}")}" +
                        $"{(AttributeTypesChanged.Count == 0 || AttributeValuesChanged.Count == 0 ? "" : " and ")}" +
                        $"{(AttributeValuesChanged.Count == 0 ? "" : $"{AttributeValuesChanged.Count} attribute value{(AttributeValuesChanged.Count == 1 ? "" : "s")}")}");
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    foreach (var athlete in athletes)
                        _AddUpdateId(athlete.EntityId);
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    trace?.TraceVerbose($"{TracePre} Post processed {athletes.Count} athlete{(athletes.Count == 1 ? "" : "s")} for " +
                        $"{(AttributeTypesChanged.Count == 0 ? "" : $"{AttributeTypesChanged.Count} attribute type{(AttributeTypesChanged.Count == 1 ? "" : "s")}")}" +
                        $"{(AttributeTypesChanged.Count == 0 || AttributeValuesChanged.Count == 0 ? "" : " and ")}" +
                        $"{(AttributeValuesChanged.Count == 0 ? "" : $"{AttributeValuesChanged.Count} attribute value{(AttributeValuesChanged.Count == 1 ? "" : "s")}")}");
                }

                var tests = FindRecords<Jump>(EntityType.Test,
                    jump => jump.Attributes.Any(attr => AttributeTypesChanged.Contains(attr.TypeId) || AttributeValuesChanged.Contains(attr.ValueId))).ToList();
                if (tests.Count > 0)
                {
                    trace?.TraceVerbose($"{TracePre} Post processing {tests.Count} test{(tests.Count == 1 ? "" : "s")} for " +
                        $"{(AttributeTypesChanged.Count == 0 ? "" : $"{AttributeTypesChanged.Count} attribute type{(AttributeTypesChanged.Count == 1 ? "" : "s")}")}" +
                        $"{(AttributeTypesChanged.Count == 0 || AttributeValuesChanged.Count == 0 ? "" : " and ")}" +
                        $"{(AttributeValuesChanged.Count == 0 ? "" : $"{AttributeValuesChanged.Count} attribute value{(AttributeValuesChanged.Count == 1 ? "" : "s")}")}");
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    foreach (var test in tests)
                        _AddUpdateId(test.EntityId);
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    trace?.TraceVerbose($"{TracePre} Post processed {tests.Count} test{(tests.Count == 1 ? "" : "s")} for " +
                        $"{(AttributeTypesChanged.Count == 0 ? "" : $"{AttributeTypesChanged.Count} attribute type{(AttributeTypesChanged.Count == 1 ? "" : "s")}")}" +
                        $"{(AttributeTypesChanged.Count == 0 || AttributeValuesChanged.Count == 0 ? "" : " and ")}" +
                        $"{(AttributeValuesChanged.Count == 0 ? "" : $"{AttributeValuesChanged.Count} attribute value{(AttributeValuesChanged.Count == 1 ? "" : "s")}")}");
                }
                AttributeTypesChanged.Clear();
                AttributeValuesChanged.Clear();
            }

            // Update recording tests
            if (RecordingsChanged.Count > 0)
            {
                // Each test under a changed recording gets its athlete and metadata from the
                // recording, and is added back to the recording's test list. Hidden tests are left
                // out of that list.
                var tests = GetTestsByRecordingIds(RecordingsChanged).ToList();
                if (tests.Count > 0 || TestsRemoved.Count > 0)
                {
                    trace?.TraceVerbose($"{TracePre} Post processing {tests.Count} test{(tests.Count == 1 ? "" : "s")}" +
                        $"{(TestsRemoved.Count > 0 ? $" ({TestsRemoved.Count} removed)" : "")} for {RecordingsChanged.Count} recording{(RecordingsChanged.Count == 1 ? "" : "s")}");
                    foreach (var test in tests)
                    {
                        var recording = GetRecord<Recording>(test.Recording?.EntityId);
                        if (recording == null)
                            continue;

                        // We use a copy of the athlete to ensure that the attributes are refreshed in the test
                        if (recording.Athlete != null &&
                            !EntityLink.IsEqualIds(test.Athlete, recording.Athlete))
                        {
                            // A copy of the recording's athlete is used, refreshed through this
                            // cache's access, so the test shows the athlete's current attributes.
                            test.Athlete = recording.Athlete?.UpdateCopy(Access, false, true);
                        }
                        test.Metadata.UpdateFromRecording(recording);
                        // The old link is removed before it is added again, so the recording never
                        // lists a test twice.
                        recording.Tests.RemoveWhere(j => j.EntityId == test.EntityId);
                        if (!IsHidden(test.EntityId))
                            recording.Tests.Add(test.GetEntityLink());

                        // The hierarchy is updated after the athlete changes, so the test moves
                        // under its new athlete.
                        _Hierarchy.Update(test);

                        _AddUpdateId(test.EntityId);
                    }
                    foreach (var recordingId in RecordingsChanged)
                    {
                        var recording = GetRecord<Recording>(EntityType.Recording, recordingId);
                        if (recording != null)
                        {
                            var tr = 0;
                            // For example, a recording listing 5 tests, 2 of which were removed,
                            // is left with 3, and tr is 2.
                            if (TestsRemoved.Count > 0)
                            {
                                var cur = recording.Tests.Count;
                                recording.Tests.RemoveWhere(j => TestsRemoved.Contains(j.Id));
                                tr = cur - recording.Tests.Count;
                            }
                            recording.SetAccess(Access, false);
                            _AddUpdateId(recording.EntityId);
                            trace?.TraceVerbose($"{TracePre} Post processed {recording.Tests.Count} test{(recording.Tests.Count == 1 ? "" : "s")}" +
                                $"{(tr > 0 ? $" ({tr} removed)" : "")} for recording - {recording}");
                        }
                    }
                    trace?.TraceVerbose($"{TracePre} Post processed {tests.Count} test{(tests.Count == 1 ? "" : "s")}" +
                        $"{(TestsRemoved.Count > 0 ? $" ({TestsRemoved.Count} removed)" : "")} for {RecordingsChanged.Count} recording{(RecordingsChanged.Count == 1 ? "" : "s")}");
                }
                // The changed sets are cleared once per batch, even when no tests were found.
                TestsRemoved.Clear();
                RecordingsChanged.Clear();
            }

            // Update athlete recording/tests
            if (AthletesChanged.Count > 0)
            {
                // Recordings and tests of changed athletes get fresh athlete copies, so they show
                // the athlete's current attributes and name.
                var recordings = GetRecordingsByAthleteIds(AthletesChanged).ToList();
                if (recordings.Count > 0)
                {
                    trace?.TraceVerbose($"{TracePre} Post processing {recordings.Count} recording{(recordings.Count == 1 ? "" : "s")} for {AthletesChanged.Count} athlete{(AthletesChanged.Count == 1 ? "" : "s")}");
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    foreach (var recording in recordings)
                    {
                        recording.Athlete = recording.Athlete?.UpdateCopy(Access, false, true);
                        _AddUpdateId(recording.EntityId);
                    }
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    trace?.TraceVerbose($"{TracePre} Post processed {recordings.Count} recording{(recordings.Count == 1 ? "" : "s")} for {AthletesChanged.Count} athlete{(AthletesChanged.Count == 1 ? "" : "s")}");
                }

                var tests = GetTestsByAthleteIds(AthletesChanged).ToList();
                if (tests.Count > 0)
                {
                    trace?.TraceVerbose($"{TracePre} Post processing {tests.Count} test{(tests.Count == 1 ? "" : "s")} for {AthletesChanged.Count} athlete{(AthletesChanged.Count == 1 ? "" : "s")}");
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    foreach (var test in tests)
                    {
                        test.Athlete = test.Athlete?.UpdateCopy(Access, false, true);
                        _AddUpdateId(test.EntityId);
                    }
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    trace?.TraceVerbose($"{TracePre} Post processed {tests.Count} test{(tests.Count == 1 ? "" : "s")} for {AthletesChanged.Count} athlete{(AthletesChanged.Count == 1 ? "" : "s")}");
                }
                AthletesChanged.Clear();
            }
        }

        /// <summary>
        /// Post process attributes.
        /// </summary>
        private void PostProcessAttributes(IProgressUpdater updater)
        {
            TracePostProcessing?.TraceVerbose($"{TracePre} Post processing attributes");
            // Make any required changes to attributes
#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            foreach (var athlete in GetAthletes())
            {
                var attributes = new List<Model.Attribute>();
                var changed = false;
                var removed = false;
                foreach (var oldAttr in athlete.Attributes)
                {
                    var type = GetRecord<AttributeType>(EntityType.AttributeType, oldAttr.TypeId);
                    var value = GetRecord<AttributeValue>(EntityType.AttributeValue, oldAttr.ValueId);
                    // parent is the type the value now belongs to, when that differs from the type
                    // stored in the attribute. This is how a value moved to another type is
                    // detected.
                    var parent = value != null && type?.Id != value.TypeId ? GetRecord<AttributeType>(EntityType.AttributeType, value.TypeId) : null;
                    // An attribute is dropped when its value is gone, or when neither its stored
                    // type nor the value's new type exists.
                    if ((type == null && parent == null) || value == null)
                    {
                        changed = true;
                        updater?.Information($"Removed {ModelResources.EntityType.Group.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) from {athlete.GetInfo(EntityInfoFlag.Type)} - {(type == null ? ModelResources.EntityType.Category.Lower : ModelResources.EntityType.Group.Lower)} itself removed",
                            0, ProgressLogged.Yes);
                        if (athlete is LorreTra.ClientModel.ClientAthlete clientA)
                            clientA.AttributeValueIds.Remove(oldAttr.ValueId);
                    }
                    else
                    {
                        var valueNameChanged = !Equals(value.Name, oldAttr.ValueName);
                        // A value moved to another type is rebuilt under the new type. removed is
                        // set so the usage is counted again for the new type.
                        if (parent != null && (type == null || parent.Id != type.Id))
                        {
                            changed = true;
                            removed = true;
                            attributes.Add(new Model.Attribute(parent, value));
                            if (valueNameChanged)
                                updater?.Information($"{athlete.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.Group.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.Group.Capital} name and {ModelResources.EntityType.Category.Lower} changed to {value.Name} ({parent.Name})",
                                    0, ProgressLogged.Yes);
                            else
                                updater?.Information($"{athlete.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.Group.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.Category.Capital} changed to {parent.Name}",
                                    0, ProgressLogged.Yes);
                        }
                        else
                        {
                            var typeNameChanged = !Equals(type.Name, oldAttr.TypeName);
                            // A missing stored type counts as not shown in the overview, so a
                            // newly shown type counts as a change.
                            var overviewChanged = type.ShowInOverview != (oldAttr.Type?.ShowInOverview ?? false);
                            if (typeNameChanged || valueNameChanged || overviewChanged)
                            {
                                changed = true;
                                attributes.Add(new Model.Attribute(type, value));
                                if (typeNameChanged && valueNameChanged)
                                    updater?.Information($"{athlete.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.Group.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.Group.Capital} and {ModelResources.EntityType.Category.Lower} names changed to {value.Name} ({type.Name})",
                                        0, ProgressLogged.Yes);
                                else if (typeNameChanged)
                                    updater?.Information($"{athlete.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.Group.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.Category.Capital} name changed to {type.Name}",
                                        0, ProgressLogged.Yes);
                                else if (valueNameChanged)
                                    updater?.Information($"{athlete.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.Group.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.Group.Capital} name changed to {value.Name}",
                                        0, ProgressLogged.Yes);
                                else
                                    updater?.Information($"{athlete.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.Group.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.Category.Capital} overview {(type.ShowInOverview ? "now shown" : "no longer shown")}",
                                        0, ProgressLogged.Yes);
                            }
                            else
                                attributes.Add(oldAttr);
                        }
                    }
                }
                if (changed)
                {
                    // Usage is rebuilt around SetAttributes only when a type moved. Renames keep
                    // the same ids, so their usage is still correct.
                    if (removed)
                        _RemoveAttributeUsage((IAttributesEntity)athlete);
                    athlete.SetAttributes(attributes);
                    if (removed)
                        _AddAttributeUsage(athlete);
                    _AddUpdateId(athlete.EntityId);
                }
            }
            foreach (var jump in GetTests())
            {
                var attributes = new List<Model.Attribute>();
                var changed = false;
                var removed = false;
                foreach (var oldAttr in jump.Attributes)
                {
                    var type = GetRecord<AttributeType>(EntityType.AttributeType, oldAttr.TypeId);
                    var value = GetRecord<AttributeValue>(EntityType.AttributeValue, oldAttr.ValueId);
                    var parent = value != null && type?.Id != value.TypeId ? GetRecord<AttributeType>(EntityType.AttributeType, value.TypeId) : null;
                    if ((type == null && parent == null) || value == null)
                    {
                        changed = true;
                        updater?.Information($"Removed {ModelResources.EntityType.TagValue.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) from {jump.GetInfo(EntityInfoFlag.Type)} - {(type == null ? ModelResources.EntityType.TagType.Lower : ModelResources.EntityType.TagValue.Lower)} itself removed",
                            0, ProgressLogged.Yes);
                        if (jump is LorreTra.ClientModel.ClientJump clientJ)
                            clientJ.AttributeValueIds.Remove(oldAttr.ValueId);
                    }
                    else
                    {
                        var valueNameChanged = !Equals(value.Name, oldAttr.ValueName);
                        if (parent != null && (type == null || parent.Id != type.Id))
                        {
                            changed = true;
                            removed = true;
                            attributes.Add(new Model.Attribute(parent, value));
                            if (valueNameChanged)
                                updater?.Information($"{jump.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.TagValue.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.TagValue.Capital} name and {ModelResources.EntityType.TagType.Lower} changed to {value.Name} ({parent.Name})",
                                    0, ProgressLogged.Yes);
                            else
                                updater?.Information($"{jump.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.TagValue.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.TagType.Capital} changed to {parent.Name}",
                                    0, ProgressLogged.Yes);
                        }
                        else
                        {
                            var typeNameChanged = !Equals(type.Name, oldAttr.TypeName);
                            var overviewChanged = type.ShowInOverview != (oldAttr.Type?.ShowInOverview ?? false);
                            if (typeNameChanged || valueNameChanged || overviewChanged)
                            {
                                changed = true;
                                attributes.Add(new Model.Attribute(type, value));
                                if (typeNameChanged && valueNameChanged)
                                    updater?.Information($"{jump.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.TagValue.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.TagValue.Capital} and {ModelResources.EntityType.TagType.Lower} names changed to {value.Name} ({type.Name})",
                                        0, ProgressLogged.Yes);
                                else if (typeNameChanged)
                                    updater?.Information($"{jump.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.TagValue.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.TagType.Capital} name changed to {type.Name}",
                                        0, ProgressLogged.Yes);
                                else if (valueNameChanged)
                                    updater?.Information($"{jump.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.TagValue.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.TagValue.Capital} name changed to {value.Name}",
                                        0, ProgressLogged.Yes);
                                else
                                    updater?.Information($"{jump.GetInfo(EntityInfoFlag.Type)} {ModelResources.EntityType.TagValue.Lower} {oldAttr.ValueName} ({oldAttr.TypeName}) updated - {ModelResources.EntityType.TagType.Capital} overview {(type.ShowInOverview ? "now shown" : "no longer shown")}",
                                        0, ProgressLogged.Yes);
                            }
                            else
                                attributes.Add(oldAttr);
                        }
                    }
                }
                if (changed)
                {
                    if (removed)
                        _RemoveAttributeUsage((IAttributesEntity)jump);
                    jump.SetAttributes(attributes);
                    if (removed)
                        _AddAttributeUsage(jump);
                    _AddUpdateId(jump.EntityId);
                }
            }
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation


            TracePostProcessing?.TraceVerbose($"{TracePre} Post processed attributes");
        }

        /// <summary>
        /// Filter entities to conform to permissions.
        /// </summary>
        public bool PermissionFilterEntities(IPermissionsHelper helper, EffectivePermissions effectivePermissions)
        {
            if (effectivePermissions == null)
                return false;

            var trace = TraceContainment;

#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            // Athletes are filtered first. Their recordings, tests and media are removed with
            // them, so the later queries only check records that are still in the cache.
            var athletesToRemove = FindRecords<Athlete>(EntityType.Athlete, athlete => !_CheckEntityReadPermission(helper, effectivePermissions, athlete)).ToList();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            if (athletesToRemove.Count != 0)
            {
                trace?.TraceVerbose($"{TracePre} Permission filtering {athletesToRemove.Count} athlete{(athletesToRemove.Count == 1 ? "" : "s")}");
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                foreach (var athlete in athletesToRemove)
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    UnlinkEntity(athlete, true);
                trace?.TraceVerbose($"{TracePre} Permission filtered {athletesToRemove.Count} athlete{(athletesToRemove.Count == 1 ? "" : "s")}");
            }

#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            var recordingsToRemove = FindRecords<Recording>(EntityType.Recording, recording => !_CheckEntityReadPermission(helper, effectivePermissions, recording)).ToList();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            if (recordingsToRemove.Count != 0)
            {
                trace?.TraceVerbose($"{TracePre} Permission filtering {recordingsToRemove.Count} recording{(recordingsToRemove.Count == 1 ? "" : "s")}");
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                foreach (var recording in recordingsToRemove)
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    UnlinkEntity(recording, true);
                trace?.TraceVerbose($"{TracePre} Permission filtered {recordingsToRemove.Count} recording{(recordingsToRemove.Count == 1 ? "" : "s")}");
            }

#pragma warning disable HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            var testsToRemove = FindRecords<Jump>(EntityType.Test, jump => !_CheckEntityReadPermission(helper, effectivePermissions, jump)).ToList();
#pragma warning restore HeapAnalyzerClosureCaptureAllocation // Closure Capture Allocation
            if (testsToRemove.Count != 0)
            {
                trace?.TraceVerbose($"{TracePre} Permission filtering {testsToRemove.Count} test{(testsToRemove.Count == 1 ? "" : "s")}");
#pragma warning disable HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                foreach (var test in testsToRemove)
#pragma warning restore HeapAnalyzerForeachAllocationHint // (ForEach) Potential Heap Allocation
                    UnlinkEntity(test, true);
                trace?.TraceVerbose($"{TracePre} Permission filtered {testsToRemove.Count} test{(testsToRemove.Count == 1 ? "" : "s")}");
            }

            return athletesToRemove.Count != 0 || recordingsToRemove.Count != 0 || testsToRemove.Count != 0;
        }

        /// <summary>
        /// Determine whether the given permission helper and entity is correct.
        /// </summary>
        private bool _CheckEntityReadPermission(IPermissionsHelper helper, EffectivePermissions effectivePermissions, IEntity entity)
        {
            // A new id finder is built for each entity check.
            var athleteAndAttributeIds = new FindAthleteAttributeIds(helper, this);
            return helper.CheckEntityReadPermission(effectivePermissions, entity, athleteAndAttributeIds);
        }
        #endregion

        #region Display
        /// <summary>
        /// Determines basic information about a cache.
        /// </summary>
        /// <returns></returns>
        public string GetInfo(ClientCacheInfoFlag flags, string joiner = ", ",
            EntityTypeFlag individualEntities = EntityTypeFlags.AllData)
        {
            var parts = new List<string>();
            if (flags.HasFlag(ClientCacheInfoFlag.Overall))
            {
                var updatedCount = UpdatedCount;
                var removedCount = flags.HasFlag(ClientCacheInfoFlag.Removed) ? RemovedCount : 0;
                var hiddenCount = flags.HasFlag(ClientCacheInfoFlag.Hidden) ? HiddenCount : 0;
                var loadedCount = flags.HasFlag(ClientCacheInfoFlag.Loaded) ? LoadedCount : 0;
                var filteredCount = flags.HasFlag(ClientCacheInfoFlag.Filtered) ? FilteredCount : 0;
                // Counts the caller did not ask for are zero, so they add no text. When everything
                // is zero, the result is the "0 records" text.
                if (updatedCount + removedCount + hiddenCount + loadedCount + filteredCount > 0)
                {
                    var firstParts = new List<string>();
                    var secondParts = new List<string>();

                    // Actual updated
                    if (updatedCount != 0)
                        firstParts.Add($"{updatedCount} {(updatedCount == 1 ? ResourcesClient.CACHE_RECORD : ResourcesClient.CACHE_RECORD_PLURAL)}");

                    // Removed
                    if (removedCount != 0)
                    {
                        // The first count shown gets the record noun. Later counts go in brackets.
                        // For example: "7 records (2 removed, 1 hidden)".
                        if (firstParts.Count == 0)
                            firstParts.Add($"{removedCount} {(removedCount == 1 ? ResourcesClient.CACHE_RECORD : ResourcesClient.CACHE_RECORD_PLURAL)} {ResourcesClient.CACHE_REMOVED}");
                        else
                            secondParts.Add($"{removedCount} {ResourcesClient.CACHE_REMOVED}");
                    }

                    // Hidden
                    if (hiddenCount != 0)
                    {
                        if (firstParts.Count == 0)
                            firstParts.Add($"{hiddenCount} {(hiddenCount == 1 ? ResourcesClient.CACHE_RECORD : ResourcesClient.CACHE_RECORD_PLURAL)} {ResourcesClient.CACHE_HIDDEN}");
                        else
                            secondParts.Add($"{hiddenCount} {ResourcesClient.CACHE_HIDDEN}");
                    }

                    // Loaded
                    if (loadedCount != 0)
                    {
                        if (firstParts.Count == 0)
                            firstParts.Add($"{loadedCount} {(loadedCount == 1 ? ResourcesClient.CACHE_RECORD : ResourcesClient.CACHE_RECORD_PLURAL)} {ResourcesClient.CACHE_LOADED}");
                        else
                            secondParts.Add($"{loadedCount} {ResourcesClient.CACHE_LOADED}");
                    }

                    // Filtered
                    if (filteredCount != 0)
                    {
                        if (firstParts.Count == 0)
                            firstParts.Add($"{filteredCount} {(filteredCount == 1 ? ResourcesClient.CACHE_RECORD : ResourcesClient.CACHE_RECORD_PLURAL)} {ResourcesClient.CACHE_FILTERED}");
                        else
                            secondParts.Add($"{filteredCount} {ResourcesClient.CACHE_FILTERED}");
                    }

                    if (secondParts.Count == 0)
                        parts.Add(string.Join(", ", firstParts));
                    else
                        parts.Add($"{string.Join(", ", firstParts)} ({string.Join(", ", secondParts)})");
                }
            }
            if (flags.HasFlag(ClientCacheInfoFlag.Individual))
            {
                foreach (var entity in EntityTypeExtensions.EntityTypeList().Where(t => t.MatchFlag(individualEntities)))
                {
                    var updated = GetUpdatedCount(entity);
                    var removed = flags.HasFlag(ClientCacheInfoFlag.Removed) ? GetRemovedCount(entity) : 0;
                    var hidden = flags.HasFlag(ClientCacheInfoFlag.Hidden) ? GetHiddenCount(entity) : 0;
                    var loaded = flags.HasFlag(ClientCacheInfoFlag.Loaded) ? GetLoadedCount(entity) : 0;
                    var filtered = flags.HasFlag(ClientCacheInfoFlag.Filtered) ? GetFilteredCount(entity) : 0;
                    if (updated + removed + hidden + loaded + filtered != 0)
                    {
                        var firstParts = new List<string>();
                        var secondParts = new List<string>();

                        // Actual updated
                        if (updated != 0)
                            firstParts.Add($"{updated} {entity.ToValueString(updated == 1 ? "" : "Plural")}");

                        // Removed
                        if (removed != 0)
                        {
                            if (firstParts.Count == 0)
                                firstParts.Add($"{removed} {entity.ToValueString(removed == 1 ? "" : "Plural")} {ResourcesClient.CACHE_REMOVED}");
                            else
                                secondParts.Add($"{removed} {ResourcesClient.CACHE_REMOVED}");
                        }

                        // Hidden
                        if (hidden != 0)
                        {
                            if (firstParts.Count == 0)
                                firstParts.Add($"{hidden} {entity.ToValueString(hidden == 1 ? "" : "Plural")} {ResourcesClient.CACHE_HIDDEN}");
                            else
                                secondParts.Add($"{hidden} {ResourcesClient.CACHE_HIDDEN}");
                        }

                        // Loaded
                        if (loaded != 0)
                        {
                            if (firstParts.Count == 0)
                                firstParts.Add($"{loaded} {entity.ToValueString(loaded == 1 ? "" : "Plural")} {ResourcesClient.CACHE_LOADED}");
                            else
                                secondParts.Add($"{loaded} {ResourcesClient.CACHE_LOADED}");
                        }

                        // Filtered
                        if (filtered != 0)
                        {
                            if (firstParts.Count == 0)
                                firstParts.Add($"{filtered} {entity.ToValueString(filtered == 1 ? "" : "Plural")} {ResourcesClient.CACHE_FILTERED}");
                            else
                                secondParts.Add($"{filtered} {ResourcesClient.CACHE_FILTERED}");
                        }

                        if (secondParts.Count == 0)
                            parts.Add(string.Join(", ", firstParts));
                        else
                            parts.Add($"{string.Join(", ", firstParts)} ({string.Join(", ", secondParts)})");
                    }
                }
            }

            // Parts are joined with the caller's joiner. Within a part, a comma is always used.
            var resultText = parts.Count == 0 ? $"0 {ResourcesClient.CACHE_RECORD_PLURAL}" : string.Join(joiner, parts);
            return (flags.HasFlag(ClientCacheInfoFlag.Type) ? $"{Access.SourceType.ToValueString()} - {resultText}" : resultText).CapitaliseFirst();
        }

        public override string ToString()
        {
            return GetInfo(ClientCacheInfoFlag.All);
        }
        #endregion
    }
}
