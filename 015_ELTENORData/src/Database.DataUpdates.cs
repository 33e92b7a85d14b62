using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database
    {
        #region Change log writing

        /// <summary>
        /// Records a change of the given entity in the DataUpdate change log, taking its name,
        /// full name and owner from the entity. isLoaded tells that the entity's data is now
        /// present; isReplaced false tells that only its position changed (e.g. a placeholder
        /// trial renumbered), so its data state is kept.
        /// </summary>
        private bool SetDataUpdateValue(Guid id, IEntity entity, UpdateType update, ISync sync, EntityPart part,
            bool isLoaded = false, bool isReplaced = true)
        {
            if (id == Guid.Empty || entity == null)
            {
                return false;
            }

            var date = DateTime.Now;
            return SetDataUpdate(new DatabaseUpdate(0L, entity.Entity, id, update, date, date, null, sync,
                entity.Name, entity.FullName, entity.Owner?.EntityId), part, isLoaded, isReplaced);
        }

        /// <summary>
        /// Records that the data of an entity (e.g. a recording's samples) was removed while the
        /// entity itself stays.
        /// </summary>
        private bool SetDataUpdateRemoveData(Guid id, IEntity entity, ISync sync)
        {
            return SetDataUpdateValue(id, entity, UpdateType.DataRemoved, sync, EntityPart.Data);
        }

        /// <summary>
        /// Writes one change into the change log within the current context; the caller submits.
        /// The entity's row (one per Id and TableType) is created on its first change and updated
        /// on every later one: it takes the next update order, the new action and a new tag, and
        /// keeps its creation date. A null name, full name or owner leaves the stored one. Without
        /// a sync the change counts as local; Sync.Keep leaves the stored sync state as it is.
        /// </summary>
        private bool SetDataUpdate(DatabaseUpdate update, EntityPart part = EntityParts.All, bool isLoaded = false, bool isReplaced = true)
        {
            if (update == null || update.Id == Guid.Empty || update.Entity == EntityType.None)
            {
                return false;
            }

            var id = update.Id;
            var table = (byte)update.Entity;
            var date = update.ModifiedDate ?? DateTime.Now;

            // A row queued earlier in this same change set is not yet in the database.
            var row = DB.GetChangeSet().Inserts.OfType<DataUpdate>().FirstOrDefault(u => u.Id == id && u.Table == table)
                      ?? DB.DataUpdates.FirstOrDefault(u => u.Id == id && u.Table == table);
            if (row == null)
            {
                row = new DataUpdate
                {
                    Id = id,
                    Table = table,
                    DateOfCreation = update.CreatedDate ?? date,
                    RemoteId = Guid.Empty,
                    RemoteTag = string.Empty,
                    RemoteDate = DateTimeExtensions.MinValue,
                    SyncType = (byte)SyncType.Change,
                    Name = string.Empty,
                    FullName = string.Empty,
                    CompareValue = string.Empty,
                    OwnerId = Guid.Empty,
                    OwnerTable = (byte)EntityType.None,
                    DataState = (byte)DataState.None,
                };
                DB.DataUpdates.InsertOnSubmit(row);
            }
            else if (!row.DateOfCreation.IsValid())
            {
                row.DateOfCreation = row.DateOfUpdate.IsRecent() ? row.DateOfUpdate : date;
            }

            row.UpdateOrder = GetNextDataUpdateOrder();
            row.DateOfUpdate = date;
            row.Action = (byte)update.Update;
            if (++row.Tag == 0)
            {
                ++row.Tag;
            }

            if (update.Name != null) row.Name = update.Name.TrimLength(300);
            if (update.FullName != null) row.FullName = update.FullName.TrimLength(600);
            if (update.CompareValue != null) row.CompareValue = update.CompareValue.TrimLength(1000);
            if (update.Owner != null)
            {
                row.OwnerId = update.Owner.Id;
                row.OwnerTable = (byte)update.Owner.Entity;
            }

            var sync = update.Sync;
            if (sync == null)
            {
                row.SyncType = (byte)SyncType.Change;
            }
            else if (sync.Type != SyncType.Keep)
            {
                row.SyncType = (byte)sync.Type;
                if (sync.EntityId != null)
                {
                    row.RemoteId = sync.EntityId.Id;
                    row.RemoteTag = sync.Tag?.ToString() ?? string.Empty;
                    row.RemoteDate = sync.DateTime.MinValueIfLessThanMinValue();
                    row.LegacyId = sync.LegacyId?.Id;
                }
            }

            row.DataState = (byte)_GetDataUpdateDataState(update, (DataState)row.DataState, part, isLoaded, isReplaced);
            return true;
        }

        /// <summary>
        /// Entities without data of their own are Basic. Entities with data (tests, trials,
        /// recordings, media) are available when their data was stored with this change, and
        /// lose their availability when their data was replaced without being stored; the
        /// full-source flag of a full sync is kept. A removal takes the state it gives.
        /// </summary>
        private DataState _GetDataUpdateDataState(DatabaseUpdate update, DataState state, EntityPart part, bool isLoaded, bool isReplaced)
        {
            if (update.Update.IsRemoved())
            {
                return update.DataState;
            }
            if (!update.Entity.CanLoadData() && !update.Entity.IsEmbedded())
            {
                return DataState.Basic;
            }
            if (isLoaded)
            {
                return (state & DataState.PartFullSource) | AvailableDataState;
            }
            if (isReplaced && (part.HasFlag(EntityPart.Data) || part.HasFlag(EntityPart.Embedded)))
            {
                return state & DataState.PartFullSource;
            }
            return state.GetStored() | (state & DataState.PartFullSource);
        }

        #endregion

        #region Change log reading

        /// <summary>
        /// Entity info of a change record; a removed record gives none unless asked for.
        /// </summary>
        private static EntityInfo _ConvertDataUpdateToEntityInfo(DataUpdate u, bool returnRemoved = false)
        {
            if (u == null || (!returnRemoved && ((UpdateType)u.Action).IsRemoved()))
            {
                return null;
            }
            return _ConvertDataUpdateToEntityInfo(u, true, false);
        }

        /// <summary>
        /// Counts the change records GetDataUpdateEntities returns from the tables themselves
        /// (not generated items nor removal placeholders). Filtered queries reach through other
        /// tables, so they are counted by loading them.
        /// </summary>
        public int GetDataUpdateEntityCount(DatabaseEntityQueryInput input)
        {
            if (input.IsNone)
            {
                return 0;
            }
            if (input.IsFiltered)
            {
                return GetDataUpdateEntityCountActual(input) - GetDataUpdateGeneratedEntityCount(input);
            }

            var tables = input.Tables;
            var after_order = input.AfterOrder;
            using (ProtectDB(false, false))
            {
                return DB.DataUpdates.Count(u => tables.Contains(u.Table) && u.UpdateOrder > after_order
                                                 && u.Action != (byte)UpdateType.Removed
                                                 && u.Action != (byte)UpdateType.SyncRemoved);
            }
        }

        /// <summary>
        /// Attribute values with their change records, in change order. Like attribute types they
        /// belong to no athlete or test, so any id filter yields nothing.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateAttributeValues(DatabaseEntityQueryInput input)
        {
            if (input.IsNone || input.AthleteIds != null || input.TestIds != null || input.RemoteIds != null || input.LocalIds != null)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            var after_order = input.AfterOrder;
            var q = from u in DB.DataUpdates
                    join e in DB.AttributeValues on u.Id equals e.Id
                    where u.Table == (byte)EntityType.AttributeValue && u.UpdateOrder > after_order
                    orderby u.UpdateOrder, u.DateOfUpdate
                    select new { u, e };

            return q.ToList().Select(h =>
            {
                input.Cancel?.Check(nameof(GetDataUpdateAttributeValues));
                var value = new Model.AttributeValue(h.e.Id, h.e.TypeId, h.e.Name)
                {
                    Info = _ConvertDataUpdateToEntityInfo(h.u, true),
                };
                return new DataUpdateEntitiesResult(h.u, value);
            }).ToList();
        }

        /// <summary>
        /// Stored recordings (without their data) with their change records, in change order,
        /// for all athletes, the given athletes, the recordings of the given tests, or the given
        /// local or remote recording ids. As elsewhere, a change order with an id filter yields
        /// nothing.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateRecordings(DatabaseEntityQueryInput input)
        {
            if (input.IsNone)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            var after_order = input.AfterOrder;
            var athleteIds = input.AthleteIds;
            var testIds = input.TestIds;
            var remoteIds = input.RemoteIds?.Where(id => id.Entity == EntityType.Recording).Select(id => id.Id).ToList();
            var localIds = input.LocalIds?.Where(id => id.Entity == EntityType.Recording).Select(id => id.Id).ToList();
            var isFiltered = athleteIds != null || testIds != null || remoteIds != null || localIds != null;
            if (after_order >= 0 && isFiltered)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            var q = from u in DB.DataUpdates
                    join e in DB.Recordings on u.Id equals e.Id
                    where u.Table == (byte)EntityType.Recording && u.UpdateOrder > after_order
                    orderby u.UpdateOrder, u.DateOfUpdate
                    select new { u, e };
            var rows = q.ToList().AsEnumerable();
            if (athleteIds != null) rows = rows.Where(h => athleteIds.Contains(h.e.AthleteId));
            if (remoteIds != null) rows = rows.Where(h => remoteIds.Contains(h.u.RemoteId));
            if (localIds != null) rows = rows.Where(h => localIds.Contains(h.e.Id));
            if (testIds != null)
            {
                var recordingIds = DB.Jumps.Select(j => new { j.Id, j.RecordingId }).WhereContains(testIds, j => j.Id).Select(j => j.RecordingId).ToHash();
                rows = rows.Where(h => recordingIds.Contains(h.e.Id));
            }

            return rows.Select(h =>
            {
                input.Cancel?.Check(nameof(GetDataUpdateRecordings));
                var r = new Model.Recording(h.e.Id)
                {
                    Info = _ConvertDataUpdateToEntityInfo(h.u, true),
                    Athlete = EntityLink<Model.Athlete>.FromId(EntityType.Athlete, h.e.AthleteId),
                    RecordingInfo = h.e.RecordingInfo,
                    DataSource = h.e.DataSource,
                    RecordingType = (Sample.RecordingType)h.e.RecordingType,
                    RecordingOutput = (Sample.RecordingOutput)h.e.RecordingOutput,
                    SamplingFrequency = h.e.SamplingFrequency,
                    Duration = h.e.Duration,
                    DataState = (DataState)h.u.DataState,
                    IsGenerated = false,
                };
                var recordedUtc = DateTime.SpecifyKind(h.e.RecordedDate, DateTimeKind.Utc);
                r.SetRecorded(recordedUtc.UtcToDateTimeOffset(h.e.RecordedOffset), h.e.RecordedTimezone);
                return new DataUpdateEntitiesResult(h.u, r);
            }).ToList();
        }

        /// <summary>
        /// Trials with their change records, in change order, for all tests, the tests of the
        /// given athletes, the given tests or the given remote trial ids. The trials carry their
        /// members; their results load with their test.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateTrials(DatabaseEntityQueryInput input)
        {
            if (input.IsNone || input.LocalIds != null)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            var after_order = input.AfterOrder;
            var athleteIds = input.AthleteIds;
            var testIds = input.TestIds;
            var remoteIds = input.RemoteIds?.Where(id => id.Entity == EntityType.Trial).Select(id => id.Id).ToList();
            if (after_order >= 0 && (athleteIds != null || testIds != null || remoteIds != null))
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            var q = from u in DB.DataUpdates
                    join t in DB.Trials on u.Id equals t.Id
                    join j in DB.Jumps on t.JumpId equals j.Id
                    where u.Table == (byte)EntityType.Trial && u.UpdateOrder > after_order
                    orderby u.UpdateOrder, u.DateOfUpdate
                    select new { u, t, j.AthleteId };
            var rows = q.ToList().AsEnumerable();
            if (athleteIds != null) rows = rows.Where(h => athleteIds.Contains(h.AthleteId));
            if (testIds != null) rows = rows.Where(h => testIds.Contains(h.t.JumpId));
            if (remoteIds != null) rows = rows.Where(h => remoteIds.Contains(h.u.RemoteId));

            return rows.Select(h =>
            {
                input.Cancel?.Check(nameof(GetDataUpdateTrials));
                var trial = new Model.Trial(EntityLink<Model.Jump>.FromId(EntityType.Test, h.t.JumpId), h.t.Id)
                {
                    Limb = (ResultLimb)h.t.Limb,
                    Number = h.t.TrialOrder ?? 0,
                    StartTime = h.t.StartTime ?? 0d,
                    EndTime = h.t.EndTime ?? 0d,
                    DataState = (DataState)h.u.DataState,
                    Info = _ConvertDataUpdateToEntityInfo(h.u, true),
                };
                return new DataUpdateEntitiesResult(h.u, trial);
            }).ToList();
        }

        /// <summary>
        /// A photo media item generated from an athlete's stored image, for an athlete that has no
        /// media change record of its own: it takes the athlete's id and change record.
        /// </summary>
        private DataUpdateEntitiesResult ToDataUpdateEntitiesResult(Tuple<DataUpdate, Athlete> update, DatabaseEntityQueryInput input)
        {
            input.Cancel?.Check(nameof(GetDataUpdateGeneratedAthleteMedia));
            var athlete = update.Item2;
            var media = new Model.AthleteMedia(athlete.Id)
            {
                Info = _ConvertDataUpdateToEntityInfo(update.Item1, true, true),
                Athlete = EntityLink<Model.Athlete>.FromId(EntityType.Athlete, athlete.Id),
                ContentType = "image/png",
                ContentLength = athlete.Image.Length,
                ContentHash = Model.Media.BuildContentHash(athlete.Image.ToArray()),
                IsPhoto = true,
                DataState = AvailableDataState,
                IsGenerated = true,
            };
            return new DataUpdateEntitiesResult(update.Item1, media);
        }

        #endregion
    }
}
