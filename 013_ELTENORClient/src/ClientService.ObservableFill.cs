using System;
using System.Collections.Generic;
using System.Linq;
using LorreTra.ClientModel;
using ELTENOR.Model;
using System.Threading.Tasks;
using ELTENOR.ImportExport;
using System.Threading;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Sample;
using ELTENOR.Evaluation;
using Serilog;
using ELTENOR.Core;

namespace ELTENOR.Client
{
    /// <summary>
    /// A client service built up from objects
    /// </summary>
    public partial class ClientService: BaseService
        , IClientService
        , IClientControl
        , IClientStatus
        , IClientPermission
        , IClientAccess
        , IClientRegister
    {
        #region Private Generic Methods

        /// <summary>
        /// Helper method for checking whether an individual entity is in the cache but not yet in the dictionary
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type">type of entity that this will apply for</param>
        /// <param name="checkType">if set then check the type must equal the type</param>
        /// <param name="current">dictionary of existing objects</param>
        /// <param name="id">the id of entity to use</param>
        /// <param name="get">function for getting record from entity id</param>
        /// <returns></returns>
        private bool FillGet<T>(EntityType type, bool checkType, 
            Dictionary<EntityId, T> current, 
            EntityId id, 
            Func<EntityId, T> get
            ) where T : class, IEntity
        {
            // With checkType set, an id of another entity type is never added, whatever the cache
            // holds.
            if(checkType && id.Entity != type)
            {
                return false;
            }
            else if (!current.ContainsKey(id) && _cache.GetEntityExists(id))
            {
                // The entity must exist in the cache and also be returned by the getter; a getter
                // that filters it out (hidden, other scope or athlete) keeps it out of the
                // dictionary.
                return get(id) != null;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Helper method for checking whether an individual entity entry should be removed from dictionary
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type">type of entity that this will apply for</param>
        /// <param name="checkType">if set then check the type must equal the type</param>
        /// <param name="current">dictionary of existing objects</param>
        /// <param name="id">the id of entity to use</param>
        /// <param name="get">function for getting record from entity id</param>
        /// <returns></returns>
        private bool FillRemove<T>(EntityType type,
            bool checkType,
            Dictionary<EntityId, T> current,
            EntityId id, 
            Func<EntityId, T> get)
             where T : class, IEntity
        {
            if (checkType && id.Entity != type)
            {
                return false;
            }
            else if (current.ContainsKey(id))
            {
                // A listed entry is removed when the cache no longer has it or when the getter now
                // filters it out, so an entity moved to another athlete or scope leaves lists it
                // no longer matches.
                return !_cache.GetEntityExists(id) || get(id) == null;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Helper method for getting an individual entity, optionally as a copy
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">the id of entity to use</param>
        /// <param name="get">function for getting record from entity id</param>
        /// <param name="copy">when getting object make a copy rather than original</param>
        /// <returns></returns>
        private T FillCopy<T>(EntityId id,
            Func<EntityId, T> get,
            bool copy)
             where T : class, IEntity
        {
            // Without copy the cached object itself is returned, so changes to it are seen by
            // everything else holding it.
            if (!copy)
                return get(id);

            var value = get(id);
            // A missing record stays null instead of being copied.
            if (value == null)
                return null;
            return value.CopyRecord<T>(EntityParts.All);
        }

        /// <summary>
        /// Helper method to fill entity item from id where the value will always be avaliable
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <param name="current">item currently in list</param>
        /// <param name="id">entity id for item</param>
        /// <returns></returns>
        private T FillItem<T>(
            Dictionary<EntityId, T> current,
            EntityId id) where T : class, IEntity
        {
            // No type check or cache lookup is done here; an id not in the dictionary gives
            // whatever FindValue returns for a missing key.
            return current.FindValue(id);
        }
        #endregion

        #region Private Update Methods

        /// <summary>
        /// Fill attribute type map
        /// </summary>
        /// <param name="ids">ids to update</param>
        /// <param name="target">Target to fill if present can be null to fill all targets</param>
        /// <param name="loaded">if set then the items are filled as loaded</param>
        private void _UpdateObservableAttributeType(List<EntityId> ids, ObservableCollectionEx<AttributeTypeExtra> target, bool loaded)
        {
            // Fill in ALL attribute types by default
            var observable = _ObservableAttributeTypes(false);
            // A null target refreshes every collection; otherwise only the collection that is that
            // target is refreshed. The general collection is only filled if it already exists,
            // since it is fetched with false.
            if (observable != null && (target == null || target == observable))
                _FillTarget(observable,
                    ids,
                    EntityType.AttributeType,
                    () => _cache?.GetVisibleAttributeTypes().Select(v => AttributeTypeExtra.FromModel(this, v)),
                    id => AttributeTypeExtra.FromModel(this, _cache?.GetVisibleRecord<ELTENOR.Model.AttributeType>(id)),
                    loaded, false
                    );

            // Then fill in attribute types for specific scopes
            foreach (var value in _GetAttributeTypeScopeMap())
                if (target == null || target == value.Value)
                    _FillTarget(value.Value,
                        ids,
                        EntityType.AttributeType,
                        () => _cache?.GetVisibleAttributeTypesByScope(value.Key.Item1, value.Key.Item2).Select(v => AttributeTypeExtra.FromModel(this, v)),
                        id => AttributeTypeExtra.FromModel(this, _cache?.GetVisibleRecord<ELTENOR.Model.AttributeType>(id)?.Filter(e => e.Scope == value.Key.Item1 && (!value.Key.Item2 || _cache.IsAttributeTypeUsed(e.EntityId)))),
                        loaded, false
                        );
        }

        /// <summary>
        /// Fill observable attribute value collection
        /// </summary>
        /// <param name="ids">ids to update</param>
        /// <param name="target">Target to fill if present can be null to fill all targets</param>
        /// <param name="loaded">if set then the items are filled as loaded</param>
        private void _UpdateObservableAttributeValue(List<EntityId> ids, ObservableCollectionEx<AttributeValueExtra> target, bool loaded)
        {
            // Fill all attributes by default
            var observable = _ObservableAttributeValues(false);
            // Same rule as for attribute types: a null target refreshes all attribute value
            // collections, otherwise only the matching one.
            if (observable != null && (target == null || target == observable))
                _FillTarget(observable,
                    ids,
                    EntityType.AttributeValue,
                    () => _cache?.GetVisibleAttributeValues().Select(v => AttributeValueExtra.FromModel(this, v)),
                    id => AttributeValueExtra.FromModel(this, _cache?.GetVisibleRecord<ELTENOR.Model.AttributeValue>(id)),
                    loaded, false
                    );

            // Then fill specific attributes for attribute types
            foreach (var value in _GetAttributeValueMap())
                if (target == null ||  target == value.Value)
                    _FillTarget(value.Value,
                        ids,
                        EntityType.AttributeValue,
                        () => _cache?.GetVisibleAttributeValuesByTypeId(value.Key.Item1, value.Key.Item2).Select(v => AttributeValueExtra.FromModel(this, v)),
                        id => AttributeValueExtra.FromModel(this, _cache?.GetVisibleRecord<ELTENOR.Model.AttributeValue>(id)?.Filter(e => e.TypeId == value.Key.Item1 && (!value.Key.Item2 || _cache.IsAttributeValueUsed(e.EntityId)))),
                        loaded, false);
        }

        /// <summary>
        /// Fill observable recordings
        /// </summary>
        /// <param name="ids">ids to update</param>
        /// <param name="target">Target to fill if present can be null to fill all targets</param>
        /// <param name="loaded">if set then the recording is filled as loaded</param>
        private void _UpdateObservableRecording(List<EntityId> ids, ObservableCollectionEx<Recording> target, bool loaded)
        {
            // Fill general list of recordings
            var observable = _ObservableRecordings(false);
            // Recordings and the lists below pass true as the last argument to _FillTarget, where
            // attribute types and values pass false.
            if (observable != null && (target == null || target == observable))
                _FillTarget(observable,
                    ids,
                    EntityType.Recording,
                    () => _cache?.GetVisibleRecordings(),
                    id => _cache?.GetVisibleRecord<ELTENOR.Model.Recording>(id),
                    loaded, true);

            // Fill recordings map
            foreach (var value in _GetRecordingMap())
                if (target == null ||  target == value.Value)
                    _FillTarget(value.Value,
                        ids,
                        EntityType.Recording,
                        () => _cache?.GetVisibleRecordingsByAthleteId(value.Key),
                        id => _cache?.GetVisibleRecord<ELTENOR.Model.Recording>(id)?.Filter(e => e.AthleteId == value.Key),
                        loaded, true);
        }

        /// <summary>
        /// Fills observable jump collection.
        /// 
        /// </summary>
        /// <param name="ids">ids to update</param>
        /// <param name="target">Target to fill if present can be null to fill all targets</param>
        /// <param name="loaded">if set then the jump is filled as loaded</param>
        private void _UpdateObservableTest(List<EntityId> ids, ObservableCollectionEx<Jump> target, bool loaded)
        {
            // Fill general list of jumps
            var observable = _ObservableTests(false);
            if (observable != null && (target == null || target == observable))
                _FillTarget(observable,
                    ids,
                    EntityType.Test,
                    () => _cache?.GetVisibleTests(),
                    id => _cache?.GetVisibleRecord<ELTENOR.Model.Jump>(id),
                    loaded, true);

            // Fill specified jumps
            foreach (var value in _GetTestMap())
                if (target == null ||  target == value.Value)
                    _FillTarget(value.Value,
                        ids,
                        EntityType.Test,
                        () => _cache?.GetVisibleTestsByAthleteId(value.Key),
                        id => _cache?.GetVisibleRecord<ELTENOR.Model.Jump>(id)?.Filter(e => e.AthleteId == value.Key),
                        loaded, true);

             // Fill jumps by athlete id
             foreach (var value in _GetTestExtraMap())
                if (target == null ||  target == value.Value.Item1)
                    _FillTarget(value.Value.Item1,
                        ids, 
                        EntityType.Test,
                        () => _cache?.GetVisibleTestsByAthleteIds(value.Value.Item2.AthleteIds),
                        id => _cache?.GetVisibleRecord<ELTENOR.Model.Jump>(id)?.Filter(e => ClientCache.FilterTestByAthleteIds(e, value.Value.Item2.AthleteIds)),
                        loaded, true);
        }

        /// <summary>
        /// Fills observable jump recording collections.
        /// </summary>
        /// <param name="ids">ids to update</param>
        /// <param name="target">Target to fill if present can be null to fill all targets</param>
        /// <param name="loaded">if set then the jump is filled as loaded</param>
        private void _UpdateObservableTestRecording(List<EntityId> ids, ObservableCollectionEx<JumpRecording> target, bool loaded)
        { 
            // Fill jumps by athlete id
             foreach (var value in _GetTestRecordingExtraMap())
                if (target == null ||  target == value.Value.Item1)
                    _FillTarget(value.Value.Item1,
                        ids, 
                        EntityType.Test,
                        () => _cache?.GetVisibleTestRecordingsByAthleteIds(value.Value.Item2.AthleteIds),
                        id => _cache?.GetVisibleTestRecordingByJumpId(id)?.Filter(e => ClientCache.FilterTestByAthleteIds(e.Item, value.Value.Item2.AthleteIds)),
                        loaded, true);
        }
        /// <summary>
        /// Special method to determine hidden entities
        /// </summary>
        /// <param name="ids">ids to update</param>
        /// <param name="target">Target to fill if present can be null to fill all targets</param>
        /// <param name="loaded">if set then the entity is filled as loaded</param>
        private void _UpdateObservableHiddenEntities(List<EntityId> ids, ObservableCollectionEx<IEntity> target, bool loaded)
        {
            // Fill list of hidden entities
            var observable = _ObservableHiddenEntities(false);
            // Hidden entities span all entity types, so EntityType.None is passed and an id
            // counts only while its action in the cache is marked hidden.
            if (observable != null && (target == null || target == observable))
                _FillTarget(observable,
                    ids,
                    EntityType.None, 
                    () => _cache?.FindHidden(),
                    id => _cache?.GetAction(id)?.Filter(a => a.IsHidden)?.Value,
                    loaded, true);
        }
        #endregion

        #region Private Load Methods
        /// <summary>
        /// Load asynchronously a recording based on the id
        /// </summary>
        /// <param name="importCache">cache being imported into</param>
        /// <param name="context">client context</param>
        /// <param name="sourceProvider">provider of the source</param>
        /// <param name="sourceUpdater">progress updater of the source</param>
        /// <param name="id">id of the recording</param>
        /// <param name="preupdater">progress updater used before loading</param>
        /// <returns></returns>
        private async Task<Recording> GetRecordingAsync(ClientCache importCache,
            IClientContext context,
            IClientProvider sourceProvider,
            IProgressUpdater sourceUpdater,
            Guid id, IProgressUpdater preupdater)
        {
            // The loaded result is cast to Recording; a null result or a value of another type
            // yields null, and both are passed on to the caller as null rather than thrown.
            var recording = (await _taskQueryGetLoaded(context, sourceProvider, sourceUpdater, EntityId.FromValue(EntityType.Recording, id), true, preupdater, true, false).ConfigureAwait(false))?.Value as Recording;
            // The loaded recording takes the access of the import cache, so it is treated under
            // the same access as the records being imported alongside it.
            recording?.SetAccess(importCache.Access, false);
            return recording;
        }

        #endregion

        #region Private Import Methods

        /// <summary>
        /// Release the import cache and clear the import id map
        /// </summary>
        /// <param name="importCache">cache used for the import</param>
        /// <param name="importIdMap">id map used for the import</param>
        private static void _ReleaseImport(ClientCache importCache, ClientCacheIdMultiMap importIdMap)
        {
            // The import cache is disposed and the id map cleared together; either may be null,
            // for example when an import fails before both are created.
            importCache?.Dispose();
            importIdMap?.Clear();
        }

        /// <summary>
        /// Find destination identifier and check the context first before finding it in the map or returning null
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="context"></param>
        /// <param name="importIdMap">map of source ids to destination ids</param>
        /// <returns></returns>
        private EntityId _FindDestIdLocked(EntityId sourceId, IClientTranslate context, ClientCacheIdMultiMap importIdMap)
        {
            // The whole lookup runs under the cache lock so the destination entity, its owner or
            // its recording cannot change between the reads below.
            using (_cacheLocker.Lock())
            {
                // Get import context and check the destination id first
                var importContext = context?.Context as ClientImportContext;
                // Without an import context or a destination id on it, the context cannot supply a
                // target, so the first main id mapped for the source is used; this is null when
                // the map holds none.
                if (importContext == null || importContext.DestId == null)
                    return importIdMap.FindMainIds(sourceId).FirstOrDefault();

                // Based on the tranlate type get the destination id
                EntityId destId = null;
                // Each translate type reads the destination differently: Owned uses the owner of
                // the destination entity, Linked uses the recording of the destination jump, and
                // Importable uses the destination id itself. Any other type leaves destId null and
                // falls through to the id map.
                switch (context.Type)
                {
                    case ClientTranslateType.Owner:
                        // Each step of this chain can yield null (no cache, no entity, no owner),
                        // and any null sends the lookup back to the id map.
                        destId = _cache?.GetEntity(importContext.DestId)?.Owner?.EntityId;
                        break;
                    case ClientTranslateType.Link:
                        destId = _cache?.GetRecord<Jump>(importContext.DestId)?.Recording?.EntityId;
                        break;
                    case ClientTranslateType.Self:
                        destId = importContext.DestId;
                        break;
                }

                // If no destination id return the first id in the id map
                if (destId != null)
                    return destId;
                else
                    return importIdMap.FindMainIds(sourceId).FirstOrDefault();
            }
        }
        #endregion

    }
}
