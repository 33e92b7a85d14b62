/*
 * Adds, deletes and reads athletes, and manages attribute types and values, for the Database
 * class. Athlete inserts and deletes are only queued on the LINQ to SQL tables by the private
 * helpers. The public wrappers open ProtectDB(false) and ProtectTransaction and commit through
 * SubmitChanges, so several helper calls can share one commit. A single attribute create-order
 * counter, seeded from the largest stored order in the athlete and jump attribute tables, numbers
 * new attribute rows. Attribute types and values are mirrored in two dictionaries that load lazily
 * and are patched by the update and delete helpers; lookups fall back to the database on a cache
 * miss.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Linq;

using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.ImportExport;

namespace ELTENOR.Data
{
    public partial class Database : IDisposable
    {
        /// <summary>
        /// Validates the model, builds the row and queues it with its notes, attributes, injuries
        /// and a Created data update, then returns the queued row. Nothing reaches the database
        /// until the caller runs SubmitChanges, but the returned row's Id is already final.
        /// </summary>
        private Athlete _AddAthlete
        (
            Model.Athlete newAthlete,
            Model.ISync sync
        )
        {
            _CheckAthlete(newAthlete);

            // Check for duplicate sync entries
            if (sync != null)
            {
                // This runs before any insert is queued, so a throw here leaves nothing pending in
                // the context.
                ThrowOnDuplicateSync(sync, true);
            }

            // A new Guid is used when a sync is supplied or the model has no Id; otherwise the
            // model's Id is kept. The nested assignment also writes the chosen Id back into
            // newAthlete.Id, so the caller's model matches the row.
            Athlete dbAthlete = new Athlete
            {
                Name = newAthlete.Name,
                GivenName = newAthlete.GivenName,
                FamilyName = newAthlete.FamilyName,
                Height = newAthlete.HeightInCM,
                DateOfBirth = newAthlete.DateOfBirth?.NullIfLessThanMinValue(),
                Gender = (Byte)newAthlete.Gender,
                PhotoAndVideoRecordingAllowed = newAthlete.PhotoAndVideoRecordingAllowed,
                ExtId = newAthlete.ExtId,
                Id = (newAthlete.Id = ((sync != null) || (newAthlete.Id == Guid.Empty)) ?
                                   Guid.NewGuid() : newAthlete.Id)
            };

            DB.Athletes.InsertOnSubmit(dbAthlete);

            // Child rows link to dbAthlete through the association property, not through a foreign
            // key value.
            AddAthleteInternals(newAthlete, dbAthlete);

            // Records the creation against the new Id covering every entity part, passing the sync
            // through.
            SetDataUpdateValue(
                dbAthlete.Id,
                newAthlete,
                UpdateType.Created,
                sync,
                EntityParts.All
            );

            return dbAthlete;
        }

        /// <summary>
        /// Adds one athlete in its own transaction and returns its Id. If _AddAthlete throws,
        /// SubmitChanges is never reached.
        /// </summary>
        public Guid AddAthlete
        (
            Model.Athlete newAthlete,
            Model.ISync sync = null
        )
        {
            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                var a = _AddAthlete(newAthlete, sync);
                SubmitChanges(EntityType.Athlete, transaction);
                return a.Id;
            }
        }

        /// <summary>
        /// Adds many athletes with one commit. The returned Ids follow the input order, and a
        /// failure on any item throws before anything is submitted.
        /// </summary>
        public List<Guid> AddAthletes(List<Tuple<Model.Athlete, Model.ISync>> newAthletes)
        {
            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                // ToList forces the Select to run now; without it the lazy query would queue no
                // inserts before SubmitChanges.
                var r = newAthletes.Select(a => _AddAthlete(a.Item1, a.Item2).Id).ToList();
                SubmitChanges(EntityType.Athlete, transaction);
                return r;
            }
        }

        /// <summary>
        /// Queues the notes, athlete-scope attributes and injuries of a model athlete, all linked
        /// to dbAthlete.
        /// </summary>
        private void AddAthleteInternals
        (
            Model.Athlete athlete,
            Athlete dbAthlete
        )
        {
            // Initialise attribute create order so that the next one
            // returned will be greater than all attributes in database.
            InitAttributeCreateOrder();

            // Store notes
            if (athlete.HasNotes)
            {
                // A note row is queued only when the model reports notes, stamped with the local
                // time of the insert.
                AthleteNote dbNote = new AthleteNote
                {
                    Id = Guid.NewGuid(),
                    DateCreated = DateTime.Now,
                    Data = athlete.Notes,
                    Athlete = dbAthlete
                };

                DB.AthleteNotes.InsertOnSubmit(dbNote);
            }

            // Store attributes
            foreach (var a in athlete.Attributes.FilterAttributeScope(AttributeScope.Athlete))
            {
                // Each attribute takes the next shared create order. If the largest stored order
                // is 41, three attributes get 42, 43 and 44 in loop order.
                AthleteAttribute athleteAttrib = new AthleteAttribute
                {
                    Id = Guid.NewGuid(),
                    Athlete = dbAthlete,
                    AttributeTypeId = a.TypeId,
                    AttributeValueId = a.ValueId,
                    CreateOrder = GetNextAttributeCreateOrder()
                };

                DB.AthleteAttributes.InsertOnSubmit(athleteAttrib);
            }

            // Store Injuries
            foreach (Model.AthleteInjury injury in athlete.Injuries)
            {
                // InjuryName must be set on every model injury, since its Id is read directly.
                AthleteInjury athleteInjury = new AthleteInjury()
                {
                    Id = Guid.NewGuid(),
                    Athlete = dbAthlete,
                    DateOfOccurence = injury.DateOfOccurence,
                    DateOfRecovery = injury.DateOfRecovery,
                    InjuryNameId = injury.InjuryName.Id
                };

                DB.AthleteInjuries.InsertOnSubmit(athleteInjury);
            }
        }

        /// <summary>
        /// Deletes an athlete and everything hanging off it in one transaction. The flags from
        /// _DeleteAthlete tell SubmitChanges which entity types changed, and onSuccess collects
        /// delegates from the nested deletes for SubmitChanges to receive.
        /// </summary>
        public void DeleteAthlete(
            Guid id,
            Model.Athlete athlete,
            Model.ISync sync = null,
            IList<DatabaseUpdate> affected = null)
        {
            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                var onSuccess = new List<Delegate>();
                SubmitChanges(_DeleteAthlete(id, athlete, sync, affected, onSuccess), transaction, onSuccess);
            }
        }

        /// <summary>
        /// Queues deletion of the athlete and its dependants, adds their data updates to affected,
        /// and returns the union of changed entity type flags.
        /// </summary>
        private EntityTypeFlag _DeleteAthlete(
            Guid id,
            Model.Athlete athlete,
            Model.ISync sync,
            IList<DatabaseUpdate> affected,
            List<Delegate> onSuccess)
        {
            // Both checks throw before anything is queued for deletion.
            if (id == Guid.Empty)
                throw new DatabaseException(ModelResources.EntityType.Athlete.Capital + " ID not supplied");

            Athlete dbAthlete = DB.Athletes.Where(a => a.Id == id).FirstOrDefault();

            if (dbAthlete == null)
                throw new DatabaseException(ModelResources.EntityType.Athlete.Capital + " does not exist in the database");

            // Initialise attribute create order so that the next one
            // returned will be greater than all attributes in database.
            InitAttributeCreateOrder();

            // A null list is replaced with a local one so the nested deletes always have a list to
            // append to; the caller does not see it.
            if (affected == null)
            {
                affected = new List<DatabaseUpdate>();
            }

            // Each nested delete ORs its flags into this value.
            EntityTypeFlag changes = EntityTypeFlag.None;

            // Delete notes
            DB.AthleteNotes.DeleteAllOnSubmit(DB.AthleteNotes.Where(n => n.AthleteId == id));

            // Delete attributes
            DB.AthleteAttributes.DeleteAllOnSubmit(DB.AthleteAttributes.Where(a => a.AthleteId == id));

            // Delete injuries
            DB.AthleteInjuries.DeleteAllOnSubmit(DB.AthleteInjuries.Where(i => i.AthleteId == id));

            // Delete photo media
            Guid athletePhotoMediaId = GetAthletePhotoMediaIdFromAthlete(dbAthlete);
            // An empty Guid means the athlete has no photo media to remove. Nested deletes get
            // Sync.Keep, while this athlete's own sync goes to SetDataUpdateRemoved.
            if (athletePhotoMediaId != Guid.Empty)
            {
                changes |= _DeleteAthletePhotoMedia(athletePhotoMediaId, null, Sync.Keep, affected);
            }

            // Delete recordings
            DB.Recordings
                .Where(r => r.AthleteId == id)
                .Select(r => r.Id)
                .ToList()
                .ForEach(recordingId =>
                {
                    // The Ids are copied to a list first, so the database query is not still being
                    // read while each nested delete queues its own changes.
                    changes |= _DeleteRecording(recordingId, null, Sync.Keep, affected, true, onSuccess);
                });

            // Delete jumps
            DB.Jumps
                .Where(j => j.AthleteId == id)
                .Select(j => j.Id)
                .ToList()
                .ForEach(jumpId =>
                {
                    changes |= _DeleteJump(jumpId, null, Sync.Keep, affected, true, onSuccess);
                });

            // Delete the athlete
            DB.Athletes.DeleteOnSubmit(dbAthlete);

            // Marks the athlete removed, with the sync and the model passed along.
            SetDataUpdateRemoved(EntityType.Athlete, id, sync, athlete);

            if (affected != null)
            {
                // The athlete's update is added after those of its children, so dependants appear
                // before their parent in affected.
                affected.Add(GetDataUpdate(EntityType.Athlete, id));
            }

            // The Athlete flag is set on every successful path, even when nothing else was
            // removed.
            changes |= EntityTypeFlag.Athlete;

            return changes;
        }

        public Model.Athlete GetAthleteById(Guid athleteId)
        {
            // An empty Id returns null without querying the database.
            if (athleteId == Guid.Empty) return null;
            using (ProtectDB(false))
            {
                var dbAthlete = DB.Athletes.Where(a => a.Id == athleteId)
                    .FirstOrDefault();
                return (dbAthlete != null) ?
                    FillAthleteDataInternal(dbAthlete) : null;
            }
        }

        public Model.Athlete GetAthleteByName(string name)
        {
            // Matches the name exactly and skips rows with an empty Id. If several rows share the
            // name, the query has no ordering, so which one is returned is not fixed.
            Athlete dbAthlete = DB.Athletes.Where(a => a.Name == name && a.Id != Guid.Empty)
                .FirstOrDefault();

            if (dbAthlete == null)
                return null;
            return FillAthleteDataInternal(dbAthlete);
        }

        private IQueryable<AttributeType> GetVisibleAttributeTypes(AttributeScope scope)
        {
            // The inner join keeps only types that have a visible data update row, and the scope
            // filter then narrows them. The result stays an IQueryable so callers can add more
            // filters.
            var q = from at in DB.AttributeTypes
                    join u in GetVisibleDataUpdates(EntityType.AttributeType)
                    on at.Id equals u.Id
                    select at;

            q = q.Where(at => (at.Scope == (Byte)scope));

            return q;
        }

        private IQueryable<AttributeValue> GetVisibleAttributeValues(Guid typeId)
        {
            // The same visibility join as for types, limited to values of one type.
            var q = from av
                    in DB.AttributeValues
                    join u in GetVisibleDataUpdates(EntityType.AttributeValue)
                    on av.Id equals u.Id
                    select av;

            q = q.Where(av => av.TypeId == typeId);

            return q;
        }

        /// <summary>
        /// Returns the larger of the highest athlete and jump attribute create orders.
        /// FirstOrDefault yields 0 for an empty table, so athlete 12 and jump 30 give 30, and two
        /// empty tables give 0.
        /// </summary>
        private int _GetLastAttributeCreateOrder()
        {
            using (ProtectDB(false))
            {
                var latestAthletcAttributeOrder = (from u in
                                    (from inner in DB.AthleteAttributes
                                     orderby inner.CreateOrder descending
                                     select inner) select u.CreateOrder).FirstOrDefault();

                var latestJumpAttributeOrder = (from u in
                                    (from inner in DB.JumpAttributes
                                     orderby inner.CreateOrder descending
                                     select inner) select u.CreateOrder).FirstOrDefault();

                return latestAthletcAttributeOrder >= latestJumpAttributeOrder ? latestAthletcAttributeOrder : latestJumpAttributeOrder;
            }
        }

        /// <summary>
        /// A value of -1 means the counter has not been seeded yet. The lock serialises the seeding
        /// and the pre-increment, so every caller gets a distinct order; with a seed of 30 the
        /// first call returns 31.
        /// </summary>
        private int GetNextAttributeCreateOrder()
        {
            lock (_lastAttributeCreateOrderLocker)
            {
                if (_lastAttributeCreateOrder == -1)
                {
                    _lastAttributeCreateOrder = _GetLastAttributeCreateOrder();
                }

                return ++_lastAttributeCreateOrder;
            }
        }

        /// <summary>
        /// Seeds the counter from the database only while it is still -1. After that it just
        /// returns the current value without incrementing it.
        /// </summary>
        private int InitAttributeCreateOrder()
        {
            lock (_lastAttributeCreateOrderLocker)
            {
                if (_lastAttributeCreateOrder == -1)
                {
                    _lastAttributeCreateOrder = _GetLastAttributeCreateOrder();
                }

                return _lastAttributeCreateOrder;
            }
        }

        /// <summary>
        /// Loads every attribute type and its values into the two dictionaries. It does nothing
        /// once loaded unless reload is true.
        /// </summary>
        private void _InitAttributeCache(bool reload = false)
        {
            if (!reload && _attribCacheInitialised)
            {
                return;
            }

            using (ProtectDB(false))
            {
                // Initialize the attribute type / value caches
                lock (_attribTypeCache)
                {
                    // The flag stays false until the loop finishes, so an exception while loading
                    // leaves the caches marked unloaded and the next call tries again.
                    _attribCacheInitialised = false;

                    _attribTypeCache.Clear();
                    _attribValueCache.Clear();

                    foreach (var dbAttribType in DB.AttributeTypes)
                    {
                        var a = new Model.AttributeType(
                            dbAttribType.Id,
                            (AttributeScope)dbAttribType.Scope,
                            dbAttribType.Name,
                            dbAttribType.ShowInOverview.GetValueOrDefault()
                        );

                        _attribTypeCache[a.Id] = a;

                        // Values are read through each type's AttributeValues association, so only
                        // values belonging to a stored type are cached.
                        foreach (var dbAttribValue in dbAttribType.AttributeValues)
                        {
                            var v = new Model.AttributeValue(
                                dbAttribValue.Id,
                                dbAttribValue.TypeId,
                                dbAttribValue.Name
                            );

                            _attribValueCache[v.Id] = v;
                        }
                    }

                    _attribCacheInitialised = true;
                }
            }
        }

        /// <summary>
        /// Does nothing until the cache has loaded. An existing entry is changed in place, so
        /// objects already handed out by GetAttributeType see the new name and ShowInOverview. The
        /// scope of an existing entry is not refreshed.
        /// </summary>
        private void _UpdateAttribTypeCache(AttributeType dbAttribType)
        {
            if (_attribCacheInitialised)
            {
                Model.AttributeType attribType = null;
                if (_attribTypeCache.TryGetValue(dbAttribType.Id, out attribType))
                {
                    attribType.Name = dbAttribType.Name;
                    attribType.ShowInOverview = dbAttribType.ShowInOverview.GetValueOrDefault();
                }
                else
                {
                    _attribTypeCache[dbAttribType.Id] = new Model.AttributeType(
                                        dbAttribType.Id,
                                        (AttributeScope)dbAttribType.Scope,
                                        dbAttribType.Name,
                                        dbAttribType.ShowInOverview.GetValueOrDefault()
                    );
                }
            }
        }

        /// <summary>
        /// Does nothing until the cache has loaded. An existing value is changed in place,
        /// including its TypeId; otherwise a new entry is added.
        /// </summary>
        private void _UpdateAttribValueCache(AttributeValue dbAttribValue)
        {
            if (_attribCacheInitialised)
            {
                Model.AttributeValue attribValue = null;
                if (_attribValueCache.TryGetValue(dbAttribValue.Id, out attribValue))
                {
                    attribValue.Name = dbAttribValue.Name;
                    attribValue.TypeId = dbAttribValue.TypeId;
                }
                else
                {
                    _attribValueCache[dbAttribValue.Id] = new Model.AttributeValue(
                                        dbAttribValue.Id,
                                        dbAttribValue.TypeId,
                                        dbAttribValue.Name
                    );
                }
            }
        }

        /// <summary>
        /// Removes a type and every cached value whose TypeId matches it.
        /// </summary>
        private void _DeleteAttribTypeCache(Guid typeId)
        {
            if (_attribCacheInitialised)
            {
                _attribTypeCache.Remove(typeId);
            }

            // Matching Ids are collected first because removing from a Dictionary while
            // enumerating its Values throws InvalidOperationException.
            List<Guid> removals = new List<Guid>();

            foreach (var attribValue in _attribValueCache.Values)
            {
                if (attribValue.TypeId == typeId)
                {
                    removals.Add(attribValue.Id);
                }
            }

            foreach (Guid valueId in removals)
            {
                _attribValueCache.Remove(valueId);
            }
        }

        private void _DeleteAttribValueCache(Guid valueId)
        {
            if (_attribCacheInitialised)
            {
                _attribValueCache.Remove(valueId);
            }
        }

        /// <summary>
        /// With the cache enabled, a hit returns the shared cached instance. On a miss the row is
        /// read, put in the cache, and a separate new object is returned. Returns null when no row
        /// exists.
        /// </summary>
        public Model.AttributeType GetAttributeType(Guid typeId, bool useCache = true)
        {
            using (ProtectDB(false))
            {
                if (useCache)
                {
                    _InitAttributeCache();

                    if (_attribTypeCache.ContainsKey(typeId))
                        return _attribTypeCache[typeId];
                }

                // This query runs both when the cache is bypassed and on a cache miss.
                var dbAttribType = (DB.AttributeTypes.Where(a => a.Id == typeId).FirstOrDefault());

                if (dbAttribType == null)
                    return null;

                if (useCache)
                {
                    _UpdateAttribTypeCache(dbAttribType);
                }

                return new Model.AttributeType(
                                    dbAttribType.Id,
                                    (AttributeScope)dbAttribType.Scope,
                                    dbAttribType.Name,
                                    dbAttribType.ShowInOverview.GetValueOrDefault()
                );
            }
        }

        /// <summary>
        /// Works the same way as GetAttributeType: a cache hit returns the shared instance, a miss
        /// reads the row and refreshes the cache, and an unknown Id gives null.
        /// </summary>
        public Model.AttributeValue GetAttributeValue(Guid valueId, bool useCache = true)
        {
            using (ProtectDB(false))
            {
                if (useCache)
                {
                    _InitAttributeCache();

                    if (_attribValueCache.ContainsKey(valueId))
                        return _attribValueCache[valueId];
                }

                var dbAttribValue = (DB.AttributeValues.Where(a => a.Id == valueId).FirstOrDefault());

                if (dbAttribValue == null)
                    return null;

                if (useCache)
                {
                    _UpdateAttribValueCache(dbAttribValue);
                }

                return new Model.AttributeValue(
                                    dbAttribValue.Id,
                                    dbAttribValue.TypeId,
                                    dbAttribValue.Name
                );
            }
        }

        /// <summary>
        /// Returns a new list copied from the cache, in the order the dictionary enumerates.
        /// </summary>
        public IList<Model.AttributeType> AttributeTypes
        {
            get
            {
                _InitAttributeCache();
                return _attribTypeCache.Values.ToList();
            }
        }

        /// <summary>
        /// Scans the whole value cache and returns a new list, which is empty when the type has no
        /// values.
        /// </summary>
        public IList<Model.AttributeValue> GetAttributeValues(Guid attributeTypeId)
        {
            _InitAttributeCache();

            List<Model.AttributeValue> values = new List<Model.AttributeValue>();

            foreach (Model.AttributeValue value in _attribValueCache.Values)
            {
                if (value.TypeId == attributeTypeId)
                {
                    values.Add(value);
                }
            }

            return values;
        }

        public Guid GetAttributeValueIdByName(Guid typeId, string name)
        {
            // An empty type Id or a null or empty name returns Guid.Empty without a query.
            // Otherwise the first value with that exact name within the type is used.
            if ((typeId == Guid.Empty) || string.IsNullOrEmpty(name))
                return Guid.Empty;

            var val = DB.AttributeValues.Where(n => (n.Name == name) && (n.TypeId == typeId)).FirstOrDefault();
            if (val == null)
                return Guid.Empty;

            return val.Id;
        }

        public Guid GetAttributeValueIdByTypeValueNames(
                    AttributeScope scope,
                    string attributeTypeName,
                    string attributeValueName)
        {
            return Guid.Empty;
        }

        public Guid GetAttributeTypeIdByName(AttributeScope scope, string name)
        {
            // Looks for an exact name within the given scope and returns Guid.Empty when the name
            // is null or empty or when no type matches.
            if (string.IsNullOrEmpty(name))
                return Guid.Empty;

            var type = DB.AttributeTypes.Where(n => (n.Scope == (Byte)scope) && (n.Name == name))
                .FirstOrDefault();

            if (type == null)
                return Guid.Empty;

            return type.Id;
        }

        /// <summary>
        /// Returns attribute types with their data update rows for a sync query. It returns nothing
        /// for an empty input or when any athlete, test, remote or local Id filter is set.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateAttributeTypes(DatabaseEntityQueryInput input)
        {
            if (input.IsNone)
                return Enumerable.Empty<DataUpdateEntitiesResult>();

            if (input.AthleteIds != null ||
                    input.TestIds != null ||
                    input.RemoteIds != null || input.LocalIds != null)
                return Enumerable.Empty<DataUpdateEntitiesResult>();

            // Note: we must query the data updated before the attribute
            // types, since the table is only updated by use of the 
            // the first query.

            var q =
                from u in DB.DataUpdates
                join e in DB.AttributeTypes
                on u.Id equals e.Id
                orderby u.UpdateOrder, u.DateOfUpdate
                select new { u, e };

            // A non-negative AfterOrder keeps only later updates, so 5 returns orders 6 and up.
            // Both branches keep only attribute type rows.
            if (input.AfterOrder >= 0)
            {
                q = q.Where(u => ((u.u.UpdateOrder > input.AfterOrder) && (u.u.Table == (Byte)EntityType.AttributeType)));
            }
            else
            {
                q = q.Where(u => (u.u.Table == (Byte)EntityType.AttributeType));
            }

            // The rows are loaded first and then converted. The final ToList runs the conversion,
            // including each cancellation check, before this method returns.
            return q.ToList().Select(u =>
            {
                // Cancellation is checked once per row and can stop the conversion partway
                // through.
                input.Cancel?.Check("GetDataUpdateAttributeTypes");
                AttributeType e = u.e;
                var res = new Model.AttributeType(
                                e.Id,
                                (AttributeScope)e.Scope,
                                e.Name,
                                e.ShowInOverview.GetValueOrDefault()
                )
                {
                    Info = _ConvertDataUpdateToEntityInfo(u.u, returnRemoved: true)
                };

                return new DataUpdateEntitiesResult(u.u, res);
            }).ToList();
        }

        /// <summary>
        /// Validates and queues a new attribute type, records a Created data update, adds it to
        /// affected when given, and returns the queued row.
        /// </summary>
        private AttributeType _AddAttributeType(
            Model.AttributeType attributeType,
            Model.ISync sync,
            IList<DatabaseUpdate> affected)
        {
            // Check for duplicate sync entries
            if (sync != null)
            {
                ThrowOnDuplicateSync(sync, true);
            }

            // The scope is checked before the name, so an attribute type with both problems
            // reports the scope.
            if (!attributeType.Scope.IsScopeValid())
                throw new DatabaseException(ModelResources.EntityType.GetAttributeType(attributeType.Scope).Capital + " scope is not valid");

            if (attributeType.Name.IsEmptyOrWhiteSpace())
                throw new DatabaseException(ModelResources.EntityType.GetAttributeType(attributeType.Scope).Capital + " name is not valid");

            // Check for uniqueness
            if ((sync == null) || (sync.Type != SyncType.Download))
            {
                string checkName = attributeType.Name.Trim().ToUpper();
    
                var res = GetVisibleAttributeTypes(attributeType.Scope)
                .Where(at => at.Name.Trim().ToUpper() == checkName).Any();

                if (res)
                {
                    throw new DatabaseException(ModelResources.EntityType.GetAttributeType(attributeType.Scope).Capital + " name '" + attributeType.Name + "' is not unique");
                }
            }

            // Uses the same Id rule as athletes, but the chosen Id is not written back to the
            // model.
            AttributeType dbAttributeType = new AttributeType
            {
                Id = ((sync != null) || (attributeType.Id == Guid.Empty)) ? Guid.NewGuid()
                                                                      : attributeType.Id,
                Scope = (Byte)attributeType.Scope,
                Name = attributeType.Name,
                ShowInOverview = attributeType.ShowInOverview,
            };

            DB.AttributeTypes.InsertOnSubmit(dbAttributeType);

            SetDataUpdateValue(
                dbAttributeType.Id,
                attributeType,
                UpdateType.Created,
                sync,
                EntityParts.All
            );

            if (affected != null)
            {
                affected.Add(GetDataUpdate(EntityType.AttributeType, dbAttributeType.Id));
            }

            return dbAttributeType;
        }
    }
}
