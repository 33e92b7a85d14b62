/*
 * Manages the client's shared entity cache and the named token sets that drive its incremental
 * updates, all guarded by one lock, _cacheLocker. Token sets follow a check-out cycle:
 * _checkCacheTokens hands out a copy, _updateCacheTokens writes the caller's changes back, and
 * _returnCacheTokens releases the check. The cache is built by _CreateCache and torn down by
 * _ResetCache, which clears tokens, protect data and counters before cleaning observables and
 * registrations. Update runs go through _taskUpdate, core data first and then test data, and the
 * remaining helpers report on, search or cross-link cached records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using LorreTra.ClientModel;
using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.Evaluation;
using Serilog;
using Serilog.Core;

namespace ELTENOR.Client
{
    /// <summary>
    /// Client service.
    /// </summary>
    public partial class ClientService : BaseService, IClientService
    {
        /// <summary>
        /// Returns the ids of the cached child actions of parentId that pass match, taken under the
        /// cache lock so the cache cannot be replaced during the query.
        /// </summary>
        public IList<EntityId> FindCachedChildActionIds(EntityId parentId, Func<ClientActionResult, bool> match)
        {
            using (_cacheLocker.Lock())
            {
                // With no cache the result is a new empty list, not null.
                return _cache?.GetChildActions(parentId).Where(match).Select((a) => { return a.EntityId; }).ToList() ?? new List<EntityId>();
            }
        }

        // Cache tokens
        private void _ensureCacheTokens(string name, ClientCacheTokens tokens)
        {
            // Stores a deep copy, so later changes to the caller's object do not reach the stored
            // set; the caller's object is also marked checked.
            if (name.IsEmptyOrWhiteSpace() || tokens == null) { return; }
            using (_cacheLocker.Lock())
            {
                tokens.IsChecked = true;
                _cacheTokens[name] = tokens.DeepCopy();
            }
        }

        /// <summary>
        /// Check-out: the first caller gets a copy with IsChecked true and the stored set stays
        /// checked; any caller arriving before the set is returned gets a copy with IsChecked
        /// false. For example, two updates in a row without a return give true then false, so the
        /// second caller's update and return calls exit early.
        /// </summary>
        private ClientCacheTokens _checkCacheTokens(string name)
        {
            if (name.IsEmptyOrWhiteSpace()) { return null; }
            using (_cacheLocker.Lock())
            {
                ClientCacheTokens cacheTokens = _cacheTokens.FindValue(name);
                // An unknown name gets a new empty set, named after name, which then goes through
                // the same check-out path.
                if (cacheTokens == null) { cacheTokens = _cacheTokens[name] = new ClientCacheTokens() { Tokens = new Tokens() { Name = name } }; }
                bool isChecked = cacheTokens.IsChecked;
                ClientCacheTokens savedTokens = cacheTokens.DeepCopy();
                if (isChecked) { savedTokens.IsChecked = false; }
                else { savedTokens.IsChecked = cacheTokens.IsChecked = true; }
                return savedTokens;
            }
        }

        /// <summary>
        /// Writes back only when both the caller's copy and the stored set are still checked, so a
        /// caller whose check was refused or already released changes nothing.
        /// </summary>
        private void _updateCacheTokens(string name, ClientCacheTokens tokens)
        {
            if (name.IsEmptyOrWhiteSpace() || tokens == null) { return; }
            if (!tokens.IsChecked) { return; }
            using (_cacheLocker.Lock())
            {
                ClientCacheTokens cacheTokens = _cacheTokens.FindValue(name);
                if (cacheTokens == null || !cacheTokens.IsChecked ) { return; }
                // A saveable copy is deep-copied over the stored set; otherwise only the stored
                // set's IsSaveable flag is cleared and its other contents are kept.
                if (tokens.IsSaveable) { tokens.DeepCopyTo(cacheTokens); }
                else { cacheTokens.IsSaveable = false; }
            }
        }

        /// <summary>
        /// Releases the check on both the stored set and the caller's copy, so a later
        /// _checkCacheTokens call can hand out a checked copy again.
        /// </summary>
        private void _returnCacheTokens(string name, ClientCacheTokens tokens)
        {
            if (name.IsEmptyOrWhiteSpace() || tokens == null) { return; }
            if (!tokens.IsChecked) { return; }
            using (_cacheLocker.Lock())
            {
                ClientCacheTokens cacheTokens = _cacheTokens.FindValue(name);
                if (cacheTokens == null || !cacheTokens.IsChecked) { return; }
                cacheTokens.IsChecked = tokens.IsChecked = false;
            }
        }

        // Cache management
        private void _CleanCache()
        {
            // Forces a garbage collection before the observable maps and registered entity map are
            // cleaned and cache data is unloaded.
            GC.Collect();
            _CleanObservableMaps();
            _CleanRegisteredEntityMap();
            _UnloadCacheData();
        }

        private void _TraceReport()
        {
            // Does nothing unless trace reporting is switched on.
            if (!ClientTrace.IsTraceReport) { return; }
            using (_cacheLocker.Lock())
            {
                // With no cache the summary is null and is written out as "None".
                string cacheSummary = _cache?.GetInfo(ClientCacheInfoFlag.All, ", ", EntityTypeFlags.AllData);
                Trace.TraceVerbose("Cache Report - " + (cacheSummary.IsEmptyOrWhiteSpace() ? "None" : cacheSummary));
                string registerSummary = _RegisteredEntitiesReport();
                Trace.TraceVerbose("Register Report - " + (registerSummary.IsEmptyOrWhiteSpace() ? "None" : registerSummary));
                // Counts the protected entity ids by entity type and uses the plural form of the
                // type name when a count is not one.
                string protectSummary = _cacheProtectData.Select((kv) => { return kv.Key.Entity; }).TypeCountString(null, (t, c) => { return EnumUtils.ToValueString(t, c == 1 ? "" : "Plural"); }, ", ", "");
                Trace.TraceVerbose("Protect Report - " + (protectSummary.IsEmptyOrWhiteSpace() ? "None" : protectSummary));

                // The link reports below read _cache directly, so they are skipped when no cache
                // exists.
                if (_cache == null) { return; }

                // Collects, across every entity type, live actions that have a value and fail the
                // IsLinked check, each paired with its links that are not linked.
                List<Tuple<ClientActionResult, List<EntityLink>>> unlinked = EntityTypeExtensions.EntityTypeList().Select((t) => { return _cache.GetActions(t); }).Aggregate((a, b) => { return a.Concat(b); }).Where((a) => { return a.Value != null && !a.IsRemoved && !EntityHelper.CheckLinks(a.Value, (l) => { return l.IsLinked; }); }).Select((a) => { return Tuple.Create(a, EntityHelper.GetLinks(a.Value).Where((l) => { return !l.IsLinked; }).ToList()); }).ToList();
                // The summary and detail lines are written inside one locked trace block so they
                // stay together in the trace output.
                Trace.RunTraceLocked(() =>
                {
                    string unlinkedSummary = unlinked.Select((l) => { return l.Item1.Entity; }).TypeCountString(null, (t, c) => { return EnumUtils.ToValueString(t, c == 1 ? "" : "Plural"); }, ", ", "");
                    Trace.TraceVerbose("Unlinked Link Report - " + (unlinkedSummary.IsEmptyOrWhiteSpace() ? "None" : unlinkedSummary));
                    unlinked.ForEach((a) => { Trace.TraceVerbose($"Unlinked link action: {a.Item1} => ({string.Join(", ", a.Item2)})"); });
                });
                // Here the check accepts any link that is not linked, so only linked links can
                // fail it and lead to a report; the list kept per action holds all of its links
                // that are not named.
                List<Tuple<ClientActionResult, List<EntityLink>>> unnamed = EntityTypeExtensions.EntityTypeList().Select((t) => { return _cache.GetActions(t); }).Aggregate((a, b) => { return a.Concat(b); }).Where((a) => { return a.Value != null && !a.IsRemoved && !EntityHelper.CheckLinks(a.Value, (l) => { return !l.IsLinked || l.IsNamed; }); }).Select((a) => { return Tuple.Create(a, EntityHelper.GetLinks(a.Value).Where((l) => { return !l.IsNamed; }).ToList()); }).ToList();
                Trace.RunTraceLocked(() =>
                {
                    string unnamedSummary = unnamed.Select((l) => { return l.Item1.Entity; }).TypeCountString(null, (t, c) => { return EnumUtils.ToValueString(t, c == 1 ? "" : "Plural"); }, ", ", "");
                    Trace.TraceVerbose("Unnamed Link Report - " + (unnamedSummary.IsEmptyOrWhiteSpace() ? "None" : unnamedSummary));
                    unnamed.ForEach((a) => { Trace.TraceVerbose($"Unnamed link action: {a.Item1} => ({string.Join(", ", a.Item2)})"); });
                });
            }
        }

        /// <summary>
        /// Only Local, Master and Offline sources get a cache; any other source type returns null
        /// without error.
        /// </summary>
        private ClientCache _CreateCache(EntitySourceType sourceType)
        {
            using (_cacheLocker.Lock())
            {
                switch (sourceType)
                {
                    case EntitySourceType.Local:
                    case EntitySourceType.Master:
                    case EntitySourceType.Offline:
                        break;
                    default:
                        return null;
                }
                // A second cache cannot be created until _ResetCache has cleared the first one.
                if (_cache != null) { throw new ClientException($"Cannot create {sourceType} cache - {_cache.Access.SourceType} cache already exists"); }
                // Only a Local cache starts a new id map; Master and Offline caches reuse whatever
                // _idCache holds, which is null after a reset.
                if (sourceType == EntitySourceType.Local) { _idCache = new ClientCacheIdMap(); }
                _cache = new ClientCache(sourceType, _cacheLocker, this, ShowAttributes, _idCache);
                Access = _cache.Access;
                _updateCacheInfo();
                return _cache;
            }
        }

        /// <summary>
        /// Sync errors and removals are cleared and Access is dropped before the lock is taken; the
        /// cleanup after the lock runs outside it.
        /// </summary>
        private void _ResetCache()
        {
            _clearSyncErrors();
            _clearSyncRemovals();
            Access = null;
            using (_cacheLocker.Lock())
            {
                _cacheTokens.Clear();
                _cache?.Dispose();
                _cache = null;
                _idCache?.Clear();
                _idCache = null;
                _cacheProtectData.Clear();
                // The protect dictionary is cleared and then replaced, so any other holder of the
                // old instance sees it empty.
                _cacheProtectData = new Dictionary<EntityId, ProtectDataReasonFlag>();
                _cacheUpdates = null;
                _cacheUpdateFlags = null;
                _cacheUpdated = 0;
                _cacheLoaded = 0;
                _ActivationsClear();
                _DemandClear();
                _TestLoaderClear(true);
                _ResetManualUpdateLaunching(false);
            }
            _CleanCache();
            _ResetObservables();
            _ClearRegisteredEntities();
        }

        private string _GetCacheInfo(ClientCacheInfoFlag flags, string joiner = ", ", EntityTypeFlag individualEntities = EntityTypeFlags.AllData)
        {
            using (_cacheLocker.Lock())
            {
                // The LastSynced bit is always removed from the requested flags, whatever the
                // caller passes.
                return _cache?.GetInfo(flags & ~ClientCacheInfoFlag.LastSynced, joiner, individualEntities) ?? "No Cache";
            }
        }

        private string _GetDirectCacheInfo(ClientCache directCache)
        {
            using (_cacheLocker.Lock())
            {
                // Reports on a cache supplied by the caller, not on _cache, using the Display
                // flags.
                return directCache?.GetInfo(ClientCacheInfoFlag.Display, ", ", EntityTypeFlags.AllData) ?? "No Cache";
            }
        }

        /// <summary>
        /// Consumes the pending permissions flag once: it is read and cleared before either update,
        /// and the same value is passed to both the core and the test update.
        /// </summary>
        private async Task<ClientResult> _UpdateCacheAll(IClientLauncher launcher, LorreTra.ClientModel.Interfaces.IClientContext context)
        {
            try
            {
                bool updatedPermissions = _updatePermissions;
                if (updatedPermissions) { _updatePermissions = false; }
                _CleanCache();
                // The core pass covers all data types except test data and the None flag; the test
                // pass below covers Test, test data and None.
                ClientResult coreResult = await _taskUpdate(context, (EntityTypeFlags.AllData & ~EntityTypeFlags.TestData & ~EntityTypeFlag.None), CoreTokensName, updatedPermissions, launcher).ConfigureAwait(false);
                CheckPromptCache();
                ClientResult cresult = coreResult.Derived();
                // A dropped core result ends the run before the test update, unless the config
                // says to ignore drops.
                if (!Config.IsIgnoreDropped) { if (cresult.IsDropped) { return cresult; } }
                ClientResult testsResult = await _taskUpdate(context, (EntityTypeFlag.Test | EntityTypeFlags.TestData | EntityTypeFlag.None), TestTokensName, updatedPermissions, launcher).ConfigureAwait(false);
                CheckPromptCache();
                ClientResult tresult = testsResult.Derived();
                if (!Config.IsIgnoreDropped) { if (tresult.IsDropped) { return tresult; } }
                // Gives the core result when it is not ok, otherwise the test result; for example,
                // core ok and tests failed returns the test failure, while core failed and not
                // dropped returns the core failure even though tests ran.
                return cresult.IsOk ? tresult : cresult;
            }
            catch (Exception ex) { return new ClientResult(ex); }
        }

        // Cache Test Sync Athletes
        private async Task<ClientResult> _loadTestSyncAthleteTokens(IEnumerable<EntityId> athleteIds, IClientProvider localProvider)
        {
            // Loads a stored sync token set for each athlete not yet in _testSyncTokenCache; the
            // loop stops at the first exception, and tokens already added stay in the cache.
            using (CreateLauncher())
            using (IProgressUpdater localUpdater = CreateLocalUpdater())
            {
                try
                {
                    foreach (EntityId athleteId in athleteIds)
                    {
                        if (!_testSyncTokenCache.ContainsAthlete(athleteId))
                        {
                            string name = _getTestSyncAthleteTokensName(athleteId);
                            Tokens tokens = await _loadTokens(localProvider, localUpdater, name).ConfigureAwait(false);
                            // Token sets with no Holder are skipped, so that athlete stays
                            // uncached and is tried again on a later call.
                            if (tokens?.Holder != null)
                            {
                                _testSyncTokenCache.UpdateSyncToken(athleteId, tokens.Holder);
                                if (ClientTrace.IsTraceSync) { Trace.TraceVerbose("Loaded test sync token - " + tokens.InfoName); }
                            }
                        }
                    }
                    return ClientResult.Ok;
                }
                catch (Exception ex) { if (ClientTrace.IsTraceSync) { Trace.TraceWarning("Failed to load test sync tokens - " + ex.Message); } return new ClientResult(ex); }
            }
        }

        /// <summary>
        /// The per-athlete token name is "Tests-" followed by the string form of the athlete id's
        /// Id.
        /// </summary>
        private static string _getTestSyncAthleteTokensName(EntityId athleteId) { return "Tests-" + athleteId.Id.ToString(); }

        /// <summary>
        /// Runs only the test pass and always passes false for permissions, so a pending
        /// _updatePermissions flag is left for _UpdateCacheAll.
        /// </summary>
        private async Task<ClientResult> _UpdateCacheTestSyncAthletes(IClientLauncher launcher, LorreTra.ClientModel.Interfaces.IClientContext context)
        {
            try
            {
                ClientResult testsResult = await _taskUpdate(context, (EntityTypeFlag.Test | EntityTypeFlags.TestData | EntityTypeFlag.None), TestTokensName, false, launcher).ConfigureAwait(false);
                CheckPromptCache();
                return testsResult.Derived();
            }
            catch (Exception ex) { return new ClientResult(ex); }
        }

        // Cache Access
        private Athlete _findAthleteByName(string name) { return _cache?.FindVisibleRecord<Athlete>(EntityType.Athlete, (e) => { return e.Name.EQNoCase(name); }); }
        /// <summary>
        /// Each lookup returns null when no cache exists and compares names with EQNoCase,
        /// returning only visible records.
        /// </summary>
        private AttributeType _findAttributeTypeByName(string name) { return _cache?.FindVisibleRecord<AttributeType>(EntityType.AttributeType, (e) => { return e.Name.EQNoCase(name); }); }
        private AttributeType _findAttributeTypeByName(AttributeScope scope, string name) { return _cache?.FindVisibleRecord<AttributeType>(EntityType.AttributeType, (e) => { return e.Scope == scope && e.Name.EQNoCase(name); }); }
        private AttributeValue _findAttributeValueByName(string name) { return _cache?.FindVisibleRecord<AttributeValue>(EntityType.AttributeValue, (e) => { return e.Name.EQNoCase(name); }); }
        private AttributeValue _findAttributeValueByName(Guid typeId, string name) { return _cache?.GetVisibleAttributeValuesByTypeId(typeId, false).Where((e) => { return e.Name.EQNoCase(name); }).FirstOrDefault(); }

        /// <summary>
        /// Gathers every visible type in the scope whose name matches typeName, then returns the
        /// first visible child value named valueName under any of them; the result is null when no
        /// type matches.
        /// </summary>
        private AttributeValue _findAttributeValueByNames(AttributeScope scope, string typeName, string valueName)
        {
            var typeIds = _cache?.FindVisibleRecords<AttributeType>(EntityType.AttributeType, (e) => { return e.Scope == scope && e.Name.EQNoCase(typeName); }).Select((at) => { return at.EntityId; }).ToList();
            if (typeIds == null || typeIds.Count == 0) { return null; }
            return _cache?.GetVisibleChildRecords<AttributeValue>(typeIds, EntityType.AttributeValue).Where((e) => { return e.Name.EQNoCase(valueName); }).FirstOrDefault();
        }

        /// <summary>
        /// Raises the tests-loaded notification before removed or hidden athletes are dropped from
        /// the test loader.
        /// </summary>
        private void _UpdateCrossLinks(IEnumerable<ClientActionResult> actions)
        {
            _NotifyAthleteTestsLoaded(actions);
            _UpdateAthleteRemoved(actions);
        }

        private void _NotifyAthleteTestsLoaded(IEnumerable<ClientActionResult> actions)
        {
            if (AthleteTestsLoaded == null || actions == null) { return; }
            // Takes the athlete id from live Jump or Recording values, casting to Jump for Test
            // entities and to Recording otherwise; null ids are dropped and the event is raised
            // only when at least one id remains.
            var ids = actions.Where((a) => { return !a.IsRemoved && (a.Value is Jump || a.Value is Recording); }).Select((a) => { return a.Entity == EntityType.Test ? ((Jump)a.Value).AthleteId : ((Recording)a.Value).AthleteId; }).Where((id) => { return id != null; }).ToList();
            if (ids.Count == 0) { return; }
            AthleteTestsLoaded?.Invoke(this, new EntityIdHashSetEventArgs(ids.Select(id => EntityId.FromValue(EntityType.Athlete, id))));
        }

        private void _UpdateAthleteRemoved(IEnumerable<ClientActionResult> actions)
        {
            if (actions == null) { return; }
            // Only athlete actions that are removed or hidden are passed to
            // _RemoveTestLoaderLoaded.
            var ids = actions.Where((a) => { return a.IsRemovedOrHidden && a.Entity == EntityType.Athlete; }).Select((a) => { return a.EntityId; }).ToList();
            if (ids.Count == 0) { return; }
            _RemoveTestLoaderLoaded(ids);
        }
    }
}
