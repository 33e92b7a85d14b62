/*
 * Reads and writes recordings for the database. Generated recordings come from jumps whose
 * RecordingId is Guid.Empty, and each one is joined to its DataUpdates row and turned into a model
 * Recording flagged IsGenerated. Stored recordings are added, updated and deleted through public
 * methods that each take ProtectDB, then ProtectTransaction, stage changes through private
 * helpers, and finish with one SubmitChanges call on that transaction. The update and delete paths
 * also collect delegates in a list that is handed to SubmitChanges.
 */
using System; 
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections;
using System.Data.Linq;
using System.Data.SqlTypes; 
using ELTENOR.Model;
using ELTENOR.Sample; 
using ELTENOR.Library;

namespace ELTENOR.Data;

public partial class Database {
  
  /// <summary>
  /// Returns one result per jump that has no recording, using the jump's own Id as the recording
  /// Id, so local IDs of type Recording match jump Ids here.
  /// </summary>
  private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateGeneratedRecordings(DatabaseEntityQueryInput input, IProgressUpdater parentUpdater = null) {
    if (input.IsNone) return Enumerable.Empty<DataUpdateEntitiesResult>();   
    // Generated recordings can only be filtered by athlete or local recording IDs, so any test or
    // remote ID filter yields nothing.
    if (input.TestIds != null || input.RemoteIds != null) {
      return Enumerable.Empty<DataUpdateEntitiesResult>();        
    } else { 
      var afterOrder = input.AfterOrder;
      var athleteIds = input.AthleteIds;
      // Only Recording entries are kept; a non-null LocalIds with no Recording entries gives an
      // empty list, which then matches no jumps rather than all of them.
      var localRecordingIds = input.LocalIds?.Where(id => id.Entity == EntityType.Recording).Select(id => id.Id).ToList();
      IEnumerable<Tuple<DataUpdate, Jump>> joined;
      // A non-negative afterOrder is the incremental path; it only supports the unfiltered query,
      // so combining it with athlete or local IDs returns an empty result.
      if (afterOrder >= 0) {          
        if (athleteIds != null) joined = Enumerable.Empty<Tuple<DataUpdate, Jump>>();
        else if (localRecordingIds != null) joined = Enumerable.Empty<Tuple<DataUpdate, Jump>>();
        else {
          // Both tables share Id, and Table is compared to EntityType.Test, so the update rows
          // read here are the jumps' own.
          joined = from u in DB.DataUpdates join e in DB.Jumps on u.Id equals e.Id
            where u.UpdateOrder > afterOrder && u.Table == (int)EntityType.Test && e.RecordingId == Guid.Empty
            orderby u.UpdateOrder, u.DateOfUpdate select Tuple.Create(u, e);
        }
      }
      else {
        if (athleteIds != null) { 
          // Above ContainsManyLimit the list is applied through WhereContains instead of an inline
          // Contains in the query.
          if (athleteIds.Count > ContainsManyLimit) {
            joined = (from u in DB.DataUpdates join e in DB.Jumps on u.Id equals e.Id
              where u.Table == (int)EntityType.Test && e.RecordingId == Guid.Empty
              orderby u.UpdateOrder, u.DateOfUpdate select Tuple.Create(u, e)
            ).WhereContains(athleteIds, v => v.Item2.AthleteId);
          } else {
            joined = from u in DB.DataUpdates join e in DB.Jumps on u.Id equals e.Id
              where u.Table == (int)EntityType.Test && e.RecordingId == Guid.Empty && athleteIds.Contains(e.AthleteId)
              orderby u.UpdateOrder, u.DateOfUpdate select Tuple.Create(u, e);
          }
        } else {  
          if (localRecordingIds != null) {
            if (localRecordingIds.Count > ContainsManyLimit) {
              joined = (from u in DB.DataUpdates join e in DB.Jumps on u.Id equals e.Id
                where u.Table == (int)EntityType.Test && e.RecordingId == Guid.Empty
                orderby u.UpdateOrder, u.DateOfUpdate select Tuple.Create(u, e)
              ).WhereContains(localRecordingIds, v => v.Item2.Id);
            } else {
              joined = from u in DB.DataUpdates join e in DB.Jumps on u.Id equals e.Id
                where u.Table == (int)EntityType.Test && e.RecordingId == Guid.Empty && localRecordingIds.Contains(e.Id)
                orderby u.UpdateOrder, u.DateOfUpdate select Tuple.Create(u, e);
            }
          }
          else {
            joined = from u in DB.DataUpdates join e in DB.Jumps on u.Id equals e.Id
              where u.Table == (int)EntityType.Test && e.RecordingId == Guid.Empty
              orderby u.UpdateOrder, u.DateOfUpdate select Tuple.Create(u, e);
          }            
        }
      }
      // Materialises the query once so the count is known before progress starts and the joined
      // rows are not read again.
      var ujs = joined.ToList();
      var count = ujs.Count;
      if (count == 0) return Enumerable.Empty<DataUpdateEntitiesResult>();   
      // The trailing ToList forces every item to be built inside this using block; a lazy Select
      // would run after the updater was disposed.
      using (var updater = parentUpdater?.Snapshot()) {
        updater?.Count($"Loading {count} generated recording{(count == 1 ? "" : "s")}", count);
        var index = 0;
        return ujs.Select(u => {
          // Cancellation is checked per recording, so a cancel stops the build between items.
          input.Cancel?.Check("GetDataUpdateGeneratedRecordings");
          var jump = u.Item2;
          // With no metadata, RecordingType, RecordingOutput and Duration fall back to 0.
          var h = _GetGeneratedRecordingMeta(jump.Id);
          var r = new ELTENOR.Model.Recording(jump.Id) {
            Info = _ConvertDataUpdateToEntityInfo(u.Item1, true, true),
            Athlete = EntityLink<ELTENOR.Model.Athlete>.FromId(EntityType.Athlete, jump.AthleteId), 
            DataSource = jump.DataSourceDescription,
            SamplingFrequency = jump.SamplingFrequency,
            RecordingType = h?.RecordingType ?? 0,
            RecordingOutput = h?.RecordingOutput ?? 0,
            Duration = h?.Duration ?? 0,
            DataState = AvailableDataState,
            IsGenerated = true
          };
          // The stored date carries no kind, so it is marked UTC before being combined with the
          // stored offset and timezone.
          if (jump.RecordedDate.HasValue) {
            var recordedUtc = DateTime.SpecifyKind(jump.RecordedDate.Value, DateTimeKind.Utc);
            r.SetRecorded(recordedUtc.UtcToDateTimeOffset(jump.RecordedOffset), jump.RecordedTimezone);
          }
          // Pre-increment makes messages count from 1, e.g. "Generated recording 1 of 3" up to "3
          // of 3".
          updater?.Value($"Generated recording {++index} of {count} - {r}");
          return new DataUpdateEntitiesResult(u.Item1, r);
        }).ToList();
      }

    }
  }
  
  /// <summary>
  /// Stages an insert but does not submit; callers must call SubmitChanges on their transaction.
  /// </summary>
  private Recording _AddRecording(ELTENOR.Model.Recording recording, EntityPart part, ISync sync) { 
    if (recording == null) throw new DatabaseException($"{ModelResources.EntityType.Recording.Capital} not supplied");
    if (sync != null) ThrowOnDuplicateSync(sync);
    // A sync or an empty Id gets a fresh Guid, which is also written back to the model recording
    // so callers see the stored Id.
    var dbRecording = new Recording {
      Id = recording.Id = sync != null || recording.Id == Guid.Empty ? Guid.NewGuid() : recording.Id,
      AthleteId = recording.AthleteId,
      RecordedDate = recording.Recorded.MinValueIfLessThanMinValue(),
      RecordedOffset = recording.RecordedOffset,
      RecordedTimezone = recording.RecordedTimezone ?? "",
      RecordingInfo = recording.RecordingInfo ?? "",
      DataSource = recording.DataSource ?? "",
      RecordingType = (byte)recording.RecordingType,
      RecordingOutput = (byte)recording.RecordingOutput,
      SamplingFrequency = recording.SamplingFrequency,
      Duration = recording.Duration
    };        
    DB.Recordings.InsertOnSubmit(dbRecording);
    // Data is written only when part includes Data, and whether any was written is passed to the
    // update record.
    var hadData = part.HasFlag(EntityPart.Data) ? _SetRecordingData(dbRecording, recording) : false;
    SetDataUpdateValue(dbRecording.Id, recording, UpdateType.Created, sync, part, hadData);
    return dbRecording;
  }
  
  public Guid AddRecording(ELTENOR.Model.Recording recording, EntityPart part, ISync sync = null) {   
    using (ProtectDB()) {
      using (var t = ProtectTransaction()) {
        var dbRecording = _AddRecording(recording, part, sync);
        SubmitChanges(EntityType.Recording, t); 
        return dbRecording.Id;
      }
    }    
  }

  /// <summary>
  /// All recordings share one transaction and one SubmitChanges; returned Ids follow input order.
  /// </summary>
  public List<Guid> AddRecordings(List<Tuple<ELTENOR.Model.Recording, ISync>> recordings, EntityPart part) { 
    using (ProtectDB()) {
      using (var t = ProtectTransaction()) {
        var result = recordings.Select(r => _AddRecording(r.Item1, part, r.Item2).Id).ToList();
        SubmitChanges(EntityType.Recording, t); 
        return result;
      }
    }    
  }

  public void UpdateRecording(Guid id, ELTENOR.Model.Recording recording, EntityPart part, ISync sync = null, bool isRemoveData = false) { 
    if (id == Guid.Empty) throw new DatabaseException($"{ModelResources.EntityType.Recording.Capital} ID not supplied");
    if (recording == null) throw new DatabaseException($"{ModelResources.EntityType.Recording.Capital} not supplied");
    using (ProtectDB()) {
      using (var t = ProtectTransaction()) {
        var dbRecording = DB.Recordings.Where(r => r.Id == id).FirstOrDefault();
        if (dbRecording == null) throw new DatabaseException($"{ModelResources.EntityType.Recording.Capital} does not exist in the database");
        // Without the Members flag the scalar fields are left unchanged and only data handling
        // runs.
        if (part.HasFlag(EntityPart.Members)) {
          // An athlete change is copied to every jump of the recording, and each jump is logged as
          // a modified Test with the same timestamp dt.
          if (dbRecording.AthleteId != recording.AthleteId) {
            dbRecording.AthleteId = recording.AthleteId;
            var dt = DateTime.Now;
            DB.Jumps.Where(j => j.RecordingId == id).ForEach(dbJump => {
              dbJump.AthleteId = recording.AthleteId; 
              SetDataUpdate(new DatabaseUpdate(0, EntityType.Test, dbJump.Id, UpdateType.Modified, dt, dt, null, ELTENOR.Model.Sync.Keep, null, null, recording.Owner?.EntityId), EntityPart.Members, false);
            });
          }
          dbRecording.RecordedDate = recording.Recorded.MinValueIfLessThanMinValue();
          dbRecording.RecordedOffset = recording.RecordedOffset;
          dbRecording.RecordedTimezone = recording.RecordedTimezone ?? "";
          dbRecording.RecordingInfo = recording.RecordingInfo ?? "";
          dbRecording.DataSource = recording.DataSource ?? "";
          dbRecording.RecordingType = (byte)recording.RecordingType;
          dbRecording.RecordingOutput = (byte)recording.RecordingOutput;
          dbRecording.SamplingFrequency = recording.SamplingFrequency;
          dbRecording.Duration = recording.Duration;
        }
        List<Delegate> cns = new();
        // isRemoveData takes precedence: data is removed and the Data flag in part is not used.
        if (isRemoveData) {
          _RemoveRecordingData(dbRecording, cns);
          SetDataUpdateRemoveData(id, recording, sync);
        } else {
          var hadData = part.HasFlag(EntityPart.Data) ? _SetRecordingData(dbRecording, recording) : false;
          SetDataUpdateValue(id, recording, UpdateType.Modified, sync, part, hadData, part.HasFlag(EntityPart.Data));
        }
        // Test is included because jumps may have been modified above.
        SubmitChanges(EntityTypeFlag.Test | EntityTypeFlag.Recording, t, cns);
        return;
      }
    }
  }
  
  public void DeleteRecording(Guid id, ELTENOR.Model.Recording recording, ISync sync = null, IList<DatabaseUpdate> affected = null) {
    using (ProtectDB()) {
      using (var t = ProtectTransaction()) {
        var cns = new List<Delegate>();
        // _DeleteRecording stages the deletion and returns the value passed as SubmitChanges'
        // first argument, filling cns for the same call.
        SubmitChanges(_DeleteRecording(id, recording, sync, affected, true, cns), t, cns);
      }
    }
  }

}
