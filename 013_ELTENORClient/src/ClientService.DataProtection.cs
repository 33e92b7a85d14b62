/*
 * Decides when cached entity data can be unloaded, and holds small helper types for the client
 * service. A pass over every loaded, loadable entity skips protected ones. Each other entry gets
 * an UnloadEntityPriority whose countdown is shorter for heavier data, and the entry is unloaded
 * once its countdown runs out. When the queued weight passes a limit, pending countdowns are run
 * down at once. The helper types adapt a load delegate, dispose download state, read and write
 * activations locally before asking another provider, key test extras by athlete set, and clear
 * the observable collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using ELTENOR.Model;
using LorreTra.ClientModel;
using ELTENOR.ImportExport;
using ELTENOR.Library;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        /// <summary>
        /// Runs entirely under _cacheLocker, so the cache and the priority map cannot change during
        /// the pass. Each later pass ticks every queued countdown down once through CheckUnload.
        /// </summary>
        private void _UnloadCacheData()
        {
            using (_cacheLocker.Lock())
            {
                if (_cache == null)
                {
                    return;
                }
                bool nextDelay = false;
                foreach (var entType in EntityTypeExtensions.EntityTypeList().Where(entity => entity.CanLoadData() && _cache.GetLoadedCount(entity) > 0))
                {
                    foreach (var entityId in _cache.GetLoadedIds(entType))
                    {
                        // Protected or already-demanded entries are skipped, but any priority they
                        // hold stays in the map and still counts toward the weight total below.
                        if (_cacheProtectData.ContainsKey(entityId) || _DemandUnloadSeen(entityId))
                        {
                            continue;
                        }
                        // Can make cache entries 'ready for unload' if they aren't being used (after a delay)
                        if (!_cacheUnloadPriority.TryGetValue(entityId, out var priority) ||
                            priority == null)
                        {
                            // A weight of -1 (unloaded or unweighted entity) gives Count 0, so the
                            // entry is unloaded now without being queued. Otherwise it is queued,
                            // and this first sighting does not count down.
                            priority = new UnloadEntityPriority(_cache.GetEntity(entityId));
                            if (priority.Count <= 0)
                            {    // Do Unload immediately
                            }
                            else
                            {    // Start Delay
                                _cacheUnloadPriority[entityId] = priority;
                                continue;
                            }
                        }
                        else
                        {    // Delay started already - check time is still incomplete
                            if (!priority.CheckUnload())
                            {    // Cannot Unload yet
                                continue;
                            }
                            // Time expired
                        }
                        // If the unload fails, the priority stays queued with Count 0, so the next
                        // pass retries it at once.
                        if (_DemandUnloadEntityData(entityId, false))
                        {    // Unloaded
                            _cacheUnloadPriority.Remove(entityId);
                            nextDelay        = true;
                        }
                    }
                }
                bool nextWait = true;
                // Weights of -1 lower the sum by one each. Every loop round decrements each
                // waiting countdown, so heavy backlogs drain within a few rounds instead of a few
                // passes.
                while (nextWait && _cacheUnloadPriority.Count > 0 && 
                        _cacheUnloadPriority.Sum(prioritykv => prioritykv.Value.Weight) > UnloadEntityPriority.CombinedWeightLimit)
                {   // Excess data - start deleting even if within grace period, though also ensures these don't try to accumulate if unload was failing earlier...
                    // The loop stops when the total falls under the limit, the map empties, or a
                    // round finds nothing still counting down. That last case keeps entries whose
                    // unload keeps failing from looping forever.
                    nextWait = false;
                    // Iterates a snapshot because entries are removed from the map inside the
                    // loop.
                    foreach (var prioritykv in _cacheUnloadPriority.ToArray())
                    {
                        if (!prioritykv.Value.CheckUnload())
                        {    // Waiting can continue
                            nextWait = true;
                            continue;
                        }
                        // Can Unload so stop waiting
                        var entityId = prioritykv.Key;
                        if (_DemandUnloadEntityData(entityId, false))
                        {    // Unloaded
                            _cacheUnloadPriority.Remove(entityId);
                            nextDelay        = true;
                        }
                    }
                }
                // Launched only when at least one entity was actually unloaded in this pass.
                if (nextDelay)
                {   // Make sure any unload demands are seen when needed - ASAP if cache currently still full...
                    _DemandUnloadLaunchBegin(true);
                }
            }
        }

        private void _RemoveLoadingProtectData(EntityId entityId)
        {
            // Clears only the Loading reason; protection held for other reasons is left as is.
            _RemoveCacheProtectData(entityId, ProtectDataReasonFlag.Loading, false);
        }

        internal static readonly IClientTranslate TranslateSync = new ClientTranslateSync();
        internal static readonly IClientTranslate TranslatePermission = new ClientTranslatePermission();


        /// <summary>
        /// Adapts a delegate to IEntityDataLoader. Every request passes true and tags the
        /// protection reason as DataLoader.
        /// </summary>
        internal class EntityDataLoader : IEntityDataLoader
        {
            private Func<EntityId, bool, ProtectDataReasonFlag, bool> Perform;

            public EntityDataLoader(Func<EntityId, bool, ProtectDataReasonFlag, bool> perform)
            {
                Perform        = perform;
            }

            public bool RequestLoadData(EntityId entityId)
            {
                return Perform(entityId, true, ProtectDataReasonFlag.DataLoader);
            }
        }


        private class DownloadContext : IDisposable
        {
            public IProgressUpdater Updater
            { get; set; }

            public OrderedActions<EntityType> Order
            { get; set; }

            public void Dispose()
            {
                // Order is disposed before Updater; either may be null.
                Order?.Dispose();
                Updater?.Dispose();
            }
        }


        private class ClientDataProtector : IDataProtector
        {
            private IDataProtector Provider
            { get; }

            public ClientDataProtector(IDataProtector provider)
            {
                Provider        = provider;
            }

            public async Task<Activation> GetActivationAsync(string key)
            {
                // The local store is checked first, and the provider is asked only when it returns
                // null. A provider result is returned but not written back locally.
                var activation = _LoadActivation(key);
                if (activation != null)
                {
                    return activation;
                }
                activation     = await Provider.GetActivationAsync(key).ConfigureAwait(false);
                if (activation != null)
                {
                    return activation;
                }
                return null;
            }

            public async Task SetActivationAsync(Activation act)
            {
                // The local save happens before the provider call, so it stands even if the
                // provider call fails.
                _SaveActivation(act);

                await Provider.SetActivationAsync(act).ConfigureAwait(false);
            }
        }


        private class RegistryProtector : IDataProtector
        {
            public Task<Activation> GetActivationAsync(string key)
            {
                // Wraps the same synchronous local load and save as tasks, with no fallback
                // provider.
                return TaskUtils.FromFunc(() => _LoadActivation(key));
            }

            public Task SetActivationAsync(Activation act)
            {
                return TaskUtils.FromAction(() => _SaveActivation(act));
            }
        }


        // Cache Test Extra Info
        private class TestExtra
        {
            public string Key
            { get; }
            public HashSet<Guid> AthleteIds
            { get; }

            public TestExtra(IEnumerable<Guid> athleteIds)
            {
                // Sorting makes the key independent of the order of the ids. Format "N" writes
                // each Guid as 32 hex digits without hyphens. Duplicate ids stay in the key
                // string.
                Key             = String.Join(",", athleteIds.OrderBy(g => g).Select(g => g.ToString("N"))).Hash();
                AthleteIds      = athleteIds.ToHash();
            }
        }


        private class RegisteredEntity
        {
            /// <summary>
            /// Held weakly, so registration alone does not keep the entity alive.
            /// </summary>
            public WeakReference<IEntity> EntityRef
            { get; }
            public RegisterType RegisterType
            { get; }

            public RegisteredEntity(WeakReference<IEntity> entityRef, RegisterType registerType)
            {
                EntityRef      = entityRef;
                RegisterType   = registerType;
            }
        }


        /// <summary>
        /// Empties the lists but keeps their map keys. The tuple maps clear only Item1.
        /// Null-conditional calls skip collections that are absent.
        /// </summary>
        private void _ClearObservableCollections()
        {
            _ObservableHiddenEntities(false)?.Clear();

            _ObservableTests(false)?.Clear();
            foreach (var list in _GetTestMap().Values)
            {
                list?.Clear();
            }
            foreach (var list in _GetTestExtraMap().Values)
            {
                list?.Item1.Clear();
            }
            foreach (var list in _GetTestRecordingExtraMap().Values)
            {
                list?.Item1.Clear();
            }

            _ObservableRecordings(false)?.Clear();
            foreach (var list in _GetRecordingMap().Values)
            {
                list?.Clear();
            }

            _ObservableAthletes(false)?.Clear();

            _ObservableAthleteMedia(false)?.Clear();

            _ObservableAttributeTypes(false)?.Clear();
            foreach (var list in _GetAttributeTypeScopeMap().Values)
            {
                list?.Clear();
            }

            _ObservableAttributeValues(false)?.Clear();
            foreach (var list in _GetAttributeValueMap().Values)
            {
                list?.Clear();
            }

            // One Update event, flagged AttributeValue, is raised after all collections are
            // cleared.
            Update?.Invoke(this, new UpdateEventArgs(EntityTypeFlag.AttributeValue, EntityTypeFlag.None));
        }

        private EntityId _FindLocalId(EntityId masterId)
        {
            // Returns null when no id cache exists.
            return _idCache?.FindLocalId(masterId);
        }


        // IShowAttributes object
        private class _ShowAttributes : IShowAttributes
        {
            public bool IsShowAllAttributesInOverview
            { get; set; }
        }


        private class UnloadEntityPriority
        {
            /// <summary>
            /// Limit on the summed Weight of queued entries. Media weights are their content
            /// lengths.
            /// </summary>
            public const long CombinedWeightLimit = 20 * 1000 * 1000;

            public long Weight
            { get; }

            public int Count
            { get; private set; }

            /// <summary>
            /// Count 1 returns true on the first call. Count 0 stays 0 and always returns true.
            /// </summary>
            public bool CheckUnload()
            {   // Returns true if ready to be unloaded
                if (Count > 0)
                {
                    return --Count <= 0;
                }
                return true;
            }

            public UnloadEntityPriority(IEntity item)
            {
                Weight         = WeightFromEntity(item);
                Count          = CountFromWeight(Weight);
            }

            public override string ToString()
            {
                // Describes the countdown as Count times 5 seconds.
                return $"Count {Count}, Weight {Weight} - {(Count == 0 ? "Queue unload NOW!" : $"Queue unload in {Count*5} seconds")}";
            }

            public static int CountFromWeight(long weight)
            {
                if (weight < 0)
                {    // Unknown weight
                    return 0;
                }
                // One step per 20000 weight units, and heavier data gets a shorter countdown. For
                // example, weight 100 gives Secs10 0 and Count 24, and weight 460000 gives Secs10
                // 23 and Count 1. Only a negative weight gives 0.
                long Secs10        = weight / 20000;
                if (Secs10 < 0)
                {    // Error case
                    return 0;
                }
                if (Secs10 >= 23)
                {
                    return 1;
                }
                return 24 - (int)Secs10;    // e.g. 0 => 24, 1 => 23, ..., 22 => 2, 23 => 1, 43 => 1
            }

            public static long WeightFromEntity(IEntity item)
            {
                // -1 marks "no weight", which makes CountFromWeight return 0 for immediate unload.
                if (item == null || !item.IsLoaded())
                {    // No weight
                    return -1;
                }
                switch (item.Entity)
                {
                    case EntityType.AthleteMedia:
                        return (item as AthleteMedia)?.ContentLength ?? -1;
                    case EntityType.TestMedia:
                        return (item as TestMedia)?.ContentLength ?? -1;

                    case EntityType.Recording:
                        // A loaded Recording has a fixed weight of 100, which gives Count 24.
                        return ((item as Recording) != null ? 100 : -1);
                    case EntityType.Test:
                        if (!(item is Jump jt))
                        {
                            return -1;
                        }
                        const int BytesPerFrame   = 32;
                        // Only Jump tests are weighed, as 32 per result summed over all trials.
                        // For example, trials with 500 and 700 results give 1200 * 32 = 38400, so
                        // Secs10 is 1 and Count is 23.
                        return jt.Trials.Sum(trial => trial.ResultContainer?.Results?.Count ?? 0) * BytesPerFrame;
                    default:
                        return -1;
                }
            }
        }
    }
}
