using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Data
{
    public partial class Database
    {
        /// <summary>
        /// Builds a Jump row from the model jump and queues it, with its Test-scoped attributes and
        /// its trials, for insert; nothing is submitted here, because the caller's SubmitChanges
        /// does that. The entity types touched are ORed into changes, so several calls can share
        /// one flag set. The model jump is changed in place: its Id, and the Ids of any trials
        /// inserted, are rewritten.
        /// </summary>
        private Jump _AddJump(Model.Jump jump, ISync sync, ref EntityTypeFlag changes)
        {
            if (sync != null)
            {
                // Runs only when a sync record is supplied; a local add with no sync skips the
                // duplicate check.
                ThrowOnDuplicateSync(sync);
            }
            // When IsSyncData is set, a jump with an empty RecordingId is rejected before any row
            // is queued, so a failed call leaves nothing pending.
            if (IsSyncData && jump.RecordingId == Guid.Empty)
            {
                throw new DatabaseException(ModelResources.EntityType.Test.Capital +
                    " does not have an associated " + ModelResources.EntityType.Recording.Lower);
            }
            // A supplied sync always forces a fresh Guid, even if the jump already has an Id; with
            // no sync, a non-empty Id is kept. For example, Id X with no sync stays X, but Id X
            // with a sync becomes a new Guid. The result is written back to jump.Id, so the
            // attributes, trials and data-status calls below use the stored Id.
            jump.Id = (sync != null || jump.Id == Guid.Empty) ? Guid.NewGuid() : jump.Id;
            var typeId = jump.JumpType.TypeId;

            // Notes and the data source description are cut to MAX_COMMENTS_LENGTH with a "..."
            // suffix, and an empty ParamJson is stored as null. Dates below the minimum are
            // clamped or nulled. A RecordingId equal to the jump's own Id is stored as Guid.Empty.
            var j = new Jump
            {
                Id = jump.Id, 
                AthleteId = jump.AthleteId, 
                BodyWeight = jump.Weight, 
                JumpParam = jump.Param,
                ParamJson = string.IsNullOrEmpty(jump.ParamJson) ? null : jump.ParamJson,
                DataSourceDescription = (jump.Metadata.DataSourceDescription ?? string.Empty).TrimLength(JumpMetadata.MAX_COMMENTS_LENGTH, "..."),
                DateOfRecording = jump.Metadata.DateOfRecording.MinValueIfLessThanMinValue(),
                RecordedDate = jump.Metadata.Recorded.NullIfLessThanMinValue(),
                RecordedOffset = jump.Metadata.RecordedOffset,
                RecordedTimezone = jump.Metadata.RecordedTimezone,
                DateOfAnalysis = jump.AnalysedLocal?.NullIfLessThanMinValue(),
                Analysed = jump.Metadata.Analysed?.NullIfLessThanMinValue(),
                AnalysedOffset = jump.Metadata.AnalysedOffset,
                AnalysedTimezone = jump.Metadata.AnalysedTimezone,
                AnalysisInfo = jump.AnalysisInfo ?? string.Empty,
                SamplingFrequency = jump.Metadata.SamplingFrequency,
                JumpType = typeId,
                Comments = jump.Notes?.TrimLength(JumpMetadata.MAX_COMMENTS_LENGTH, "...") ?? string.Empty,
                AthleteProtocolId = jump.Metadata.AthleteProtocolId,
                ProtocolJumpId = jump.Metadata.ProtocolJumpId,
                RecordingId = jump.RecordingId == jump.Id ? Guid.Empty : jump.RecordingId
            };
            DB.Jumps.InsertOnSubmit(j);
            UpdateDataStatusJump(jump.Id, jump.AthleteId);
            // The jump counts as loaded when jump.IsLoaded() is true, and EntityParts.All marks
            // every part as written.
            SetDataUpdateValue(jump.Id, jump, UpdateType.Loaded, sync,
                EntityParts.All, jump.IsLoaded());
            if (jump.Attributes != null)
            {
                InitAttributeCreateOrder();
                // Only attributes in the Test scope are stored. Each one takes its CreateOrder
                // from GetNextAttributeCreateOrder in the order FilterAttributeScope yields them,
                // after InitAttributeCreateOrder.
                foreach (var a in jump.Attributes.FilterAttributeScope(AttributeScope.Test))
                {
                    var attribute = new JumpAttribute()
                    {
                        Id = Guid.NewGuid(),
                        JumpId = jump.Id, 
                        AttributeTypeId = a.TypeId, 
                        AttributeValueId = a.ValueId,
                        CreateOrder = GetNextAttributeCreateOrder()
                    };
                    DB.JumpAttributes.InsertOnSubmit(attribute);
                }
            }

            // Trials are numbered from 1 in the order jump.Trials holds them, without sorting by
            // start time. A per-trial sync is looked up only when sync is an ISyncMap. Otherwise
            // tSync is null and _InsertTrial builds one from the parent's type if the parent has a
            // sync.
            if (jump.Trials.Count > 0)
            {
                // Add trials, too.  For generality, we yield null SyncType if no sync data
                // has been supplied; otherwise we use the type inherited from the jump
                // parent.

                var i = 1;
                var syncMap = sync as ISyncMap;
                foreach (var t in jump.Trials)
                {
                    var tSync = syncMap?.FindSync(EntityType.Trial, t.Id);
                    _InsertTrial(jump.Id, t, i, tSync, sync?.Type);
                    i++;
                }
            }
            // Test and Trial are flagged even when the jump has no trials.
            changes |= EntityTypeFlag.Test | EntityTypeFlag.Trial;

            if (jump.Metadata.AthleteProtocolId.HasValue)
            {
                // The AthleteProtocol flag is added only when the status update reports a change.
                if (_UpdateAthleteProtocolStatus(jump.Metadata.AthleteProtocolId.Value, true))
                {
                    changes |= EntityTypeFlag.AthleteProtocol;
                }
            }

            // The returned row's Id equals jump.Id as rewritten above.
            return j;
        }

        /// <summary>
        /// Adds a single jump inside the DB and transaction guards and submits it. The returned Id
        /// can differ from the one passed in when a sync is given.
        /// </summary>
        public Guid AddJump(Model.Jump jump, ISync sync = default)   
        {
            using (ProtectDB()) using (var g = ProtectTransaction())
            {
                var changes = EntityTypeFlag.None;
                var j = _AddJump(jump, sync, ref changes);
                SubmitChanges(changes, g);
                return j.Id;
            }
        }

        /// <summary>
        /// Adds every jump in one transaction with one shared change set, and returns the Ids in
        /// input order. ToList runs each _AddJump before SubmitChanges. Without it the lazy Select
        /// would not have run, and nothing would be queued at submit time.
        /// </summary>
        public List<Guid> AddJumps(List<Tuple<Model.Jump, ISync>> jumps)
        {
            using (ProtectDB()) using (var g = ProtectTransaction())
            {
                var changes = EntityTypeFlag.None;
                var results = jumps.Select(j => _AddJump(j.Item1, j.Item2, ref changes).Id).ToList();
                SubmitChanges(changes, g);
                return results;
            }
        }

        /// <summary>
        /// Reconciles the stored trials of jumpId with jump.Trials. A DB trial is removed when its
        /// Id is absent from the incoming list. A non-placeholder Id the DB lacks is inserted.
        /// Every other incoming trial is renumbered, and it is fully rewritten unless it is a
        /// placeholder. For example, DB {A,B,C} and incoming {B placeholder, C, D} remove A, insert
        /// D, and renumber B and C.
        /// </summary>
        private void _UpdateTrials(
            Guid jumpId, Jump dbJump, Model.Jump jump, ISync sync)
        {
            var currentIds = DB.Trials.Where(t => t.JumpId == jumpId)
                .Select(t => t.Id).ToHash();
            var newIds = jump.Trials.Where(trial =>
                !trial.IsPlaceholder && !currentIds.Contains(trial.Id)).
                Select(trial => trial.Id).ToHash();

            // At this point we create a lookup table based on the incoming trial Ids.
            // Since we may need remove some trials, anything we didn't see will go.

            var incomingIds = jump.Trials.Select(trial => trial.Id).ToHash();
            // Placeholders count as incoming Ids here, so a placeholder keeps its stored trial
            // alive even though none of its data is rewritten.
            var toRemove = currentIds.Where(trialId => 
                !incomingIds.Contains(trialId)).ToList();

            // Now we sort the incoming trials by chronological order.  This will allow
            // us to assign trial Ordering numbers starting from 1.  Placeholders scan
            // the local table to see if a trial with the same Id exists; if it does
            // we use that time.

            var sorted = jump.Trials.Select(trial =>
                Tuple.Create(trial, trial.IsPlaceholder ? 
                    DB.Trials.Where(t => t.JumpId == jumpId && t.Id == trial.Id).
                    FirstOrDefault()?.StartTime ?? default : trial.StartTime)).
                OrderBy(item => item.Item2).
                ToList();

            // The incoming trials are already sorted by start time at this point. A placeholder
            // takes its stored StartTime, or default when no stored row matches, so unmatched
            // placeholders sort first. Removals are queued before any updates or inserts.
            _RemoveTrials(toRemove);

            // Numbering restarts at 1 for every update, so stored TrialOrder values are always
            // renumbered from the sorted list.
            var order = 1;
            foreach (var item in sorted)
            {
                var trial = item.Item1;

                // New trial not in the database: 
                if (newIds.Contains(trial.Id))
                {
                    // A new trial gets its sync only from the ISyncMap entry. _InsertTrial builds
                    // a fresh sync from sync.Type when no entry exists.
                    var tSync = sync == null ? null : (sync as ISyncMap)?.FindSync(EntityType.Trial, trial.Id);
                    _InsertTrial(jumpId, trial, order, tSync, sync?.Type);
                }
                else
                {
                    // Here we get the actual trial out of the database and update the
                    // trial order.  If this trial is not a placeholder, we also update
                    // the other properties.

                    var t = DB.Trials.Where(tt => tt.Id == trial.Id).FirstOrDefault();
                    if (t == null)
                    {
                        // A placeholder whose Id is not stored reaches this branch, because newIds
                        // excludes placeholders. It is skipped without consuming an order number,
                        // since the continue also skips order++.
                        continue;
                    }

                    var replaceResults = false;

                    // For a full trial, the limb, times and results flag are overwritten. Results
                    // are replaced only when a container is present. When the container is null,
                    // HasTrialResults becomes false and no results are rewritten.
                    if (!trial.IsPlaceholder)
                    {
                        t.Limb = (int)trial.Limb;
                        t.StartTime = trial.StartTime;
                        t.EndTime = trial.EndTime;
                        t.HasTrialResults = trial.ResultContainer != null;

                        if (trial.ResultContainer != null)
                        {
                            replaceResults = true;
                            _UpdateTrialResults(trial.Id, trial.ResultContainer);
                        }
                    }

                    // Placeholders get only this new order; all their other columns stay as
                    // stored.
                    t.TrialOrder = order;

                    // Sync state: if this is a Sync operation, we keep track of the trials.

                    ISync tSync;
                    // No sync gives a null trial sync. SyncType.Keep gives Sync.Keep. Any other
                    // type uses the ISyncMap entry first. Failing that, it builds a sync from the
                    // trial's stored DataUpdates row: its remote Id, tag, date and legacy Id, with
                    // the requested type. If no row exists, it falls back to Sync.Keep.
                    if (sync != null)
                    {
                        // SyncType.Keep keeps the trial's existing sync state.
                        if (sync.Type == SyncType.Keep)
                        {
                            tSync = Sync.Keep;
                        }
                        else
                        {
                            // This retrieves the actual status the trial has in the database at this moment.

                            tSync = (sync as ISyncMap)?.FindSync(EntityType.Trial, trial.Id) ??
                                (DB.DataUpdates.Where(u => u.Table == (int)EntityType.Trial && u.Id == trial.Id).Select(u =>
                                    Sync.Build(sync.Type, EntityId.FromValue(EntityType.Trial, u.RemoteId),
                                    Model.Tag.FromString(u.RemoteTag), u.RemoteDate, EntityId.FromValue(EntityType.Trial, u.LegacyId))).FirstOrDefault() ?? Sync.Keep);
                        }
                    }
                    else
                    {
                        tSync = null;
                    }

                    // The trial counts as loaded only if its results were replaced.

                    SetDataUpdateValue(trial.Id, trial, UpdateType.Loaded, tSync,
                        EntityParts.All, replaceResults, !trial.IsPlaceholder);
                }
                // Each trial that reached the database, inserted or updated, consumes one order
                // number.
                order++;
            }
        }

        /// <summary>
        /// Updates a stored jump inside the DB and transaction guards. An empty id returns
        /// silently, but a missing row throws. The part flags choose what is rewritten: Members for
        /// the columns, Attributes for the attribute set, and Embedded for the trials and the
        /// loaded state. Test and Trial are always flagged on submit.
        /// </summary>
        public void UpdateJump(Guid id, Model.Jump jump, EntityPart part, ISync sync = default)
        {
            if (id == Guid.Empty)
            {
                return;
            }

            using (ProtectDB()) using (var g = ProtectTransaction())
            {
                var j = DB.Jumps.Where(a => a.Id == id).FirstOrDefault();
                if (j == null)
                {
                    throw new DatabaseException(ModelResources.EntityType.Test.Capital +
                        " does not exist in the database");
                }

                // The protocol link is fixed after creation. Any difference from the stored
                // ProtocolJumpId, including a change to or from null, throws before anything is
                // modified.
                if (j.ProtocolJumpId != jump.Metadata.ProtocolJumpId)
                {
                    throw new DatabaseException("Cannot change parent protocol of " +
                        ModelResources.EntityType.Test.Lower);
                }

                // If the jump properties are being updated....here we update them.  

                if (part.HasFlag(EntityPart.Members))
                {
                    // Uses the same column mapping as _AddJump, except that the type comes from
                    // jump.JumpTypeId and the RecordingId self-check compares against id.
                    j.AthleteId = jump.AthleteId;
                    j.BodyWeight = jump.Weight;
                    j.JumpParam = jump.Param;
                    j.ParamJson = string.IsNullOrEmpty(jump.ParamJson) ? null : jump.ParamJson;
                    j.DataSourceDescription = (jump.Metadata.DataSourceDescription ?? string.Empty).TrimLength(JumpMetadata.MAX_COMMENTS_LENGTH, "...");
                    j.DateOfRecording = jump.Metadata.DateOfRecording.MinValueIfLessThanMinValue();
                    j.RecordedDate = jump.Metadata.Recorded.NullIfLessThanMinValue();
                    j.RecordedOffset = jump.Metadata.RecordedOffset;
                    j.RecordedTimezone = jump.Metadata.RecordedTimezone;
                    j.DateOfAnalysis = jump.AnalysedLocal?.NullIfLessThanMinValue();
                    j.Analysed = jump.Metadata.Analysed?.NullIfLessThanMinValue();
                    j.AnalysedOffset = jump.Metadata.AnalysedOffset;
                    j.AnalysedTimezone = jump.Metadata.AnalysedTimezone;
                    j.AnalysisInfo = jump.AnalysisInfo ?? string.Empty;
                    j.SamplingFrequency = jump.Metadata.SamplingFrequency;
                    j.JumpType = jump.JumpTypeId;
                    j.Comments = jump.Notes?.TrimLength(JumpMetadata.MAX_COMMENTS_LENGTH, "...") ?? string.Empty;
                    j.RecordingId = jump.RecordingId == id ? Guid.Empty : jump.RecordingId;
                }

                // Here we do the same for the jump attributes.

                if (part.HasFlag(EntityPart.Attributes))
                {
                    // Attributes are replaced wholesale: every stored attribute of the jump is
                    // deleted, then the current Test-scoped set is inserted with new Ids and a
                    // fresh create order.
                    InitAttributeCreateOrder();
                    DB.JumpAttributes.DeleteAllOnSubmit(
                        DB.JumpAttributes.Where(n => n.JumpId == id));
                    // Flushes the deletes to the database now, inside the open transaction guard,
                    // before the replacement rows are queued.
                    DB.SubmitChanges();

                    if (jump.Attributes != null)
                    {
                        foreach (var a in jump.Attributes.FilterAttributeScope(AttributeScope.Test))
                        {
                            var attribute = new JumpAttribute()
                            {
                                Id = Guid.NewGuid(),
                                JumpId = id, 
                                AttributeTypeId = a.TypeId, 
                                AttributeValueId = a.ValueId,
                                CreateOrder = GetNextAttributeCreateOrder()
                            };
                            DB.JumpAttributes.InsertOnSubmit(attribute);
                        }
                    }
                }
                // The jump is marked loaded only when Embedded is requested and jump.IsLoaded() is
                // true. The last argument also depends only on Embedded.
                SetDataUpdateValue(id, jump, UpdateType.Updated, sync, part,
                    part.HasFlag(EntityPart.Embedded) && jump.IsLoaded(),
                    part.HasFlag(EntityPart.Embedded));

                // Now for the super complicated part that is the trials updating.
                // The plan here is that we need to sort out any trials that are
                // missing, any trials that are new (i.e. need to be added to the
                // database), and any that need simply to be updated.

                if (part.HasFlag(EntityPart.Embedded))
                {
                    // With a sync, trials are reconciled even when the incoming list is empty, and
                    // that removes every stored trial. Without a sync, an empty list leaves the
                    // stored trials untouched.
                    if (sync != null || jump.Trials.Count > 0)
                    {
                        _UpdateTrials(id, j, jump, sync);
                    }
                }

                SubmitChanges(EntityTypeFlag.Test | EntityTypeFlag.Trial, g);
            }
        }

        /// <summary>
        /// Queues deletion of the raw data and results of the given trials, then of the trials
        /// themselves, and marks each one removed with Sync.Keep. An empty list returns at once.
        /// When affected is given, it receives each trial's DataUpdate entry after the removal is
        /// marked.
        /// </summary>
        private void _RemoveTrials(List<Guid> trialIds, IList<DatabaseUpdate> affected = null)
        {
            if (trialIds.Count == 0)
            {
                return;
            }

            DB.TrialRawDatas.DeleteAllOnSubmit(
                DB.TrialRawDatas.Where(rd => trialIds.Contains(rd.TrialId)));
            DB.TrialResults.DeleteAllOnSubmit(
                DB.TrialResults.Where(tr => trialIds.Contains(tr.TrialId)));
            trialIds.ForEach(trialId => SetDataUpdateRemoved(EntityType.Trial, trialId, Sync.Keep));
            DB.Trials.DeleteAllOnSubmit(
                DB.Trials.Where(tr => trialIds.Contains(tr.Id)));
            affected?.AddRange(trialIds.Select(trialId => 
                GetDataUpdate(EntityType.Trial, trialId)));
        }

        /// <summary>
        /// Queues one trial row at the given order. An explicit sync is checked for duplicates. If
        /// none is given but a parent type is, a fresh sync of that type is built. The Id follows
        /// the jump rule: any sync or an empty Id yields a new Guid, which is written back to
        /// trial.Id and returned.
        /// </summary>
        private Guid _InsertTrial(
            Guid jumpId, Model.Trial trial, int trialOrder, ISync sync, SyncType? syncType)
        {
            if (sync != null)
            {
               ThrowOnDuplicateSync(sync);
            }
            else if (syncType.HasValue)
            {
                sync = Sync.Build(syncType.Value);
            }

            trial.Id = (sync != null || trial.Id == Guid.Empty) ? Guid.NewGuid() : trial.Id;
            var t = new Trial 
            { 
                Id = trial.Id, 
                JumpId = jumpId, 
                Limb = (int)trial.Limb, 
                TrialOrder = trialOrder, 
                StartTime = trial.StartTime, 
                EndTime = trial.EndTime,
                HasTrialResults = trial.ResultContainer != null
            };
            // The trial counts as loaded exactly when it carries a result container.
            SetDataUpdateValue(trial.Id, trial, UpdateType.Loaded, sync,
                EntityParts.All,
                trial.ResultContainer != null);
            DB.Trials.InsertOnSubmit(t);

            if (trial.ResultContainer != null)
            {
                // If we're inserting a new trial, we cannot replace any results so
                // there's nothing to remove.

                _UpdateTrialResults(trial.Id, trial.ResultContainer, false);
            }
            return trial.Id;
        }

        /// <summary>
        /// Writes one TrialResult per entry in the container. An invalid result is stored with a
        /// null Value, but its time and repeat are kept. A null container returns before anything
        /// is touched, so stored results stay. With replace, all prior results of the trial are
        /// deleted first.
        /// </summary>
        private void _UpdateTrialResults(Guid trialId, EvaluationResultContainer container,
            bool replace = true)
        {
            if (container == null)
            {
                return;
            }

            if (replace)
            {
                DB.TrialResults.DeleteAllOnSubmit(DB.TrialResults.Where(tr => tr.TrialId == trialId));
            }

            _InitResultDefinitionCaches();

            foreach (var r in container.Results)
            {
                // Passing true creates a ResultName for a reference seen for the first time, so
                // NameId is not left empty for unknown references.
                var nameId = _ResultTermToNameId(r.ResultTerm, true);
                var result = new TrialResult()
                {
                    Id = Guid.NewGuid(), 
                    TrialId = trialId, 
                    NameId = nameId, 
                    Time = r.ResultTime,
                    Value = r.IsValid ? (double?)r.ResultValue : null,
                    Repeat = r.ResultRepeat
                };
                DB.TrialResults.InsertOnSubmit(result);
            }
        }

        /// <summary>
        /// Fills two caches under a lock on _resultNameIdCache, which guards both dictionaries. The
        /// first maps a ResultName row Id to its reference term. The second maps a reference Id to
        /// a row Id. If both are non-empty the fill is skipped unless force is set. Rows whose
        /// reference Id LookupReferenceResult cannot resolve are left out.
        /// </summary>
        private void _InitResultDefinitionCaches(bool force = false)
        {
            lock (_resultNameIdCache)
            {
                // Note that this code introduces a dependency in the data access
                // layer to the complete set of possible result references.  In doing
                // so it preloads the remainder of the reference results to avoid paying
                // this cost later during query results.  In any case the space required
                // for this set of references is relatively modest.

                if (!force && _resultNameIdCache.Count > 0 && _resultNameCache.Count > 0)
                {
                    return;
                }

                _resultNameIdCache.Clear();
                _resultNameCache.Clear();

                foreach (var n in DB.ResultNames)
                {
                    var term = Results.LookupReferenceResult(n.ReferenceId);
                    if (term != null)
                    {
                        _resultNameIdCache[n.Id] = term;
                        // When several rows share a ReferenceId, every row maps forward to its
                        // term, but the reverse lookup keeps the first row read.
                        if (!_resultNameCache.ContainsKey(n.ReferenceId))
                        {
                            _resultNameCache[n.ReferenceId] = n.Id;
                        }
                    }
                }
            }
        }

        private ResultTerm _ResultNameIdToResultTerm(Guid nameId)
        {
            lock (_resultNameIdCache)
            {
                // Returns null for a name Id that is absent from the cache; the database is not
                // queried.
                return _resultNameIdCache.TryGetValue(nameId, out var term) ? term : null;
            }
        }

        /// <summary>
        /// Looks up the unique database Id for the result reference.  If the result
        /// cannot be found, this method returns Guid.Empty.
        /// </summary>
        /// <param name="term">The result term</param>
        /// <returns>The unique database Id.</returns>

        private Guid _ResultTermToNameId(ResultTerm term)
        {
            // This overload is lookup-only: a reference missing from the cache is logged,
            // Guid.Empty is returned, and no ResultName row is ever queued.
            return _ResultTermToNameId(term, false);
        }

        /// <summary>
        /// A cache hit returns at once. On a miss with insertion allowed, an existing ResultName
        /// row with that reference is reused. Otherwise a new row is queued, with the unit taken
        /// from term.ResultUnit.UnitString(true). Both cache directions are then filled, so later
        /// results with the same reference skip the query.
        /// </summary>
        private Guid _ResultTermToNameId(ResultTerm term, bool insertIfNotPresent)
        {
            lock (_resultNameIdCache)
            {
                var ref_id = term.ReferenceId;
                if (!_resultNameCache.TryGetValue(ref_id, out var result))
                {
                    if (!insertIfNotPresent)
                    {
                        Trace.TraceWarning("Result reference " + ref_id + " not found in local lookup table during query");
                        return Guid.Empty;
                    }

                    // The reference was not found but we now know we need
                    // to insert it.  If the definition is already there we simply
                    // use that Id; if not, we insert it now.

                    var name = DB.ResultNames.Where(n => n.ReferenceId == ref_id).FirstOrDefault();
                    if (name == null)
                    {
                        name = new ResultName
                        {
                            Id = Guid.NewGuid(),
                            ReferenceId = ref_id,
                            Unit = term.ResultUnit.UnitString(true)
                        };
                        // The row is only queued. Its Id is cached at once, so results inserted in
                        // the same submission can point to it.
                        DB.ResultNames.InsertOnSubmit(name);
                    }

                    // We either obtained or constructed the name, so cache the Id and
                    // the term.

                    _resultNameCache[ref_id] = name.Id;
                    _resultNameIdCache[name.Id] = term;
                    result = name.Id;
                }

                return result;
            }
        }

        /// <summary>
        /// Deletes a jump inside the DB and transaction guards. _DeleteJump collects the entity
        /// types it touched as flags, together with onSuccess delegates (passed on to
        /// _DeleteRecording), and SubmitChanges receives both.
        /// </summary>
        public void DeleteJump(Guid id, Model.Jump jump, ISync sync = default, IList<DatabaseUpdate> affected = null, 
            bool deleteRecordings = true)
        {
            using (ProtectDB()) using (var g = ProtectTransaction())
            {
                var onSuccess = new List<Delegate>();
                SubmitChanges(_DeleteJump(id, jump, sync, affected, deleteRecordings, onSuccess), g, onSuccess);
            }
        }

        /// <summary>
        /// Queues deletion of the jump and everything hanging from it, and returns the entity types
        /// it touched. An empty id throws. A jump already listed in affected returns None, so a
        /// cascade reaching the same jump twice queues nothing more.
        /// </summary>
        private EntityTypeFlag _DeleteJump(Guid id, Model.Jump jump, ISync sync, IList<DatabaseUpdate> affected,
            bool deleteRecordings, List<Delegate> onSuccess)
        {
            if (id == Guid.Empty)
            {
                throw new DatabaseException(ModelResources.EntityType.Test.Capital + " ID not supplied");
            }
            if (affected != null && affected.Contains(EntityType.Test, id))
            {
                return EntityTypeFlag.None;
            }

            var j = DB.Jumps.Where(a => a.Id == id).FirstOrDefault();
            if (j == null)
            {
                throw new DatabaseException(ModelResources.EntityType.Test.Capital +
                    " does not exist in the database");
            }
            InitAttributeCreateOrder();

            // The protocol Id is read before the row is queued for deletion. A null value becomes
            // Guid.Empty, and that skips the status update below.
            var protocolId = DB.Jumps.Where(jj => jj.Id == id).Select(jj => 
                jj.AthleteProtocolId).FirstOrDefault() ?? Guid.Empty;

            DB.JumpAttributes.DeleteAllOnSubmit(DB.JumpAttributes.Where(a => a.JumpId == id));
            DB.JumpNotes.DeleteAllOnSubmit(DB.JumpNotes.Where(n => n.JumpId == id));
            // Trial removal also deletes the trials' results and raw data, and adds their
            // DataUpdate entries to affected.
            _RemoveTrials(DB.Trials.Where(t => t.JumpId == id).Select(t => t.Id).ToList(), affected);
            var result = EntityTypeFlag.Test | EntityTypeFlag.Trial;

            // The recording is deleted only when no other jump points to it. For example, if two
            // jumps share recording R, deleting one leaves R in place, and deleting the second
            // removes it.
            if (deleteRecordings)
            {
                var rid = j.RecordingId;
                if (rid != Guid.Empty && !(from j2 in DB.Jumps where j2.RecordingId == rid && 
                    j2.Id != id select j2).Any())
                {
                    result |= _DeleteRecording(rid, null, Sync.Keep, affected, false, onSuccess);
                }
            }
            DB.Jumps.DeleteOnSubmit(j);
            // Passes false to the athlete protocol's status update, and adds the AthleteProtocol
            // flag only when that update reports a change.
            if (protocolId != Guid.Empty && _UpdateAthleteProtocolStatus(protocolId, false))
            {
                result |= EntityTypeFlag.AthleteProtocol;
            }
            // Unlike the child trials, which use Sync.Keep, the jump's removal marker carries the
            // caller's sync and model jump.
            SetDataUpdateRemoved(EntityType.Test, id, sync, jump);
            affected?.Add(GetDataUpdate(EntityType.Test, id));
            return result;
        }

        #region Tokens functions

        // If you pass an info record it will simply be made a part of the returned resource

        private static Tokens _ConvertTokens(KeyValue u, EntityInfo info = null)
        {
            // Returns null for a null KeyValue or one with an empty Id. Otherwise KeyName maps to
            // Name and ValueStr maps to ValueJson, and info is attached as given.
            return (u == null || u.Id == Guid.Empty) ? null : new Tokens() 
            { Id = u.Id, Name = u.KeyName, ValueJson = u.ValueStr, Info = info };
        }

        #endregion
    }
}
