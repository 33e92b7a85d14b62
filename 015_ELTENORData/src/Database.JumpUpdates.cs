/*
 * Reads jumps joined with their change records from the local database and returns each one as a
 * model jump wrapped with its update record. The query input chooses one filter: an update-order
 * cursor, athlete ids, jump ids, or remote ids of test entities. Every branch joins DataUpdates to
 * Jumps on Id, keeps rows whose Table is 4, and orders them by UpdateOrder, then DateOfUpdate. The
 * rows are then converted into model jumps, and attributes and notes are loaded in bulk and
 * attached through a dictionary keyed by jump id.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.ImportExport;
using Ionic.Zip;
using System.Data.SqlServerCe;

#pragma warning disable 1591                // disable warnings for missing comments

namespace ELTENOR.Data
{
	/// <summary>
	/// Class to handle database read/write and all interaction with application objects.
	/// </summary>
	public partial class Database : IDisposable
	{
        #region Data Updates for Jumps

        #region Implementation

        /// <summary>
        /// Get all Jumps that match query, together with their change records.
        /// Tuple of DataUpdate, Jump is ordered by DataUpdate's UpdateOrder and DateOfUpdate.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateJumps(DatabaseEntityQueryInput input)
        {
            // A query that selects nothing returns an empty sequence without touching the
            // database.
            if (input.IsNone) return Enumerable.Empty<DataUpdateEntitiesResult>();
            // A request by local ids also gets an empty result from this method, whatever else it
            // sets.
            if (input.LocalIds != null) return Enumerable.Empty<DataUpdateEntitiesResult>();

            var after_order = input.AfterOrder;
            var athleteIds = input.AthleteIds;
            var testIds = input.TestIds;
            var remoteIds = input.RemoteIds;
            // Only remote ids whose entity is Test are kept. The list is null when no remote ids
            // were given, so a non-null but empty list still counts as a filter and matches no
            // rows.
            var remoteTestIds = remoteIds == null ? null : remoteIds.Where(id => id.Entity == EntityType.Test).Select(id => id.Id).ToList();

            IEnumerable<Tuple<DataUpdate, Jump>> updateDbEntities;
            // With a cursor of zero or more, a request that also carries any id filter returns
            // nothing. Only an unfiltered request gets the updates after the cursor: with
            // after_order 10, the updates with UpdateOrder 11, 12 and so on come back in that
            // order.
            if (after_order >= 0)
            {
                if (athleteIds != null)
                    updateDbEntities = Enumerable.Empty<Tuple<DataUpdate, Jump>>();
                else if (testIds != null)
                    updateDbEntities = Enumerable.Empty<Tuple<DataUpdate, Jump>>();
                else if (remoteTestIds != null)
                    updateDbEntities = Enumerable.Empty<Tuple<DataUpdate, Jump>>();
                else
                    updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.UpdateOrder > after_order && h.u.Table == 4).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e));
            }
            else
            {
                // Without a cursor, at most one id filter is applied, checked in order: athletes,
                // then jump ids, then remote test ids.
                if (athleteIds != null)
                {
                    // Above ContainsManyLimit ids, the filter is applied through WhereContains on
                    // the ordered query instead of a Contains inside the query. Smaller lists go
                    // straight into the query's Contains.
                    if (athleteIds.Count > ContainsManyLimit) updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.Table == 4).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e)).WhereContains(athleteIds, v => v.Item2.AthleteId);
                    else updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.Table == 4 && athleteIds.Contains(h.e.AthleteId)).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e));
                }
                else if (testIds != null)
                {
                    if (testIds.Count > ContainsManyLimit) updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.Table == 4).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e)).WhereContains(testIds, v => v.Item2.Id);
                    else updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.Table == 4 && testIds.Contains(h.e.Id)).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e));
                }
                else if (remoteTestIds != null)
                {
                    // Remote ids are matched against the update record's RemoteId, not against any
                    // column of the jump.
                    if (remoteTestIds.Count > ContainsManyLimit) updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.Table == 4).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e)).WhereContains(remoteTestIds, v => v.Item1.RemoteId);
                    else updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.Table == 4 && remoteTestIds.Contains(h.u.RemoteId)).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e));
                }
                else
                    updateDbEntities = DB.DataUpdates.Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e }).Where(h => h.u.Table == 4).OrderBy(h => h.u.UpdateOrder).ThenBy(h => h.u.DateOfUpdate).Select(h => Tuple.Create(h.u, h.e));
            }

            // if syncing, exclude generated data
            bool isIncludeGenerated = !IsSyncData;
            // When not syncing, a jump whose RecordingId is Guid.Empty links to a recording with
            // the jump's own id. During sync the empty id is kept as it is. ToList runs the whole
            // query here, so the later lookups work on a finished list.
            var updateEntities = updateDbEntities.Select(u =>
                {
                    // The cancellation check runs once per converted row, so a long read can stop
                    // partway through.
                    input.Cancel?.Check("GetDataUpdateJumps");
                    var dbEntity = u.Item2;
                    var entity = new ELTENOR.Model.Jump(dbEntity.Id)
                    {
                        JumpTypeId = dbEntity.JumpType,
                        Athlete = EntityLink<ELTENOR.Model.Athlete>.FromId(EntityType.Athlete, dbEntity.AthleteId),
                        Weight = dbEntity.BodyWeight,
                        Param = dbEntity.JumpParam,
                        ParamJson = dbEntity.ParamJson,
                        AnalysisInfo = dbEntity.AnalysisInfo,
                        Notes = dbEntity.Comments,
                        Recording = EntityLink<ELTENOR.Model.Recording>.FromId(EntityType.Recording, isIncludeGenerated && dbEntity.RecordingId == Guid.Empty ? dbEntity.Id : dbEntity.RecordingId),
                        DataState = (DataState)u.Item1.DataState,
                        Info = _ConvertDataUpdateToEntityInfo(u.Item1, true, false),
                    };
                    if (dbEntity.RecordedDate.HasValue)
                    {
                        // Stored dates are read as UTC and combined with the stored offset and
                        // time zone before they go into the metadata.
                        DateTime dt = DateTime.SpecifyKind(dbEntity.RecordedDate.Value, DateTimeKind.Utc);
                        entity.Metadata.SetRecorded(dt.UtcToDateTimeOffset(dbEntity.RecordedOffset), dbEntity.RecordedTimezone);
                    }
                    if (dbEntity.Analysed != null)
                    {
                        DateTime dt = DateTime.SpecifyKind(dbEntity.Analysed.Value, DateTimeKind.Utc);
                        entity.Metadata.SetAnalysed(dt.UtcToDateTimeOffset(dbEntity.AnalysedOffset), dbEntity.AnalysedTimezone);
                    }
                    return new DataUpdateEntitiesResult(u.Item1, entity);
                }).ToList();
                
            // Each jump id must appear only once in the results, because ToDictionary throws on a
            // duplicate key.
            var jumpDictionary = updateEntities.ToDictionary(r => r.Item.Id, r => r.Item as ELTENOR.Model.Jump);
            // With no jumps, the attribute and note tables are not queried at all.
            if (jumpDictionary.Count > 0)
            {
                // Above ContainsManyLimit jumps, the whole attribute table is read and filtered
                // inside the loop. Otherwise the ids go into the query. Ordering by CreateOrder
                // sets the order of each jump's attribute list.
                foreach (var al in jumpDictionary.Count > ContainsManyLimit ? DB.JumpAttributes.OrderBy(ja => ja.CreateOrder) : DB.JumpAttributes.Where(ja => jumpDictionary.Keys.Contains(ja.JumpId)).OrderBy(ja => ja.CreateOrder))
                {
                    // This check matters only when the whole table was read. For the filtered
                    // query it always passes.
                    if (jumpDictionary.Count <= ContainsManyLimit || jumpDictionary.ContainsKey(al.JumpId))
                    {
                        ELTENOR.Model.Jump j;
                        if (jumpDictionary.TryGetValue(al.JumpId, out j))
                        {
                            // A failure while resolving the type or value drops only that
                            // attribute, with a trace error, and the other attributes are still
                            // added.
                            try
                            {
                                var attr = new Model.Attribute(null, null)
                                {
                                    Type = GetAttributeType(al.AttributeTypeId, true),
                                    Value = GetAttributeValue(al.AttributeValueId, true),
                                };
                                j.Attributes.Add(attr);
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError(string.Format("Jump attribute {0} for '{1}' ignored:\n{2}", al.Id, j, e));
                            }
                        }
                        else
                        {
                            Trace.TraceError(string.Format("Orphan jump attribute {0} for '{1}' ignored", al.Id, al.JumpId));
                        }
                    }
                }
                // Only jumps whose Notes came back null get notes from JumpNotes. A jump that
                // already has notes keeps them unchanged.
                var jwoNotes = (from v in updateEntities.Select(r => r.Item as ELTENOR.Model.Jump) where v.Notes == null select v.Id).ToDictionary(j => j);
                if (jwoNotes.Count > 0)
                {
                    // Notes use the same size threshold as attributes. DateCreated ordering
                    // appends each jump's notes oldest first.
                    foreach (var al in jwoNotes.Count > ContainsManyLimit ? DB.JumpNotes.OrderBy(jn => jn.DateCreated) : DB.JumpNotes.Where(jn => jwoNotes.Keys.Contains(jn.JumpId)).OrderBy(jn => jn.DateCreated))
                    {
                        if (jwoNotes.Count <= ContainsManyLimit || jwoNotes.ContainsKey(al.JumpId))
                        {
                            ELTENOR.Model.Jump j;
                            if (jumpDictionary.TryGetValue(al.JumpId, out j))
                            {
                                _appendJumpNote(j, al.Data);
                            }
                            else
                            {
                                Trace.TraceError(string.Format("Orphan jump note {0} for '{1}' ignored", al.Id, al.JumpId));
                            }
                        }
                    }
                }
            }
            
            // The returned list keeps the order of the database query: UpdateOrder, then
            // DateOfUpdate.
            return updateEntities;
        }

        #endregion

#endregion
    }
}
