/*
 * Handles the recording side of the database, its change counters and its change log. Recording
 * deletion and raw-data helpers only queue LINQ to SQL inserts and deletes, and add
 * recording-store cleanup to an onSuccess list instead of running it at once. A generated
 * recording is rebuilt from a jump's compressed XML trial data, and its summary metadata is cached
 * per jump id in _generatedRecordings under a lock. The single DataStatus row holds update
 * counters and dates that are bumped when jumps, athletes or attributes change. DataUpdate rows
 * are turned into DatabaseUpdate, EntityInfo and EntityPlaceholder objects, and new update orders
 * come from a cached last value that is re-read when the database is shared.
 */
#define TRACE_API_CALLS
#define TRACE_DATA_RECORDS

using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Linq;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Data
{
    public partial class Database : IDisposable
    {
        #region Non-Public Methods

        #region Entity API
        // - these functions allow other entity API methods to be modular without any concern for nested transactions
        // - e.g. deleting a jump which then deletes recording, recording deletion is the same for these 2 functions but
        //        we do not want nested transactions

        // returns if anything actually got deleted in the database
        private ELTENOR.Model.EntityTypeFlag _DeleteRecording(
                Guid id,
                Model.Recording recording,
                Model.ISync sync,
                IList<DatabaseUpdate> affected,
                bool deleteJumps,
                List<Delegate> onSuccess)
        {
            if (id == Guid.Empty) throw new DatabaseException("{0} ID not supplied".FormatInvariant(Model.ModelResources.EntityType.Recording.Capital));
            // If this recording is already in the affected list, a cascade has reached it before,
            // so None is returned and the caller's flags stay as they are. An empty id throws on
            // the line above instead.
            if (affected != null && affected.Contains(Model.EntityType.Recording, id)) return Model.EntityTypeFlag.None;

            // A recording id with no row throws rather than returning None, so callers must pass
            // an id that still exists.
            var recordingDb = DB.Recordings.Where(r => r.Id == id).FirstOrDefault();
            if (recordingDb == null) throw new DatabaseException("{0} does not exist in the database".FormatInvariant(Model.ModelResources.EntityType.Recording.Capital));

            var changes = Model.EntityTypeFlag.None;

            // first delete all jumps
            if (deleteJumps)
            {
                // The jump ids are loaded into a list first, so the query is not still being read
                // while deletions are queued. Each _DeleteJump result is ORed into changes.
                var jumpIds = DB.Jumps.Where(j => j.RecordingId == id).Select(j => j.Id).ToList();
                jumpIds.ForEach(jumpId => changes |= _DeleteJump(jumpId, null, Model.Sync.Keep, affected, false, onSuccess));
            }

            // then delete raw data - note the recording itself may not have been loaded in
            DB.RecordingRawDatas.DeleteAllOnSubmit(DB.RecordingRawDatas.Where(rd => rd.RecordingId == id));

            // then delete the recording
            DB.Recordings.DeleteOnSubmit(recordingDb);
            // Clearing the store file is queued on onSuccess rather than done now. Nothing happens
            // if RecordingStore is null.
            onSuccess.Add(new Action(() =>
            {
                RecordingStore?.SetRecordingFile(id, null);
            }));

            // The affected entry added next is what the check at the top of this method finds on a
            // repeated call. The returned flags always include Recording as well as any flags from
            // the jump deletions.
            SetDataUpdateRemoved(Model.EntityType.Recording, id, sync, recording);
            affected?.Add(GetDataUpdate(Model.EntityType.Recording, id));
            return changes | Model.EntityTypeFlag.Recording;
        }
        #endregion

        #region Entity API - Recording
        /// <summary>
        /// Writes a loaded recording's file bytes. An existing raw-data row is overwritten in place
        /// even when a recording store exists. With no row and no store, a new row is inserted.
        /// Otherwise the file goes straight to the store. It returns false for null input, an
        /// unloaded recording, a missing file, or an empty byte result.
        /// </summary>
        private Boolean _SetRecordingData(Recording dbRecording, ELTENOR.Model.Recording recording)
        {
            if (dbRecording == null || recording == null || !recording.IsLoaded()) return false;

            var recordingId = dbRecording.Id;
            var recordingFile = recording.GetFile();
            if (recordingFile == null || !recordingFile.IsExists) return false;

            var dbRecordingRD = DB.RecordingRawDatas.Where(rd => rd.RecordingId == recordingId).FirstOrDefault();
            if (dbRecordingRD != null)
            {
                var previousBinaryLength = dbRecordingRD.RawData?.Length ?? 0;

                dbRecordingRD.RawData = recordingFile.GetBytes();

                var newBinaryLength = dbRecordingRD.RawData?.Length ?? 0;
                Trace.TraceVerbose("Modifying recording {0} raw data from {1} to size {2} bytes in the database".FormatInvariant(recordingId, previousBinaryLength, newBinaryLength));
                // A file that reads as zero bytes counts as failure, although the row has already
                // been changed.
                return newBinaryLength > 0;
            }

            if (RecordingStore == null)
            {
                dbRecordingRD = new RecordingRawData
                {
                    RecordingId = recordingId,
                    RawData = recordingFile.GetBytes(),
                };
                var newBinaryLength = dbRecordingRD.RawData?.Length ?? 0;
                Trace.TraceVerbose("Saving recording {0} raw data size {1} bytes in the database (no recording store)".FormatInvariant(recordingId, newBinaryLength));
                DB.RecordingRawDatas.InsertOnSubmit(dbRecordingRD);
                return newBinaryLength > 0;
            }

            // Unlike the removal paths, the store is written at once and not through onSuccess.
            // True is returned without checking the stored size.
            RecordingStore.SetRecordingFile(recordingId, recordingFile);
            return true;
        }

        /// <summary>
        /// The store cleanup is queued even when no raw-data row exists, so a file held only in the
        /// store is still cleared. Only a null dbRecording returns false.
        /// </summary>
        private Boolean _RemoveRecordingData(Recording dbRecording, List<Delegate> onSuccess)
        {
            if (dbRecording == null) return false;
            var recordingId = dbRecording.Id;

            var dbRecordingRD = DB.RecordingRawDatas.Where(rd => rd.RecordingId == recordingId).FirstOrDefault();
            onSuccess.Add(new Action(() =>
            {
                RecordingStore?.SetRecordingFile(recordingId, null);
            }));

            // nothing to do
            if (dbRecordingRD == null) return true;

            // remove the file from the store later
            var previousBinaryLength = dbRecordingRD.RawData?.Length ?? 0;
            Trace.TraceVerbose("Removing recording {0} raw data size {1} bytes".FormatInvariant(recordingId, previousBinaryLength));
            DB.RecordingRawDatas.DeleteOnSubmit(dbRecordingRD);
            return true;
        }
        #endregion

        #region Recording Generation
        /// <summary>
        /// The lock is held only for the cache read and the cache write, not while the metadata is
        /// extracted. Two threads can therefore both extract the same jump, and the later write
        /// replaces the earlier one. A null result is not cached, so it is retried on every call.
        /// </summary>
        private GeneratedRecordingMeta _GetGeneratedRecordingMeta(Guid jumpId)
        {
            GeneratedRecordingMeta meta;

            lock (_generatedRecordings)
            {
                // try to get the meta from the saved cache
                meta = _generatedRecordings.FindValue(jumpId);
            }

            if (meta != null) return meta;

            // it's not in the cache
            // create a new meta
            meta = _ExtractGeneratedRecordingMeta(jumpId);
            if (meta == null) return null;

            // add it to the cache
            lock (_generatedRecordings)
            {
                _generatedRecordings[jumpId] = meta;
            }

            return meta;
        }

        /// <summary>
        /// Keeps only the type, output and time range, and drops the sample list, so the cache
        /// stays small.
        /// </summary>
        private GeneratedRecordingMeta _ExtractGeneratedRecordingMeta(Guid jumpId)
        {
            var rd = _ExtractGeneratedRecordingData(jumpId);
            if (rd == null) return null;

            return new GeneratedRecordingMeta
            {
                RecordingType = rd.RecordingType,
                RecordingOutput = rd.RecordingOutput,
                StartTime = rd.StartTime,
                EndTime = rd.EndTime,
            };
        }
        /// <summary>
        /// Rebuilds one time-ordered sample list from every trial of the jump. It returns null if
        /// the jump is missing, if its sampling frequency is zero or below, or if no point is
        /// accepted. The frequency check also prevents a division by zero when the sample interval
        /// is computed.
        /// </summary>
        private RecordingData _ExtractGeneratedRecordingData(Guid jumpId, bool insertInterTrialPoints = true)
        {
            using var _ = ProtectDB(false, false);

            var jump = DB.Jumps.Where(j => j.Id == jumpId).FirstOrDefault();
            if (jump == null || jump.SamplingFrequency <= 0) return null;

            // Generate the recording from each of the trials in the jump
            ISampleList<SamplePoint> samplePoints = null;
            var computedType = RecordingType.None;

            // Trials are joined to their raw data and sorted by start time, so points are appended
            // in time order and the skip check below can compare against a single running maximum.
            var trialRawDatas = DB.Trials
                    .Join(DB.TrialRawDatas, t => t.Id, tr => tr.TrialId, (t, tr) => new { t, tr })
                    .Where(x => x.t.JumpId == jump.Id)
                    .OrderBy(x => x.t.StartTime)
                    .Select(x => new { x.t.StartTime, x.tr.RawData });

            // A fixed '.' decimal separator makes parsing the same whatever the current culture
            // is.
            var formatProvider = new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." };
            // For example, a frequency of 1000 gives an interval of 0.001 seconds.
            var sampleInterval = 1.0 / jump.SamplingFrequency;
            // Starting at -1 lets a first point at time 0 be accepted.
            var maxTimestamp = -1.0d;

            foreach (var trd in trialRawDatas)
            {
                if (trd.RawData == null) continue;

                var trdRawData = Decompress(trd.RawData.ToArray());
                if (trdRawData == null) continue;

                var doc = XDocument.Parse(trdRawData);
                if (doc == null) continue;

                // The list is only created after a trial's XML parses, so a jump with no usable
                // trials still ends up returning null.
                if (samplePoints == null) samplePoints = new SampleList<ELTENOR.Sample.SamplePoint>();

                // Points without a Time attribute take the trial start plus one interval per
                // point. For example, a start of 2.0 at 0.001 gives 2.000, 2.001 and 2.002.
                var ts = Convert.ToDouble(trd.StartTime);
                var constantRate = true;
                var gotOne = false;

                foreach (var dp in doc.Descendants("TrialRawData").Descendants("DataPoint"))
                {
                    // first assume that the strictly increasing time stamp is the same as the prior
                    if (dp.Attribute("Time") != null)
                    {
                        ts = double.Parse(dp.Attribute("Time").Value, formatProvider);
                    }

                    // A point at or before the last accepted time is dropped, but ts still moves
                    // forward so untimed points keep their spacing. For example, if trial 1 ended
                    // at 2.002 and trial 2 starts at 2.0, trial 2's first three untimed points are
                    // skipped and 2.003 is the first one kept.
                    if (ts <= maxTimestamp)
                    {
                        // point before last point in recording - ignore
                        ts += sampleInterval;
                        continue;
                    }


                    // X and Y are both rounded to 6 decimals before they are compared below, so
                    // tiny differences in the text do not count.
                    var withForce = Math.Round(double.Parse(dp.Attribute("X").Value, formatProvider), 6); // force
                    var withoutForce = Math.Round(double.Parse(dp.Attribute("Y").Value, formatProvider), 6); // acceleration

                    // One point whose X differs from its Y is enough to mark the trial as not
                    // constant.
                    if (constantRate && withForce != withoutForce) constantRate = false;

                    // as long as the time stamp is strictly increasing add a new point
                    var rawPoint = new SamplePoint(
                        Math.Round(ts, 6),
                        withForce,
                        withoutForce,
                        Double.NaN, Double.NaN, Double.NaN, Double.NaN,
                        default,
                        default,
                        default,
                        default);

                    // Infill receives the list before the new point is appended, together with the
                    // interval, so it can act on the gap between the last stored point and this
                    // one.
                    if (insertInterTrialPoints) RecordingData.InfillSamplePoints(samplePoints, rawPoint, sampleInterval);

                    // add the raw point
                    samplePoints.Add(rawPoint);

                    maxTimestamp = ts;
                    ts += sampleInterval;
                    gotOne = true;
                }

                // computedType is overwritten for every trial that added points, so the last such
                // trial decides between Single and Dual.
                if (gotOne)
                {
                    // records in a jump need to have the same rate
                    computedType = constantRate ? RecordingType.Single : RecordingType.Dual;
                }
            }

            if (samplePoints == null || samplePoints.Count == 0) return null;

            // The output is always None here, and the type stays None only if no trial added a
            // point.
            return new RecordingData(computedType, RecordingOutput.None, samplePoints);
        }
        #endregion

        #endregion

        #region Public Methods

        #region Database Status Methods
        /// <summary>
        /// Returns a default DatabaseStatus when there is no row or DB is null. Null dates become
        /// DateTimeExtensions.MinValue and null ids become Guid.Empty.
        /// </summary>
        public DatabaseStatus GetDataStatus()
        {
            using var _ = ProtectDB(true, false);

            var data = DB?.DataStatus.FirstOrDefault();
            var m = new DatabaseStatus();
            if (data != null)
            {
                m.Id = data.Id;
                m.DateOfLastJumpUpdate = data.DateOfLastJumpUpdate ?? ELTENOR.Library.DateTimeExtensions.MinValue;
                m.LastJumpId = data.LastJumpId ?? Guid.Empty;
                m.LastJumpAthleteId = data.LastJumpAthleteId ?? Guid.Empty;
                m.LastJumpUpdate = data.LastJumpUpdate;
                m.DateOfAthleteUpdate = data.DateOfAthleteUpdate ?? ELTENOR.Library.DateTimeExtensions.MinValue;
                m.AthleteUpdate = data.AthleteUpdate;
                m.DateOfAttributeUpdate = data.DateOfAttributeUpdate ?? ELTENOR.Library.DateTimeExtensions.MinValue;
                m.AttributeUpdate = data.AttributeUpdate;
            }

            return m;
        }

        /// <summary>
        /// Returns the first DataStatus row, or creates one with Id 1. A new row is only queued and
        /// is written when the caller submits.
        /// </summary>
        private DataStatus DBDataStatus()
        {
            var data = DB.DataStatus.FirstOrDefault();
            if (data != null) return data;

            data = new DataStatus() { Id = 1 };
            DB.DataStatus.InsertOnSubmit(data);
            return data;
        }

        /// <summary>
        /// The counter goes up on every call, so a change shows even when the jump id and athlete
        /// id are the same as before.
        /// </summary>
        private void UpdateDataStatusJump(Guid newJumpId, Guid newJumpAthleteId)
        {
            var data = DBDataStatus();
            // we update the date of jump updated regardless of whether a new jump was added, an existing
            // jump was changed, or one was deleted
            data.LastJumpId = newJumpId;
            data.LastJumpAthleteId = newJumpAthleteId;
            data.DateOfLastJumpUpdate = DateTime.Now;
            data.LastJumpUpdate++;
        }

        private void UpdateDataStatusAthletes()
        {
            var data = DBDataStatus();
            data.DateOfAthleteUpdate = DateTime.Now;
            data.AthleteUpdate++;
        }

        private void UpdateDataStatusAttributes()
        {
            var data = DBDataStatus();
            data.DateOfAttributeUpdate = DateTime.Now;
            data.AttributeUpdate++;
        }
        #endregion

        #region Athlete Generation
        /// <summary>
        /// Does nothing for a null template or a count of zero or less. Athlete i gets i appended
        /// to the given name when the template has no family name, and to the family name
        /// otherwise. Height gains i % 50, so 180 cm with i = 51 gives 181, and date of birth gains
        /// i days. Each athlete is saved on its own through AddAthlete.
        /// </summary>
        public void GenerateAthletes(Model.Athlete template, int nAthletes)
        {
            if (template == null || nAthletes <= 0) return;
            var noFamilyName = template.FamilyName.IsNullOrEmpty();

            using var _ = ProtectDB(false, false);
            for (int i = 1; i <= nAthletes; i++)
            {
                var a = noFamilyName ?
                    new Model.Athlete(Guid.NewGuid())
                    {
                        GivenName = "{0} {1}".FormatInvariant(template.GivenName, i),
                        FamilyName = String.Empty,
                        HeightInCM = template.HeightInCM?.Pipe(v => v + (i % 50)),
                        DateOfBirth = template.DateOfBirth?.Pipe(v => v.AddDays(i)),
                        Gender = ((new Random()).Next(2) == 1) ? Gender.Male : Gender.Female
                    } :
                    new Model.Athlete(Guid.NewGuid())
                    {
                        GivenName = template.GivenName,
                        FamilyName = "{0} {1}".FormatInvariant(template.FamilyName, i),
                        HeightInCM = template.HeightInCM?.Pipe(v => v + (i % 50)),
                        DateOfBirth = template.DateOfBirth?.Pipe(v => v.AddDays(i)),
                        Gender = ((new Random()).Next(2) == 1) ? Gender.Male : Gender.Female
                    };

                AddAthlete(a);
            }
        }

        #endregion

        #region Get Data Updates
        /// <summary>
        /// The remote id and legacy id are both typed by the row's own Table value.
        /// </summary>
        private static Model.ISync _BuildSync(DataUpdate u) => ELTENOR.Model.Sync.Build(
            (Model.SyncType)u.SyncType,
            ELTENOR.Model.EntityId.FromValue((Model.EntityType)u.Table, u.RemoteId),
            ELTENOR.Model.Tag.FromString(u.RemoteTag),
            u.RemoteDate,
            ELTENOR.Model.EntityId.FromValue((Model.EntityType)u.Table, u.LegacyId));

        /// <summary>
        /// Returns null both for a missing row and for a row whose Id is empty.
        /// </summary>
        private static DatabaseUpdate _ConvertDataUpdate(DataUpdate u)
        {
            // check if the record was found
            if (u == null || u.Id == Guid.Empty) return null;

            return new DatabaseUpdate(u.UpdateOrder, (Model.EntityType)u.Table, u.Id, (Model.UpdateType)u.Action,
                u.DateOfUpdate, u.DateOfCreation, Model.Tag.FromInt(u.Tag), _BuildSync(u),
                name: u.Name, fullName: u.FullName,
                owner: ELTENOR.Model.EntityId.FromValue((Model.EntityType)u.OwnerTable, u.OwnerId),
                compareValue: u.CompareValue,
                dataState: (Model.DataState)u.DataState);
        }

        /// <summary>
        /// isGenerated replaces the stored action with Generated. legacyId is always null.
        /// </summary>
        private static ELTENOR.Model.EntityInfo _ConvertDataUpdateToEntityInfo(DataUpdate u, bool wantSync, bool isGenerated = false)
        {
            if (u == null) return null;
            return new ELTENOR.Model.EntityInfo(
                            update: (isGenerated) ? Model.UpdateType.Generated : (Model.UpdateType)u.Action,
                            tag: ELTENOR.Model.Tag.FromInt(u.Tag),
                            sync: (wantSync) ? _BuildSync(u) : null,
                            createdDate: u.DateOfCreation,
                            modifiedDate: u.DateOfUpdate,
                            legacyId: null
                        );
        }

        /// <summary>
        /// When info is wanted it always includes sync data. embeddedCount is always 0.
        /// </summary>
        private static ELTENOR.Model.EntityPlaceholder _ConvertDataUpdateToEntityPlaceholder(DataUpdate u, bool wantInfo = true, bool isGenerated = false)
        {
            // check if the record was found
            if (u == null || u.Id == Guid.Empty) return null;

            var info = (wantInfo) ? _ConvertDataUpdateToEntityInfo(u, true, isGenerated) : null;

            return new ELTENOR.Model.EntityPlaceholder((Model.EntityType)u.Table, u.Id, u.Name, u.FullName,
                owner: ELTENOR.Model.EntityLink.FromId((Model.EntityType)u.OwnerTable, u.OwnerId),
                info: info,
                dataState: (Model.DataState)u.DataState,
                embeddedCount: 0,
                isGenerated: isGenerated);
        }

        // gets the last DataUpdateOrder in the database, local variable is not checked or updated
        private long _GetLastDataUpdateOrder() => DB.DataUpdates.OrderByDescending(u => u.UpdateOrder).Select(u => u.UpdateOrder).FirstOrDefault();

        /// <summary>
        /// -1 means the last order has not been read yet. For example, if the highest stored order
        /// is 41, the first call returns 42 and caches it, and the next call returns 43 without
        /// querying. The number only exists in memory until a row using it is submitted.
        /// </summary>
        private long GetNextDataUpdateOrder()
        {
            // UpdateOrder is effectively a long-serial field in the database
            // we use a local variable to avoid unnecessary database hits - we update it the first time this function is called or
            // if the database is shared
            lock (_lastDataUpdateOrderLocker)
            {
                // A shared database is re-read every time because other users can add rows that
                // the cached value does not know about.
                if (IsShared || _lastDataUpdateOrder == -1) _lastDataUpdateOrder = _GetLastDataUpdateOrder();

                return ++_lastDataUpdateOrder;
            }
        }

        // gets the last UpdateOrder in the databae - will update our local variable if we are sharing the database
        public long LastDataUpdateOrder
        {
            get
            {
                lock (_lastDataUpdateOrderLocker)
                {
                    // Reads but does not increment, so it returns the last order used, not the
                    // next one.
                    if (IsShared || _lastDataUpdateOrder == -1) _lastDataUpdateOrder = _GetLastDataUpdateOrder();
                    return _lastDataUpdateOrder;
                }
            }
        }

        /// <summary>
        /// The entity flags become byte table codes. The newest row is picked by order and then by
        /// date, and null is returned if none match.
        /// </summary>
        public DatabaseUpdate GetLastDataUpdate(Model.EntityTypeFlag entities)
        {
            var types = entities.ToTypeList().Select(t => (byte)t).ToList();
            var update = DB.DataUpdates.Where(u => types.Contains(u.Table)).OrderByDescending(u => u.UpdateOrder).ThenByDescending(u => u.DateOfUpdate).FirstOrDefault();
            return _ConvertDataUpdate(update);
        }

        public bool GetDataUpdateExists(Model.EntityType entity, Guid id)
        {
            // Invalid input returns false without querying.
            if (id == Guid.Empty || entity == Model.EntityType.None) return false;
            return DB.DataUpdates.Any(u => u.Id == id && u.Table == (byte)entity);
        }

        public DatabaseUpdate GetDataUpdate(Model.EntityType entity, Guid id)
        {
            if (id == Guid.Empty || entity == Model.EntityType.None) return null;
            return _ConvertDataUpdate(DB.DataUpdates.FirstOrDefault(u => u.Id == id && u.Table == (byte)entity));
        }

        public DatabaseUpdate GetDataUpdate(Model.EntityId entityId)
        {
            if (entityId == null) return null;
            return _ConvertDataUpdate(DB.DataUpdates.FirstOrDefault(u => u.Id == entityId.Id && u.Table == (byte)entityId.Entity));
        }

        /// <summary>
        /// Returns an IQueryable that the caller can keep filtering. It is not run here.
        /// </summary>
        private IQueryable<DataUpdate> GetDataUpdatesFromOwner(Model.EntityType entityType, Model.EntityType ownerType, Guid ownerId)
        {
            // requesting all entities of 'entityType' owned by the owner with a given id of type 'ownerType'
            return DB.DataUpdates.Where(dbUpdate =>
                   dbUpdate.Table == (byte)entityType
                && dbUpdate.OwnerTable == (byte)ownerType
                && dbUpdate.OwnerId == ownerId);
        }

        /// <summary>
        /// An AfterOrder below zero returns every matching row. Otherwise only rows with a strictly
        /// greater order are returned, so 10 gives 11 onward. ToList runs the query and the
        /// conversion here.
        /// </summary>
        public IEnumerable<DatabaseUpdate> GetDataUpdates(DatabaseEntityQueryInput input)
        {
            if (input.IsNone) return Enumerable.Empty<DatabaseUpdate>();

            var types = input.Tables;
            var after_order = input.AfterOrder;

            IEnumerable<DataUpdate> updates;
            if (after_order < 0)
            {
                updates = DB.DataUpdates
                    .Where(u => types.Contains(u.Table))
                    .OrderBy(u => u.UpdateOrder)
                    .ThenBy(u => u.DateOfUpdate)
                    ;
            }
            else
            {
                updates = DB.DataUpdates
                    .Where(u => u.UpdateOrder > after_order && types.Contains(u.Table))
                    .OrderBy(u => u.UpdateOrder)
                    .ThenBy(u => u.DateOfUpdate)
                    ;
            }

            return updates.Select(u => _ConvertDataUpdate(u)).ToList();
        }

        private Model.DataState GetDataUpdateDataState(Model.EntityType entity, Guid id)
        {
            if (id == Guid.Empty || entity == Model.EntityType.None) return Model.DataState.None;

            var res = DB.DataUpdates
                .Where(u => u.Id == id && u.Table == (byte)entity)
                .Select(u => u.DataState)
                .FirstOrDefault();

            // A missing row gives the column's default value cast to DataState. Only invalid input
            // returns DataState.None directly.
            return (Model.DataState)res;
        }

        /// <summary>
        /// Passes the default for GetDataUpdateEntities' second argument, and Count forces the
        /// whole result to be enumerated.
        /// </summary>
        public Int32 GetDataUpdateEntityCountActual(DatabaseEntityQueryInput input) => GetDataUpdateEntities(input, default).Count();

        #endregion

        #endregion
    }
}
