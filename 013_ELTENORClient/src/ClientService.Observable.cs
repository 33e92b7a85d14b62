/*
 * Moves pending cache changes into the observable collections that views bind to, and raises an
 * Update event for what changed. PromptCache takes a snapshot of the pending ids, per-type flags
 * and loaded/updated type masks under _cacheLocker and clears them. For each entity type it then
 * calls a _Prompt method, doing a full refill when that type was loaded and an incremental one
 * with the changed ids otherwise. Collections are held through WeakReference slots or keyed maps,
 * so they can be collected once no view holds them. The _Observable helpers find or create them
 * and fill new ones through a prompt callback; _FillTarget performs the fill itself.
 */
#region Using Directives

using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

#endregion

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService
    {
        #region Prompt

        private void PromptCache()
        {
            HashSet<EntityId> updates;
            Dictionary<EntityType, CacheEntityUpdateFlag> flags;
            EntityTypeFlag updated;
            EntityTypeFlag loaded = 0;
            using (_cacheRateLimitLocker.Lock())
            {
                _cacheRateLimitedPrompt = 0;
            }
            updates = null;
            flags = null;
            updated = 0;
            // The pending fields are read and reset in one locked step, so this run works on its
            // own snapshot and any change recorded afterwards starts from empty fields.
            using (var auto = _cacheLocker.Lock())
            {
                // Returns before anything is cleared, so a pending id set and flags left with both
                // masks at zero stay in place for a later run, and _updateCacheInfo is not called.
                if (_cacheUpdated == 0 && _cacheLoaded == 0) { return; }
                updates = _cacheUpdates;
                flags = _cacheUpdateFlags;
                updated = _cacheUpdated;
                loaded = _cacheLoaded;
                _cacheUpdates = null;
                _cacheUpdateFlags = null;
                _cacheUpdated = 0;
                _cacheLoaded = 0;
            }

            _updateCacheInfo();

            // automatically handles Loaded for target types
            if (loaded.MatchOne(EntityTypeFlag.Athlete))
            {
                // A load takes precedence over updates for the same type: the full refill (null
                // ids, loaded true) already reflects them, so the update ids are not used. The
                // incremental branch also needs a non-null id set.
                _PromptAthletes(null, null, true);
            }
            else if (updated.MatchOne(EntityTypeFlag.Athlete) && updates != null)
            {
                _PromptAthletes(null, updates.Where(id => id.Entity == EntityType.Athlete), false);
            }

            // The check uses the Media type group, but only ids whose entity is TestMedia pass the
            // filter into the incremental fill.
            if (loaded.MatchOne(EntityTypeFlags.Media))
            {
                _PromptAthleteMedia(null, null, true);
            }
            else if (updated.MatchOne(EntityTypeFlags.Media) && updates != null)
            {
                _PromptAthleteMedia(null, updates.Where(id => id.Entity == EntityType.TestMedia), false);
            }

            if (loaded.MatchOne(EntityTypeFlag.AttributeType))
            {
                _PromptAttributeTypes(null, null, true);
            }
            else if (updated.MatchOne(EntityTypeFlag.AttributeType) && updates != null)
            {
                _PromptAttributeTypes(null, updates.Where(id => id.Entity == EntityType.AttributeType), false);
            }

            if (loaded.MatchOne(EntityTypeFlag.AttributeValue))
            {
                _PromptAttributeValues(null, null, true);
            }
            else if (updated.MatchOne(EntityTypeFlag.AttributeValue) && updates != null)
            {
                _PromptAttributeValues(null, updates.Where(id => id.Entity == EntityType.AttributeValue), false);
            }

            if (loaded.MatchOne(EntityTypeFlag.Recording))
            {
                _PromptRecordings(null, null, true);
            }
            else if (updated.MatchOne(EntityTypeFlag.Recording) && updates != null)
            {
                _PromptRecordings(null, updates.Where(id => id.Entity == EntityType.Recording), false);
            }

            // The Test type drives two lists: tests and test recordings are both refilled from the
            // same Test ids.
            if (loaded.MatchOne(EntityTypeFlag.Test))
            {
                _PromptTests(null, null, true);
                _PromptTestRecordings(null, null, true);
            }
            else if (updated.MatchOne(EntityTypeFlag.Test) && updates != null)
            {
                _PromptTests(null, updates.Where(id => id.Entity == EntityType.Test), false);
                _PromptTestRecordings(null, updates.Where(id => id.Entity == EntityType.Test), false);
            }

            // The hidden list covers the whole AllData group, so ids of any type in that group are
            // passed on, not just one type.
            if (loaded.MatchOne(EntityTypeFlags.AllData))
            {
                _PromptHidden(null, null, true);
            }
            else if (updated.MatchOne(EntityTypeFlags.AllData) && updates != null)
            {
                _PromptHidden(null, updates.Where(id => id.Entity.MatchFlag(EntityTypeFlags.AllData)), false);
            }

            // Only types whose flag value passes HasUpdateFlag count as updated for the event. For
            // example, if only Athlete ids changed and their flag fails HasUpdateFlag with nothing
            // loaded, the lists are still refreshed but no Update is raised.
            EntityTypeFlag fupdated = flags != null ? 
                flags.Where(p => HasUpdateFlag(p.Value)).Select(p => p.Key).ToFlags() : 0;
            if (fupdated != 0 || loaded != 0)
            {
                // The event is raised through DispatcherService.TestInvoke with the same fupdated
                // and loaded masks that chose the refills above.
                DispatcherService.TestInvoke(() => { Update?.Invoke(this, new UpdateEventArgs(fupdated, loaded)); }, "PromptCache");
            }
        }



        #endregion

        #region Observable

        /// <summary>
        /// Returns the collection from the slot while it is still alive, without running prompt. If
        /// it has been collected, it returns null when create is false. Otherwise it puts a new
        /// collection in the slot and fills it once through prompt.
        /// </summary>
        private ObservableCollectionEx<T> _BasicObservable<T>(bool create, 
            WeakReference<ObservableCollectionEx<T>> cache,
            Action<ObservableCollectionEx<T>> prompt)
        {
            ObservableCollectionEx<T> target = null;
            using (_cacheLocker.Lock())
            {
                if (cache.TryGetTarget(out target)) { return target; }
                if (!create) { return target; }
                target = new ObservableCollectionEx<T>();
                cache.SetTarget(target);
            }
            // prompt runs after the lock is released; the typed prompts reach _FillTarget, which
            // takes _cacheLocker again.
            if (prompt != null) { prompt(target); }
            return target;
        }

        /// <summary>
        /// Like _BasicObservable, but with one weak slot per key. Dead entries are pruned first,
        /// and because create is fixed to true, a missing or collected entry always gets a new
        /// collection, which prompt then fills.
        /// </summary>
        private ObservableCollectionEx<T> _KeyedObservable<T, K>(K key, Dictionary<K, WeakReference<ObservableCollectionEx<T>>> cachemap, 
            Action<ObservableCollectionEx<T>> prompt)
        {
            bool create = true;
            _CleanObservableMap(cachemap);
            ObservableCollectionEx<T> target = null;
            using (_cacheLocker.Lock())
            {
                WeakReference<ObservableCollectionEx<T>> cache = null;
                bool keyed = cachemap.TryGetValue(key, out cache);
                if (cache != null && cache.TryGetTarget(out target)) { return target; }
                if (!create) { return target; }
                target = new ObservableCollectionEx<T>();
                // An entry can still exist with a dead target when it was collected between the
                // prune and this lock; its slot is reused instead of adding a duplicate key.
                if (keyed) { cache.SetTarget(target); }
                else { cachemap.Add(key, new WeakReference<ObservableCollectionEx<T>>(target)); }
            }
            if (prompt != null) { prompt(target); }
            return target;
        }

        /// <summary>
        /// Returns strong references to the collections still alive, so the caller can use them
        /// without them being collected during the loop. Keys whose target has died are left out.
        /// </summary>
        private Dictionary<K, ObservableCollectionEx<T>> _GetObservableMap<T, K>(Dictionary<K, WeakReference<ObservableCollectionEx<T>>> cachemap)
        {
            _CleanObservableMap(cachemap);
            var map = new Dictionary<K, ObservableCollectionEx<T>>();
            using (_cacheLocker.Lock())
            {
                foreach (K key in cachemap.Keys)
                {
                    ObservableCollectionEx<T> target = null;
                    if (cachemap[key].TryGetTarget(out target))
                    {
                        map.Add(key, target);
                    }
                }
            }
            return map;
        }

        private void _CleanObservableMap<T, K>(Dictionary<K, WeakReference<ObservableCollectionEx<T>>> cachemap)
        {
            using (_cacheLocker.Lock())
            {
                // Keys are copied to a list first because removing from a Dictionary while
                // enumerating its Keys throws.
                foreach (K key in cachemap.Keys.ToList())
                {
                    ObservableCollectionEx<T> target = null;
                    if (!cachemap[key].TryGetTarget(out target))
                    {
                        cachemap.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Keyed lookup whose entries also carry extra data of type E. When the key already exists,
        /// only the collection is replaced; the extra stored with the first entry is kept, and the
        /// extra passed in is ignored.
        /// </summary>
        private ObservableCollectionEx<T> _KeyedObservableExtra<T, K, E>(K key, Dictionary<K, Tuple<WeakReference<ObservableCollectionEx<T>>, E>> cachemap,
            Action<ObservableCollectionEx<T>> prompt, E extra)
        {
            bool create = true;
            _CleanObservableMapExtra(cachemap);
            ObservableCollectionEx<T> target = null;
            using (_cacheLocker.Lock())
            {
                Tuple<WeakReference<ObservableCollectionEx<T>>, E> tuple = null;
                bool keyed = cachemap.TryGetValue(key, out tuple);
                if (tuple != null && tuple.Item1 != null && tuple.Item1.TryGetTarget(out target)) { return target; }
                if (!create) { return target; }
                target = new ObservableCollectionEx<T>();
                if (keyed) { tuple.Item1.SetTarget(target); }
                else { cachemap.Add(key, Tuple.Create(new WeakReference<ObservableCollectionEx<T>>(target), extra)); }
            }
            if (prompt != null) { prompt(target); }
            return target;
        }

        /// <summary>
        /// Snapshot of the live collections paired with their stored extra data, pruned the same
        /// way as _GetObservableMap.
        /// </summary>
        private Dictionary<K, Tuple<ObservableCollectionEx<T>, E>> _GetObservableMapExtra<T, K, E>(Dictionary<K, Tuple<WeakReference<ObservableCollectionEx<T>>, E>> cachemap)
        {
            _CleanObservableMapExtra(cachemap);
            var map = new Dictionary<K, Tuple<ObservableCollectionEx<T>, E>>();
            using (_cacheLocker.Lock())
            {
                foreach (K key in cachemap.Keys)
                {
                    ObservableCollectionEx<T> target = null;
                    Tuple<WeakReference<ObservableCollectionEx<T>>, E> tuple = cachemap[key];
                    if (tuple.Item1.TryGetTarget(out target))
                    {
                        map.Add(key, Tuple.Create(target, tuple.Item2));
                    }
                }
            }
            return map;
        }

        private void _CleanObservableMapExtra<T, K, E>(Dictionary<K, Tuple<WeakReference<ObservableCollectionEx<T>>, E>> cachemap)
        {
            using (_cacheLocker.Lock())
            {
                foreach (K key in cachemap.Keys.ToList())
                {
                    ObservableCollectionEx<T> target = null;
                    if (!cachemap[key].Item1.TryGetTarget(out target))
                    {
                        cachemap.Remove(key);
                    }
                }
            }
        }

        #endregion

        #region -Typed OCE-

        /// <summary>
        /// Each typed wrapper passes a prompt with null ids and loaded false, so a newly created
        /// collection gets a full copy of the visible records.
        /// </summary>
        private ObservableCollectionEx<Athlete> _ObservableAthletes(bool create)
        {
            return _BasicObservable(create, _cacheAthletes, target => _PromptAthletes(target, null));
        }

        private ObservableCollectionEx<AthleteMedia> _ObservableAthleteMedia(bool create)
        {
            return _BasicObservable(create, _cacheAthleteMedia, target => _PromptAthleteMedia(target, null));
        }

        private ObservableCollectionEx<AttributeTypeExtra> _ObservableAttributeTypes(bool create)
        {
            return _BasicObservable(create, _cacheAttributeTypes, target => _PromptAttributeTypes(target, null));
        }

        /// <summary>
        /// The key only picks the weak slot. The new collection is filled by the same prompt call
        /// as the unkeyed one, with that collection as the target.
        /// </summary>
        private ObservableCollectionEx<AttributeTypeExtra> _ObservableAttributeTypes(Tuple<AttributeScope, bool> key)
        {
            return _KeyedObservable(key, _cacheAttributeTypeScopeMap, target => _PromptAttributeTypes(target, null));
        }
        private Dictionary<Tuple<AttributeScope, bool>, ObservableCollectionEx<AttributeTypeExtra>> _GetAttributeTypeScopeMap()
        {
            return _GetObservableMap(_cacheAttributeTypeScopeMap);
        }
        private void _CleanAttributeTypeScopeMap()
        {
            _CleanObservableMap(_cacheAttributeTypeScopeMap);
        }

        private ObservableCollectionEx<AttributeValueExtra> _ObservableAttributeValues(bool create)
        {
            return _BasicObservable(create, _cacheAttributeValues, target => _PromptAttributeValues(target, null));
        }

        private ObservableCollectionEx<AttributeValueExtra> _ObservableAttributeValues(Tuple<Guid, bool> key)
        {
            return _KeyedObservable(key, _cacheAttributeValueMap, target => _PromptAttributeValues(target, null));
        }
        private Dictionary<Tuple<Guid, bool>, ObservableCollectionEx<AttributeValueExtra>> _GetAttributeValueMap()
        {
            return _GetObservableMap(_cacheAttributeValueMap);
        }
        private void _CleanAttributeValueMap()
        {
            _CleanObservableMap(_cacheAttributeValueMap);
        }

        private ObservableCollectionEx<Recording> _ObservableRecordings(bool create)
        {
            return _BasicObservable(create, _cacheRecordings, target => _PromptRecordings(target, null));
        }

        private ObservableCollectionEx<Recording> _ObservableRecordings(Guid key)
        {
            return _KeyedObservable(key, _cacheRecordingMap, target => _PromptRecordings(target, null));
        }
        private Dictionary<Guid, ObservableCollectionEx<Recording>> _GetRecordingMap()
        {
            return _GetObservableMap(_cacheRecordingMap);
        }
        private void _CleanRecordingMap()
        {
            _CleanObservableMap(_cacheRecordingMap);
        }

        /// <summary>
        /// When create is true, all tests are loaded through _TestLoadAll before the collection is
        /// found or filled; the out result is discarded. With create false, no load is started.
        /// </summary>
        private ObservableCollectionEx<Jump> _ObservableTests(bool create)
        {
            if (create) { _TestLoadAll(out _, true); }
            return _BasicObservable(create, _cacheTests, target => _PromptTests(target, null));
        }

        /// <summary>
        /// Loads this athlete's tests first, then returns the collection kept under the athlete id.
        /// </summary>
        private ObservableCollectionEx<Jump> _ObservableTests(Guid athleteId)
        {
            _TestLoadAthlete(athleteId, out _);
            return _KeyedObservable(athleteId, _cacheTestMap, target => _PromptTests(target, null));
        }
        private Dictionary<Guid, ObservableCollectionEx<Jump>> _GetTestMap()
        {
            return _GetObservableMap(_cacheTestMap);
        }
        private void _CleanTestMap()
        {
            _CleanObservableMap(_cacheTestMap);
        }

        /// <summary>
        /// The entry is keyed by the TestExtra Key built from the athlete ids, and the TestExtra is
        /// stored with it. Tests for those athletes are loaded before the lookup.
        /// </summary>
        private ObservableCollectionEx<Jump> _ObservableTestsExtra(List<Guid> athleteIds)
        {
            var extra = new TestExtra(athleteIds);
            _TestLoad(athleteIds.Select(id => EntityId.FromValue(EntityType.Athlete, id)), out _);
            return _KeyedObservableExtra(extra.Key, _cacheTestExtraMap, target => _PromptTests(target, null), extra);
        }
        private Dictionary<string, Tuple<ObservableCollectionEx<Jump>, TestExtra>> _GetTestExtraMap()
        {
            return _GetObservableMapExtra(_cacheTestExtraMap);
        }
        private void _CleanTestExtraMap()
        {
            _CleanObservableMapExtra(_cacheTestExtraMap);
        }

        /// <summary>
        /// The collection is filled from the cache right away, without waiting for
        /// LoadAthleteTests. The task is returned with it so the caller can await the load and its
        /// ClientResult.
        /// </summary>
        private Tuple<ObservableCollectionEx<JumpRecording>, Task<ClientResult>> _ObservableTestRecordingsExtraAndTask(List<Guid> athleteIds)
        {
            var extra = new TestExtra(athleteIds);
            Task<ClientResult> task = LoadAthleteTests(athleteIds.Select(id => EntityId.FromValue(EntityType.Athlete, id)), 
                TestSyncAthletesOption.SetAthletesAndSync);
            return Tuple.Create(_KeyedObservableExtra(extra.Key, _cacheTestRecordingExtraMap, target => _PromptTestRecordings(target, null), extra), task);
        }
        private Dictionary<string, Tuple<ObservableCollectionEx<JumpRecording>, TestExtra>> _GetTestRecordingExtraMap()
        {
            return _GetObservableMapExtra(_cacheTestRecordingExtraMap);
        }
        private void _CleanTestRecordingExtraMap()
        {
            _CleanObservableMapExtra(_cacheTestRecordingExtraMap);
        }

        private ObservableCollectionEx<IEntity> _ObservableHiddenEntities(bool create)
        {
            return _BasicObservable(create, _cacheHidden, target => _PromptHidden(target, null));
        }

        #endregion

        #region Combined Observable Functions

        /// <summary>
        /// Removes collected entries from all six keyed maps.
        /// </summary>
        private void _CleanObservableMaps()
        {
            _CleanAttributeTypeScopeMap();
            _CleanAttributeValueMap();
            _CleanRecordingMap();
            _CleanTestMap();
            _CleanTestExtraMap();
            _CleanTestRecordingExtraMap();
        }

        /// <summary>
        /// Runs on the dispatcher and sends a reset notification to every collection still alive.
        /// Lookups pass create false, so no collection is created just to be reset.
        /// </summary>
        private void _ResetObservables()
        {
            DispatcherService.TestInvoke(() => {
                _ObservableAthletes(false)?.NotifyCollectionReset();
                _ObservableAthleteMedia(false)?.NotifyCollectionReset();
                _ObservableAttributeTypes(false)?.NotifyCollectionReset();
                // Keys come from a pruned snapshot; each one is looked up again in the cache map,
                // and the collection may have died since, hence the null check.
                foreach (Tuple<AttributeScope, bool> key in _GetAttributeTypeScopeMap().Keys)
                {
                    _cacheAttributeTypeScopeMap[key].TryGetTarget(out var target);
                    target?.NotifyCollectionReset();
                }
                _ObservableAttributeValues(false)?.NotifyCollectionReset();
                foreach (Tuple<Guid, bool> key in _GetAttributeValueMap().Keys)
                {
                    _cacheAttributeValueMap[key].TryGetTarget(out var target);
                    target?.NotifyCollectionReset();
                }
                _ObservableRecordings(false)?.NotifyCollectionReset();
                foreach (Guid key in _GetRecordingMap().Keys)
                {
                    _cacheRecordingMap[key].TryGetTarget(out var target);
                    target?.NotifyCollectionReset();
                }
                _ObservableTests(false)?.NotifyCollectionReset();
                foreach (Guid key in _GetTestMap().Keys)
                {
                    _cacheTestMap[key].TryGetTarget(out var target);
                    target?.NotifyCollectionReset();
                }
                foreach (string key in _GetTestExtraMap().Keys)
                {
                    _cacheTestExtraMap[key].Item1.TryGetTarget(out var target);
                    target?.NotifyCollectionReset();
                }
                foreach (string key in _GetTestRecordingExtraMap().Keys)
                {
                    _cacheTestRecordingExtraMap[key].Item1.TryGetTarget(out var target);
                    target?.NotifyCollectionReset();
                }
                _ObservableHiddenEntities(false)?.NotifyCollectionReset();
            }, "_ResetObservables");
        }

        /// <summary>
        /// Either replaces the whole contents (ids null) or applies an incremental change for the
        /// given ids. In the incremental mode, only ids of the given type are used, unless the type
        /// is None. With copy true, the records are copied before use.
        /// </summary>
        private void _FillTarget<T>(ObservableCollectionEx<T> collection, List<EntityId> ids, 
            EntityType type, Func<IEnumerable<T>> full, Func<EntityId, T> get, bool loaded, bool copy = true) where T : class, IEntity
        {
            bool checkType = type != EntityType.None;
            if (ids == null)
            {
                // Records whether the collection was empty before the fill; it decides between
                // clearing, copying and only sending a reset.
                bool clear = collection.Count == 0;
                List<T> list;
                using (_cacheLocker.Lock())
                {
                    // full can return null, for example when it reads a null _cache through ?.,
                    // and the list is then null.
                    list = copy ? full.Invoke()?.CopyRecords().ToList() : full.Invoke()?.ToList();
                }
                // this can happen in the right (rare) scenarios, such as when a cache event comes after user deques
                if (list == null)
                {
                    // nothing to show: empty the current list, or reset an already empty one when loaded
                    if (!clear) { collection.Clear(); return; }
                    if (loaded) { collection.NotifyCollectionReset(); }
                    return;
                }

                // Shown 3, new 0: CopyRange is given the empty list. Shown 0, new 0: nothing is
                // copied, and a reset is sent only when loaded.
                if (!clear || list.Count != 0)
                {
                    collection.CopyRange(list);
                }
                else if (loaded)
                {
                    // both current list and new list are empty
                    // the user may have activated due to a query, so make sure UI knows by resetting
                    collection.NotifyCollectionReset();
                }
                // Registration runs after every full fill that reaches here, including one where
                // both lists were empty.
                RegisterEntities(collection, RegisterType.Basic);
                return;
            }

            // Nothing to do when no id is given or, with a type filter, no id has that type.
            if (ids.Count == 0 || (checkType && !ids.Any(id => id.Entity == type))) { return; }
            // ToDictionary throws on duplicate keys, so the collection must not hold two items
            // with the same EntityId.
            Dictionary<EntityId, T> current = collection.ToDictionary(item => item.EntityId);
            List<T> additions = null;
            List<EntityId> removes;
            using (_cacheLocker.Lock())
            {
                if (_cache == null) { return; }
                // An id that is already shown is removed and every id is fetched again, so an
                // updated entity that is still visible is replaced by its current record.
                List<EntityId> gets = ids.Where(id => !(checkType && id.Entity != type)).ToList();
                // For example, with A and B shown and ids B and C, removes is B and gets is B and
                // C. B is taken out, then the current B and C are appended. If C is no longer in
                // the cache, get returns null and only B is added.
                removes = gets.Where(id => current.ContainsKey(id)).ToList();
                if (gets.Count == 0 && removes.Count == 0) { return; }
                if (gets.Count > 0)
                {
                    additions = gets.Select(id => get(id)).Where(item => item != null).ToList();
                }
            }
            // The list is changed only after the lock is released; only the fetch from the cache
            // runs under it.
            if (removes.Count > 0)
            {
                // Removal uses the item currently shown, so an item whose record can no longer be
                // fetched from the cache is still taken out of the list.
                collection.RemoveRange(removes.Select(id => current[id]));
            }
            if (additions != null && additions.Count > 0)
            {
                // New and refreshed items are appended at the end, and only these additions are
                // registered.
                collection.AddRange(additions);
                RegisterEntities(additions, RegisterType.Basic);
            }
        }

        #endregion

        #region -Typed Prompts-

        private void _PromptAthletes(ObservableCollectionEx<Athlete> target, IEnumerable<EntityId> incremental, bool loaded = false)
        {
            // The ids are copied into a list here, so the lazy filter passed by PromptCache is run
            // once, on the calling thread, before the work is sent to the dispatcher.
            List<EntityId> ids = incremental != null ? incremental.ToList() : null;
            DispatcherService.TestInvoke(
                () => {
                    var observable = _ObservableAthletes(false);
                    // The current collection is looked up without creating one. A target that has
                    // since been replaced in the slot is not filled, so an old collection is left
                    // unchanged.
                    if (observable != null && (target == null || target == observable))
                    {
                        // A full fill reads the visible athletes and an incremental one reads each
                        // visible record; both go through _cache?., so a null cache yields null
                        // records.
                        _FillTarget(observable, ids, EntityType.Athlete, () => _cache?.GetVisibleAthletes(), id => _cache?.GetVisibleRecord<Athlete>(id), loaded, true);
                    }
                },
                "_PromptAthletes"
            );
        }
        #endregion
    }
}
