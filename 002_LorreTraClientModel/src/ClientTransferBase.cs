/*
 * Tallies the actions added to a client transfer and turns the tallies into a readable summary.
 * Callers add actions through ClientTransferInput.Add, which calls the base Add with isRecursed
 * false. Add filters each action, asks the subclass's AddAction to store it, and only then updates
 * the counters, the EntityIds set, the Changes flags and the lazily created per-entity-type
 * dictionaries. GetInfo reads those tallies back into text. ClientTransferInput stores accepted
 * actions in a queue that ExtractActions hands over, and also tracks merge and unhidden-id counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

namespace LorreTra.ClientModel
{
    [Serializable]
    public abstract class ClientTransferBase
    {
        public ClientTransferBase(EntitySourceType sourceType) { SourceType = sourceType; }

        /// <summary>
        /// Stores the action in the subclass; returning false makes Add reject the action before
        /// any counter changes.
        /// </summary>
        protected abstract bool AddAction(ClientActionBase action);

        /// <summary>
        /// Returns true when the action is accepted and counted. When isRecursed is true, AddAction
        /// is skipped, so the action is tallied without being stored again.
        /// </summary>
        protected bool Add(ClientActionBase action, bool isRecursed)
        {
            if (action == null)
                return false;

            UpdateType ut = action.Update;
            EntityId eid = action.EntityId;
            bool idPresent = eid != null;

            // An action without an id is accepted only if it is an input Create or an error; any
            // other id-less action is dropped uncounted.
            if (!idPresent && (!action.IsInput || ut != UpdateType.Created) && !action.IsError)
                return false;

            // An input transfer never takes Existed actions, so NoChangeCount can only grow on
            // non-input transfers.
            if (IsInput && (ut == UpdateType.Existed))
                return false;

            if ((!IsIncludeErrors) && action.IsError)
                return false;

            // DuplicateCount grows even when duplicates are kept, and even if AddAction later
            // refuses the action.
            if (idPresent && EntityIds.Contains(eid))
            {
                DuplicateCount++;
                if (IsFilterDuplicates)
                    return false;
            }

            // Counting happens only after the subclass has accepted the action, so a refused
            // action leaves every tally untouched.
            if ((!isRecursed) && (!AddAction(action)))
                return false;

            // Count includes errors; the id is recorded here so later actions with the same id are
            // seen as duplicates.
            Count++;
            if (idPresent)
                EntityIds.Add(eid);

            // Errors return early, so they never affect warning, quiet or update counts, Changes
            // or the per-type dictionaries. Each counted action therefore adds to at most one of
            // ErrorCount and WarningCount.
            if (action.IsError)
            {
                ErrorCount++;
                return true;
            }

            if (action.IsWarning)
                WarningCount++;
            if (action.IsQuiet)
                QuietCount++;

            EntityType et = action.Entity;
            // Every update except Existed marks its entity type in the Changes flags, including
            // Queried and Loaded.
            if (ut != UpdateType.Existed)
                Changes |= et.ToFlag();

            // Removed and SyncRemoved share RemovedCount; Modified and any update type not listed
            // fall to ChangedCount.
            switch (ut)
            {
            case UpdateType.Queried:
                QueriedCount++;
                break;
            case UpdateType.Loaded:
                LoadedCount++;
                break;
            case UpdateType.Embedded:
                EmbeddedCount++;
                break;
            case UpdateType.Generated:
                GeneratedCount++;
                break;
            case UpdateType.Created:
                CreatedCount++;
                break;
            case UpdateType.Removed:
            case UpdateType.SyncRemoved:
                RemovedCount++;
                break;
            case UpdateType.Hidden:
                HiddenCount++;
                break;
            case UpdateType.Unhidden:
                UnhiddenCount++;
                break;
            case UpdateType.Existed:
                NoChangeCount++;
                break;
            default:
                ChangedCount++;
                break;
            }

            // The first matching test wins, so an update goes into only one dictionary, and
            // Existed goes into none. Updates that no earlier test matches, such as Loaded or
            // Generated, land in _TypeOther. Each dictionary is created on first use, which is why
            // every getter null-checks it and returns 0. For example, two Created actions for type
            // et leave _TypeCreated[et] at 2.
            if (ut.IsRemoved())
            {
                if (_TypeRemoved == null)
                    _TypeRemoved = new Dictionary<EntityType, int>();
                _TypeRemoved[et] = _TypeRemoved.FindValue(et, 0) + 1;
            }
            else if (ut.IsHidden())
            {
                if (_TypeHidden == null)
                    _TypeHidden = new Dictionary<EntityType, int>();
                _TypeHidden[et] = _TypeHidden.FindValue(et, 0) + 1;
            }
            else if (ut == UpdateType.Queried)
            {
                if (_TypeQueried == null)
                    _TypeQueried = new Dictionary<EntityType, int>();
                _TypeQueried[et] = _TypeQueried.FindValue(et, 0) + 1;
            }
            else if (ut == UpdateType.Created)
            {
                if (_TypeCreated == null)
                    _TypeCreated = new Dictionary<EntityType, int>();
                _TypeCreated[et] = _TypeCreated.FindValue(et, 0) + 1;
            }
            else if (ut == UpdateType.Modified)
            {
                if (_TypeModified == null)
                    _TypeModified = new Dictionary<EntityType, int>();
                _TypeModified[et] = _TypeModified.FindValue(et, 0) + 1;
            }
            else if (ut == UpdateType.Unhidden)
            {
                if (_TypeUnhidden == null)
                    _TypeUnhidden = new Dictionary<EntityType, int>();
                _TypeUnhidden[et] = _TypeUnhidden.FindValue(et, 0) + 1;
            }
            else if (ut != UpdateType.Existed)
            {
                if (_TypeOther == null)
                    _TypeOther = new Dictionary<EntityType, int>();
                _TypeOther[et] = _TypeOther.FindValue(et, 0) + 1;
            }

            return true;
        }

        #region Counts

        public EntitySourceType SourceType { get; }

        public virtual bool IsInput { get { return false; } }

        public int Count { get; private set; } = 0;
        public int LoadedCount { get; private set; } = 0;
        public int EmbeddedCount { get; private set; } = 0;
        public int GeneratedCount { get; private set; } = 0;
        public int QueriedCount { get; private set; } = 0;
        public int NoChangeCount { get; private set; } = 0;
        public int CreatedCount { get; private set; } = 0;
        public int ChangedCount { get; private set; } = 0;
        public int RemovedCount { get; private set; } = 0;
        public int HiddenCount { get; private set; } = 0;
        public int UnhiddenCount { get; private set; } = 0;
        /// <summary>
        /// Computed from the filtered dictionary rather than kept as a counter. Only AddFiltered
        /// and CopyFiltered change it; Add never does.
        /// </summary>
        public int FilteredCount { get { return _TypeFiltered?.Sum(k => k.Value) ?? 0; } }
        public int DuplicateCount { get; private set; } = 0;
        public int ErrorCount { get; private set; } = 0;
        public int WarningCount { get; private set; } = 0;
        public int QuietCount { get; private set; } = 0;

        /// <summary>
        /// Because errors return before warnings are counted, this cannot go negative. For example,
        /// Count 10 with 2 errors and 1 warning gives 7.
        /// </summary>
        public int OkCount { get { return Count - ErrorCount - WarningCount; } }
        public int NonErrorCount { get { return Count - ErrorCount; } }

        /// <summary>
        /// Per-entity-type tallies filled by Add, plus one for filtering; each stays null until its
        /// first entry.
        /// </summary>
        Dictionary<EntityType, int> _TypeCreated = null;
        Dictionary<EntityType, int> _TypeModified = null;
        Dictionary<EntityType, int> _TypeRemoved = null;
        Dictionary<EntityType, int> _TypeHidden = null;
        Dictionary<EntityType, int> _TypeUnhidden = null;
        Dictionary<EntityType, int> _TypeOther = null;
        Dictionary<EntityType, int> _TypeQueried = null;
        Dictionary<EntityType, int> _TypeFiltered = null;

        /// <summary>
        /// Excludes the queried and filtered tallies, so it counts only entries that Add placed in
        /// the created, modified, removed, hidden, unhidden and other dictionaries.
        /// </summary>
        public int GetTotalCount(EntityType entity) { return GetCreatedCount(entity) + GetModifiedCount(entity) + GetRemovedCount(entity) + GetHiddenCount(entity) + GetUnhiddenCount(entity) + GetOtherCount(entity); }
        public int GetCreatedCount(EntityType entity) { return _TypeCreated?.FindValue(entity, 0) ?? 0; }
        public int GetModifiedCount(EntityType entity) { return _TypeModified?.FindValue(entity, 0) ?? 0; }
        public int GetRemovedCount(EntityType entity) { return _TypeRemoved?.FindValue(entity, 0) ?? 0; }
        public int GetHiddenCount(EntityType entity) { return _TypeHidden?.FindValue(entity, 0) ?? 0; }
        public int GetUnhiddenCount(EntityType entity) { return _TypeUnhidden?.FindValue(entity, 0) ?? 0; }
        public int GetOtherCount(EntityType entity) { return _TypeOther?.FindValue(entity, 0) ?? 0; }
        public int GetQueriedCount(EntityType entity) { return _TypeQueried?.FindValue(entity, 0) ?? 0; }
        public int GetFilteredCount(EntityType entity) { return _TypeFiltered?.FindValue(entity, 0) ?? 0; }

        public void AddFiltered(EntityType entity)
        {
            if (_TypeFiltered == null)
                _TypeFiltered = new Dictionary<EntityType, int>();
            _TypeFiltered[entity] = _TypeFiltered.FindValue(entity, 0) + 1;
        }
        /// <summary>
        /// Adds src's per-type filtered counts into this transfer's counts and keeps existing
        /// entries. A null source, or one with nothing filtered, changes nothing.
        /// </summary>
        public void CopyFiltered(ClientTransferResult src)
        {
            if ((src == null) || (src._TypeFiltered == null))
                return;
            foreach (var kv in src._TypeFiltered)
            {
                if (_TypeFiltered == null)
                    _TypeFiltered = new Dictionary<EntityType, int>();
                _TypeFiltered[kv.Key] = _TypeFiltered.FindValue(kv.Key, 0) + kv.Value;
            }
        }
        #endregion

        /// <summary>
        /// Union of the entity-type flags of every accepted non-error, non-Existed action.
        /// </summary>
        public EntityTypeFlag Changes { get; private set; }
        /// <summary>
        /// Add reads this and IsFilterDuplicates: errors are dropped unless included, and
        /// duplicates are counted but dropped only when filtering is on.
        /// </summary>
        public bool IsIncludeErrors { get; set; } = false;
        public bool IsFilterDuplicates { get; set; } = false;
        public bool IsReturnData { get; set; } = false;
        public bool IsMoveEmbedded { get; set; } = false;
        public bool IsRetryEnabled { get; set; } = false;
        public bool IsBulkMergeEnabled { get; set; } = false;
        /// <summary>
        /// Ids of every accepted action that had one; Add uses the set to detect duplicates.
        /// </summary>
        public HashSet<EntityId> EntityIds { get; } = new HashSet<EntityId>();

        /// <summary>
        /// Builds a list of phrases from the tallies and joins them. asInput switches between
        /// future wording ("to create") and past wording ("created"), and flags choose which
        /// sections appear. action is the singular noun used when falling back to a bare count.
        /// </summary>
        public string GetInfo(bool asInput, ClientTransferInfoFlag flags, string joiner = " - ", bool forceCount = false, string action = "action")
        {
            var info = new List<string>();

            // Process flags
            bool includeType = flags.HasFlag(ClientTransferInfoFlag.Type);
            bool includeCount = flags.HasFlag(ClientTransferInfoFlag.Count);
            bool includeUpdate = flags.HasFlag(ClientTransferInfoFlag.Update);
            bool includeIndividual = flags.HasFlag(ClientTransferInfoFlag.Individual);
            bool includeQuery = flags.HasFlag(ClientTransferInfoFlag.Query);
            bool includeFilter = flags.HasFlag(ClientTransferInfoFlag.Filter);

            // ...Error counts
            if (includeUpdate || includeCount || forceCount)
            {
                if (ErrorCount > 0)
                    info.Add(string.Format("{0} error{1}", ErrorCount, (ErrorCount == 1 ? "" : "s")));
                if (WarningCount > 0)
                    info.Add(string.Format("{0} warning{1}", WarningCount, (WarningCount == 1 ? "" : "s")));
                if (DuplicateCount > 0)
                    info.Add(string.Format("{0} duplicate{1}", DuplicateCount, (DuplicateCount == 1 ? "" : "s")));
            }

            // Per-type query detail is dropped when nothing was queried, which lets the plain
            // QueriedCount line below appear instead.
            if (includeQuery && (_TypeQueried == null))
                includeQuery = false;

            // Queried count
            if (includeQuery)
            {
                var verb = asInput ? "to query" : "queried";
                foreach (var et in EntityTypeExtensions.EntityTypeList())
                {
                    var qc = GetQueriedCount(et);
                    if (qc == 0)
                        continue;
                    info.Add(string.Format("{0} {1} {2}", qc, et.ToValueString(qc == 1 ? "" : "Plural"), verb));
                }
            }
            // Update counts
            if (includeUpdate)
            {
                if (asInput)
                {
                    // The plain queried total is skipped when the per-type query lines already
                    // reported it.
                    if ((QueriedCount > 0) && !includeQuery)
                        info.Add(string.Format("{0} to query", QueriedCount));
                    if (LoadedCount > 0)
                        info.Add(string.Format("{0} to load", LoadedCount));
                    if (GeneratedCount > 0)
                        info.Add(string.Format("{0} to generate", GeneratedCount));
                    if (CreatedCount > 0)
                        info.Add(string.Format("{0} to create", CreatedCount));
                    if (ChangedCount > 0)
                        info.Add(string.Format("{0} to update", ChangedCount));
                    if (RemovedCount > 0)
                        info.Add(string.Format("{0} to remove", RemovedCount));
                    if (HiddenCount > 0)
                        info.Add(string.Format("{0} to hide", HiddenCount));
                    if (UnhiddenCount > 0)
                        info.Add(string.Format("{0} to reinstate", UnhiddenCount));
                    // Embedded totals are left out when per-type lines are shown.
                    if ((EmbeddedCount > 0) && !includeIndividual)
                        info.Add(string.Format("{0} to embed", EmbeddedCount));
                    if (includeFilter && (FilteredCount > 0))
                        info.Add(string.Format("{0} to filter", FilteredCount));
                }
                else
                {
                    if ((QueriedCount > 0) && !includeQuery)
                        info.Add(string.Format("{0} queried", QueriedCount));
                    if (LoadedCount > 0)
                        info.Add(string.Format("{0} loaded", LoadedCount));
                    if (GeneratedCount > 0)
                        info.Add(string.Format("{0} generated", GeneratedCount));
                    if (CreatedCount > 0)
                        info.Add(string.Format("{0} created", CreatedCount));
                    if (ChangedCount > 0)
                        info.Add(string.Format("{0} updated", ChangedCount));
                    if (RemovedCount > 0)
                        info.Add(string.Format("{0} removed", RemovedCount));
                    if (HiddenCount > 0)
                        info.Add(string.Format("{0} hidden", HiddenCount));
                    if (UnhiddenCount > 0)
                        info.Add(string.Format("{0} reinstated", UnhiddenCount));
                    if ((EmbeddedCount > 0) && !includeIndividual)
                        info.Add(string.Format("{0} embedded", EmbeddedCount));
                    if (includeFilter && (FilteredCount > 0))
                        info.Add(string.Format("{0} filtered", FilteredCount));
                    // Only result wording reports unchanged actions, since input transfers never
                    // accept Existed actions.
                    if (NoChangeCount > 0)
                        info.Add(string.Format("{0} not changed", NoChangeCount));
                }
            }

            // Taken before per-type lines are added: true when no problem or update phrases were
            // produced and no query detail was requested. It later decides whether the total count
            // is prefixed.
            bool isQuiet = (info.Count == 0) && !includeQuery;

            // Result wording uses resource strings for most verbs; reinstated is a literal in both
            // modes.
            if (includeIndividual)
            {
                var verb_create = asInput ? "to create" : LorreTra.ClientModel.Properties.Resources.CACHE_CREATED;
                var verb_change = asInput ? "to modify" : LorreTra.ClientModel.Properties.Resources.CACHE_MODIFIED;
                var verb_remove = asInput ? "to remove" : LorreTra.ClientModel.Properties.Resources.CACHE_REMOVED;
                var verb_hide = asInput ? "to hide" : LorreTra.ClientModel.Properties.Resources.CACHE_HIDDEN;
                var verb_reinstate = asInput ? "to reinstate" : "reinstated";
                var verb_filter = asInput ? "to filter" : LorreTra.ClientModel.Properties.Resources.CACHE_FILTERED;

                // Emits one phrase per entity type with any tally, skipping EntityType.None. Types
                // whose counts are all zero, with filtered counted only when requested, are
                // skipped.
                foreach (var et in EntityTypeExtensions.EntityTypeList().Where(t => t != EntityType.None))
                {
                    int cc = GetCreatedCount(et);
                    int mc = GetModifiedCount(et);
                    int rc = GetRemovedCount(et);
                    int hc = GetHiddenCount(et);
                    int uc = GetUnhiddenCount(et);
                    int oc = GetOtherCount(et);
                    int fc = includeFilter ? GetFilteredCount(et) : 0;
                    if (cc + mc + rc + hc + uc + oc + fc == 0)
                        continue;

                    var counts = new List<string>();
                    var extras = new List<string>();

                    // The "other" count carries no verb, so it reads as a plain noun phrase such
                    // as "3 <plural name>".
                    if (oc != 0)
                        counts.Add(string.Format("{0} {1}", oc, et.ToValueString(oc == 1 ? "" : "Plural")));
                    if (cc != 0)
                        counts.Add(string.Format("{0} {1} {2}", cc, et.ToValueString(cc == 1 ? "" : "Plural"), verb_create));
                    if (mc != 0)
                        counts.Add(string.Format("{0} {1} {2}", mc, et.ToValueString(mc == 1 ? "" : "Plural"), verb_change));
                    if (rc != 0)
                    {
                        // When the only earlier phrase is the verb-less "other" count, the removal
                        // is shown in brackets as a qualifier. For example, oc 3 and rc 1 gives "3
                        // <plural name> (1 removed)". Otherwise it stands as its own phrase.
                        if ((counts.Count == 0) || (cc != 0) || (mc != 0))
                            counts.Add(string.Format("{0} {1} {2}", rc, et.ToValueString(rc == 1 ? "" : "Plural"), verb_remove));
                        else
                            extras.Add(string.Format("{0} {1}", rc, verb_remove));
                    }
                    if (hc != 0)
                    {
                        if ((counts.Count == 0) || (cc != 0) || (mc != 0))
                            counts.Add(string.Format("{0} {1} {2}", hc, et.ToValueString(hc == 1 ? "" : "Plural"), verb_hide));
                        else
                            extras.Add(string.Format("{0} {1}", hc, verb_hide));
                    }
                    if (uc != 0)
                    {
                        if ((counts.Count == 0) || (cc != 0) || (mc != 0))
                            counts.Add(string.Format("{0} {1} {2}", uc, et.ToValueString(uc == 1 ? "" : "Plural"), verb_reinstate));
                        else
                            extras.Add(string.Format("{0} {1}", uc, verb_reinstate));
                    }
                    // Filtered entries become a bracketed extra whenever any other phrase exists
                    // for the type, whatever that phrase is.
                    if (fc != 0)
                    {
                        if (counts.Count == 0)
                            counts.Add(string.Format("{0} {1} {2}", fc, et.ToValueString(fc == 1 ? "" : "Plural"), verb_filter));
                        else
                            extras.Add(string.Format("{0} {1}", fc, verb_filter));
                    }

                    if (extras.Count == 0)
                        info.Add(string.Join(", ", counts));
                    else
                        info.Add(string.Join(", ", counts) + " (" + string.Join(", ", extras) + ")");
                }
            }

            // With no phrases, the text is just the total, for example "1 action" or "4 actions".
            // forceCount, or a quiet Count request, prefixes the total, for example "5 actions - 2
            // errors - 3 created".
            string results = null;
            if (info.Count == 0)
                results = string.Format("{0} {1}{2}", Count, action, (Count == 1 ? "" : "s"));
            else if (forceCount || (includeCount && isQuiet))
                results = string.Format("{0} {1}{2}{3}{4}", Count, action, (Count == 1 ? "" : "s"), joiner, string.Join(joiner, info));
            else
                results = string.Join(joiner, info);

            // The source-type prefix is joined with " - " whatever joiner is; capitalisation is
            // applied to the whole finished string.
            return (includeType ? SourceType.ToValueString() + " - " + results : results).CapitaliseFirst();
        }

        /// <summary>
        /// Uses the base flag set and picks wording from IsInput, so inputs read in future tense
        /// and results in past tense.
        /// </summary>
        public override string ToString()
        {
            return GetInfo(IsInput, ClientTransferInfoFlag.AllBase);
        }
    }

    /// <summary>
    /// Holds the callbacks and settings for one process type; nothing in this file invokes them.
    /// </summary>
    public class ClientTransferInputDelegates
    {
        public ClientTransferInputDelegates(ClientProcessType process) { Process = process; }

        public ClientProcessType Process { get; }

        public Func<ICancel, int, int, int, IDisposable> Start { get; set; }
        public Action<ICancel, IDisposable> Stop { get; set; }
        public Func<ICancel, Task<ClientResult>> Pause { get; set; }
        public Action<ICancel, ClientActionInput, IDisposable> PreAction { get; set; }
        public Func<ICancel, ClientActionInput, EntityId, IDisposable, Task<ClientResult>> PreCreate { get; set; }
        public Func<ICancel, ClientActionInput, ClientActionResult, ClientTransferResult, IDisposable, ClientProcessType, Task<ClientResult>> Handled { get; set; }
        public Func<ICancel, ClientActionInput, ClientActionResult, ClientTransferResult, IDisposable, ClientProcessType, Task<ClientResult>> Failed { get; set; }
        public Func<ClientActionInput, bool> LoadDataFilter { get; set; }
        public Func<ICancel, ClientActionInput, ILoadableEntity, IDisposable, Task<ClientResult<Tuple<ILoadableEntity, bool>>>> LoadData { get; set; }
        public bool IsParallelLoadData { get; set; } = false;
        public ClientTransferErrorAction DataErrorAction { get; set; }
        public Func<ICancel, UpdateType, Guid, IEntity, ISync, IClientActionContext, ClientResult<IEntity>> Translate { get; set; }
        public Func<EntityId, IClientTranslate, EntityId> TranslateId { get; set; }
        public ICancel Cancel { get; set; }
    }

    [Serializable]
    public class ClientTransferInput : ClientTransferBase
    {
        public ClientTransferInput(EntitySourceType sourceType) : base(sourceType) { }

        #region Actions
        /// <summary>
        /// Stays null until the first stored action, and is reset to null by ExtractActions.
        /// </summary>
        Queue<ClientActionInput> _Actions { get; set; } = null;

        /// <summary>
        /// Only ClientActionInput instances are stored, so any other action makes the base Add
        /// return false uncounted. MergeCount grows only for stored actions.
        /// </summary>
        protected override bool AddAction(ClientActionBase action)
        {
            var ia = action as ClientActionInput;
            if (ia == null)
                return false;
            if (ia.IsMerge)
                MergeCount++;
            if (_Actions == null)
                _Actions = new Queue<ClientActionInput>();
            _Actions.Enqueue(ia);
            return true;
        }

        /// <summary>
        /// Enumerates the live queue, or an empty one when nothing is stored or after
        /// ExtractActions.
        /// </summary>
        public IEnumerable<ClientActionInput> Actions { get { return _Actions ?? new Queue<ClientActionInput>(); } }

        /// <summary>
        /// Entry point for callers; isRecursed false means the action is always offered to
        /// AddAction for storage.
        /// </summary>
        public void Add(ClientActionInput action) { Add(action, false); }

        public override bool IsInput { get { return true; } }

        public int MergeCount { get; private set; } = 0;

        /// <summary>
        /// Kept apart from UnhiddenCount, which counts Unhidden actions; this set holds ids
        /// registered through AddUnhidden.
        /// </summary>
        HashSet<EntityId> _UnhiddenIds { get; set; } = null;
        public int UnhideCount { get { return _UnhiddenIds?.Count ?? 0; } }

        public bool IsUnhidden(EntityId id) { return _UnhiddenIds?.Contains(id) ?? false; }
        /// <summary>
        /// A null id is ignored, and a repeated id is kept once because the set deduplicates.
        /// </summary>
        public void AddUnhidden(EntityId id)
        {
            if (id == null)
                return;
            if (_UnhiddenIds == null)
                _UnhiddenIds = new HashSet<EntityId>();
            _UnhiddenIds.Add(id);
        }
        /// <summary>
        /// Returns the result of ToHash on the stored set, or a new empty set when none exists.
        /// </summary>
        public HashSet<EntityId> GetUnhiddenIds() { return _UnhiddenIds?.ToHash() ?? new HashSet<EntityId>(); }
        #endregion

        /// <summary>
        /// Hands the caller the queue and clears the stored one, so Actions is empty afterwards.
        /// Counters, EntityIds and Changes still reflect the extracted actions.
        /// </summary>
        public Queue<ClientActionInput> ExtractActions()
        {
            var actions = _Actions ?? new Queue<ClientActionInput>();
            _Actions = null;
            return actions;
        }

        public ClientTransferInputDelegates Delegates { get; set; } = null;

        public ClientTransferShowProgress ShowProgress { get; set; } = ClientTransferShowProgress.Yes;

        /// <summary>
        /// Returns 0 when no LoadData delegate is set. Otherwise it counts the stored actions that
        /// are neither errors nor removed or hidden, whose value is an unloaded ILoadableEntity
        /// with the Embedded part flag, and that pass extraFilter when one is given.
        /// </summary>
        public int GetLoadDataCount(Func<ClientActionInput, bool> extraFilter)
        {
            if (Delegates?.LoadData == null)
                return 0;
            return Actions.Count(action =>
            {
                if (action.IsError || action.IsRemovedOrHidden)
                    return false;
                var value = action.Value as ILoadableEntity;
                if (value == null)
                    return false;
                if (value.IsLoaded())
                    return false;
                if (!action.Part.HasFlag(EntityPart.Embedded))
                    return false;
                if ((extraFilter != null) && !extraFilter(action))
                    return false;
                return true;
            });
        }
    }
}
