/*
 * Gathers the entity changes recorded in the DataUpdates table for sync and data-update consumers,
 * and changes the sync, show/hide and removal state of single DataUpdates rows. It also checks for
 * duplicate or missing remote ids, opens or creates the database, and repairs and shrinks a local
 * SQL Server Compact file, reporting progress through AvailabilityState. Queries run inside
 * ProtectDB, and row writes also run inside ProtectTransaction before SubmitChanges. Each row
 * change takes a fresh UpdateOrder from GetNextDataUpdateOrder, and GetDataUpdateEntities sorts by
 * UpdateOrder and then DateOfUpdate, so consumers see changes in the order they were stamped.
 * EnsureDatabase makes sure the database exists, then runs repair, shrink, the schema check and
 * fixups in that order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Linq;
using ELTENOR.Data;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database : IDisposable
    {
        //Data Updates
        //Sync

        public List<IEntity> GetDataUpdateEntities(DatabaseEntityQueryInput input, IProgressUpdater parentUpdater = null)
        {
            // An IsNone input returns an empty list before the database lock is taken or a
            // progress snapshot is created.
            if (input.IsNone)
            {
                return new List<IEntity>();
            }

            // The database lock is held for the whole gather. With a null parentUpdater the
            // snapshot is null, and every progress call below is skipped through the
            // null-conditional operator.
            using (ProtectDB()) using (var updater = parentUpdater?.Snapshot(GetDataUpdateEntitiesUpdateCount))
            {
                updater?.Update("Loading " + ModelResources.PluralEntityType.Record.Lower);

                // result stays null until the first matching entity group. Each later group is
                // appended with Concat, and nothing is merged until the final OrderBy and ToList.
                var result = (IEnumerable<DataUpdateEntitiesResult>) null;
                var entities = input.Entities;

                // Attribute types are loaded only when no athlete, test, remote or local id filter
                // is set. Any one of these filters leaves them out.
                if (entities.MatchOne(EntityTypeFlag.AttributeType) && input.AthleteIds == null
                    && input.TestIds == null && input.RemoteIds == null && input.LocalIds == null)
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.AttributeType.Lower);
                    result = this.GetDataUpdateAttributeTypes(input);
                }

                // Attribute values follow the same rule as attribute types: they are excluded by
                // any id filter.
                if (entities.MatchOne(EntityTypeFlag.AttributeValue) && input.AthleteIds == null && input.TestIds == null
                    && input.RemoteIds == null && input.LocalIds == null)
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.AttributeValue.Lower);
                    var dataUpdateValues = GetDataUpdateAttributeValues(input);
                    result = result == null ? dataUpdateValues : result.Concat(dataUpdateValues);
                }

                // Athletes, and athlete media below, are excluded by test, remote or local id
                // filters. They are still loaded when only AthleteIds is set.
                if (entities.MatchOne(EntityTypeFlag.Athlete) && input.TestIds == null && input.RemoteIds == null && input.LocalIds == null)
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.Athlete.Lower);
                    var dataUpdateAthletes = GetDataUpdateAthletes(input);
                    result = result == null ? dataUpdateAthletes : result.Concat(dataUpdateAthletes);
                }

                if (entities.MatchOne(EntityTypeFlag.AthleteMedia) && input.TestIds == null && input.RemoteIds == null && input.LocalIds == null)
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.AthleteMedia.Lower);
                    var dataUpdateMedias = GetDataUpdateAthleteMedia(input);
                    result = result == null ? dataUpdateMedias : result.Concat(dataUpdateMedias);

                    // Generated athlete media is added only when the database is not in sync-data
                    // mode.
                    if (!IsSyncData)
                    {
                        updater?.Value("Loading generated " + ModelResources.PluralEntityType.AthleteMedia.Lower);
                        var dataUpdateGeneratedMedias = GetDataUpdateGeneratedAthleteMedia(input);
                        result = result == null ? dataUpdateGeneratedMedias : result.Concat(dataUpdateGeneratedMedias);
                    }
                }

                // Recordings are loaded under every id filter. Generated recordings also require
                // that no RemoteIds filter is set, and they receive parentUpdater itself rather
                // than the snapshot.
                if (entities.MatchOne(EntityTypeFlag.Recording))
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.Recording.Lower);
                    var dataUpdateRecordings = GetDataUpdateRecordings(input);
                    result = result == null ? dataUpdateRecordings : result.Concat(dataUpdateRecordings);

                    if (!IsSyncData && input.RemoteIds == null)
                    {
                        updater?.Value("Loading generated " + ModelResources.PluralEntityType.Recording.Lower);
                        var dataUpdateGeneratedRecordings = GetDataUpdateGeneratedRecordings(input, parentUpdater);
                        result = result == null ? dataUpdateGeneratedRecordings : result.Concat(dataUpdateGeneratedRecordings);
                    }
                }

                // Tests, which come from GetDataUpdateJumps, are skipped when LocalIds is set, and
                // so are trials.
                if (entities.MatchOne(EntityTypeFlag.Test) && input.LocalIds == null)
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.Test.Lower);
                    var dataUpdateTests = this.GetDataUpdateJumps(input);
                    result = result == null ? dataUpdateTests : result.Concat(dataUpdateTests);
                }

                if (entities.MatchOne(EntityTypeFlag.Trial) && input.LocalIds == null)
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.Trial.Lower);
                    var dataUpdateTrials = this.GetDataUpdateTrials(input);
                    result = result == null ? dataUpdateTrials : result.Concat(dataUpdateTrials);
                }

                // Tokens are only included for sync queries.
                if (entities.MatchOne(EntityTypeFlag.Tokens) && input.IsSync)
                {
                    updater?.Value("Loading " + ModelResources.PluralEntityType.Tokens.Lower);
                    var dataUpdateTokens = GetDataUpdateTokens(input);
                    result = result == null ? dataUpdateTokens : result.Concat(dataUpdateTokens);
                }

                // Removed placeholders are requested only for sync queries. The helper also
                // returns nothing for IsNone or filtered input.
                if (entities.MatchOne(EntityTypeFlags.All) && input.IsSync)
                {
                    updater?.Value("Loading removed placeholder " + ModelResources.PluralEntityType.Record.Lower);
                    var dataUpdateRemovedPlaceholders = GetDataUpdateRemovedPlaceholders(input);
                    result = result == null ? dataUpdateRemovedPlaceholders : result.Concat(dataUpdateRemovedPlaceholders);
                }

                updater?.Value("Sorting loaded " + ModelResources.PluralEntityType.Record.Lower);
                // Items are sorted by UpdateOrder and then DateOfUpdate. For example, rows with
                // orders 7, 3 and 3 come out as the two order-3 rows, earlier date first, then the
                // order-7 row. ToList runs every deferred query while the lock is still held. When
                // no group matched, an empty list is returned.
                var items = result!=null
                    ? result.OrderBy(r => r.UpdateOrder).ThenBy(r => r.DateOfUpdate).Select(r => r.Item).ToList()
                    : new List<IEntity>();
                updater?.Value("Loaded " + ModelResources.PluralEntityType.Record.Lower);

                updater?.Sync();
                return items;
            }
        }
        

        /// <summary>
        /// Returns rows whose Action is Removed for the input's non-embedded tables, each converted
        /// into an entity placeholder.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateRemovedPlaceholders(
            DatabaseEntityQueryInput input)
        {
            if (input.IsNone)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            // Filtered input yields no removals, so removal placeholders are only reported for
            // unfiltered queries.
            if (input.IsFiltered)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            var tables = input.NonEmbeddedTables;
            var after_order = input.AfterOrder;

            using (ProtectDB())
            {
                // A non-negative AfterOrder returns only rows stamped strictly after it. For
                // example, AfterOrder 10 returns orders 11 and up. A negative value returns every
                // removed row for the tables.
                var list = after_order >= 0L
                    ? this.DB.DataUpdates
                        .Where(u =>(u.Action == (byte) UpdateType.Removed
                                    || u.Action == (byte) UpdateType.Removed)
                                   && (u.UpdateOrder > after_order && tables.Contains(u.Table)))
                        .OrderBy(u => u.UpdateOrder).ThenBy(u => u.DateOfUpdate)
                    : this.DB.DataUpdates
                        .Where(u =>(u.Action == (byte) UpdateType.Removed
                                    || u.Action == (byte) UpdateType.Removed)
                                   && tables.Contains(u.Table))
                        .OrderBy(u => u.UpdateOrder).ThenBy(u => u.DateOfUpdate);

                // AsEnumerable moves the projection into memory, so the cancellation check and
                // placeholder conversion run once per row. A cancellation can throw out of the
                // query partway through. ToList finishes the conversion before the lock is
                // released.
                return list.AsEnumerable()
                    .Select(u =>
                    {
                        input.Cancel?.Check(nameof(GetDataUpdateRemovedPlaceholders));
                        var datas = _ConvertDataUpdateToEntityPlaceholder(u);
                        return new DataUpdateEntitiesResult(u, datas);
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Writes a sync result onto an existing row. It returns false without touching the
        /// database for an empty id, a None entity, a non-sync update type, a null sync, a sync
        /// type that is not remote-valid, or when no row matches both id and table.
        /// </summary>
        public bool SetDataUpdateSync(UpdateType updateType, EntityType entity, Guid id, ISync sync)
        {
            if (id == Guid.Empty || entity == EntityType.None || !updateType.IsSync())
            {
                return false;
            }

            if (sync == null || !sync.Type.IsRemoteValid())
            {
                return false;
            }

            using (ProtectDB()) using (this.ProtectTransaction())
            {
                var dataUpdate = DB.DataUpdates.FirstOrDefault(u => u.Id == id && u.Table == (byte) entity);
                if (dataUpdate == null)
                {
                    return false;
                }

                // A fresh order makes the row sort after earlier changes, and lets incremental
                // queries that use AfterOrder pick it up again.
                dataUpdate.UpdateOrder = this.GetNextDataUpdateOrder();

                var date_UTC = DateTime.Now;
                // An invalid creation date is backfilled before DateOfUpdate is overwritten below.
                // It takes the previous update date if that date is recent, otherwise the current
                // time from DateTime.Now.
                if (!dataUpdate.DateOfCreation.IsValid())
                {
                    dataUpdate.DateOfCreation = dataUpdate.DateOfUpdate.IsRecent() ? dataUpdate.DateOfUpdate : date_UTC;
                }

                dataUpdate.DateOfUpdate = date_UTC;

                // A row that is already removed stays Removed, whatever update type the caller
                // passes.
                if (((UpdateType) dataUpdate.Action).IsRemoved())
                {
                    updateType = UpdateType.Removed;
                }

                dataUpdate.Action = (byte) updateType;
                // Tag is incremented on every change. If the increment wraps to zero, it is bumped
                // once more, so zero is never stored here.
                if (++dataUpdate.Tag == 0)
                {
                    ++dataUpdate.Tag;
                }

                // The remote fields are overwritten from the sync. A missing EntityId stores
                // Guid.Empty, a missing Tag stores an empty string, and a missing LegacyId stores
                // null.
                dataUpdate.SyncType = (byte) sync.Type;
                dataUpdate.RemoteId = sync.EntityId?.Id ?? Guid.Empty;
                dataUpdate.RemoteTag = sync.Tag?.ToString() ?? string.Empty;
                dataUpdate.RemoteDate = sync.DateTime;
                dataUpdate.LegacyId = sync.LegacyId?.Id;

                // For downloads, a DataState that is not basic keeps its other bits.
                // PartFullSource is cleared when the row ends up Removed and set otherwise.
                if (sync.Type == SyncType.Download)
                {
                    var dataState = (DataState) dataUpdate.DataState;
                    if (!dataState.IsBasic())
                    {
                        if (updateType == UpdateType.Removed)
                        {
                            dataUpdate.DataState = (byte) (dataState & ~DataState.PartFullSource);
                        }
                        else
                        {
                            dataUpdate.DataState = (byte) (dataState | DataState.PartFullSource);
                        }
                    }
                }

                this.SubmitChanges();
                return true;
            }
        }

        /// <summary>
        /// Switches a row between Hidden and Unhidden. Unlike SetDataUpdateSync, a null sync is
        /// accepted. Rows that are already removed are refused with false.
        /// </summary>
        public bool SetDataUpdateShowHide(bool show, EntityType entity, Guid id, ISync sync)
        {
            if (id == Guid.Empty || entity == EntityType.None)
            {
                return false;
            }
            
            using (ProtectDB()) using (this.ProtectTransaction())
            {
                var dataUpdate = this.DB.DataUpdates.FirstOrDefault(u => u.Id == id && u.Table == (byte) entity);
                if (dataUpdate == null)
                {
                    return false;
                }

                if (((UpdateType) dataUpdate.Action).IsRemoved())
                {
                    return false;
                }

                // As with sync updates, a show/hide change gets a new order, a backfilled creation
                // date and a new update date.
                dataUpdate.UpdateOrder = this.GetNextDataUpdateOrder();

                var date_UTC = DateTime.Now;
                if (!dataUpdate.DateOfCreation.IsValid())
                {
                    dataUpdate.DateOfCreation = dataUpdate.DateOfUpdate.IsRecent() ? dataUpdate.DateOfUpdate : date_UTC;
                }
                
                dataUpdate.DateOfUpdate = date_UTC;

                var action = show ? UpdateType.Unhidden : UpdateType.Hidden;
                dataUpdate.Action = (byte) action;
                if (++dataUpdate.Tag == 0)
                {
                    ++dataUpdate.Tag;
                }

                // Remote fields are only rewritten when a sync is given and its type is not Keep.
                if (sync != null && sync.Type != SyncType.Keep)
                {
                    var syncType = sync.Type;
                    // A download for an entity that can load data stores Keep instead of Download,
                    // unless the row's current SyncType is a full local change. The remote id, tag
                    // and date are still copied in both cases.
                    if (syncType == SyncType.Download && entity.CanLoadData() 
                        && !((SyncType) dataUpdate.SyncType).IsFullLocalChange())
                    {
                        syncType = SyncType.Keep;
                    }

                    dataUpdate.SyncType = (byte) syncType;
                    dataUpdate.RemoteId = sync.EntityId?.Id ?? Guid.Empty;
                    dataUpdate.RemoteTag = sync.Tag?.ToString() ?? string.Empty;
                    dataUpdate.RemoteDate = sync.DateTime;
                    dataUpdate.LegacyId = sync.LegacyId?.Id;
                }

                // The save passes this entity's flag, unlike the flagless save in
                // SetDataUpdateSync.
                this.SubmitChanges(entity.ToFlag());
                return true;
            }
        }
        
        /// <summary>
        /// Builds an unexecuted query for one table that excludes Hidden and Removed rows, so
        /// callers can compose more filters onto it.
        /// </summary>
        private IQueryable<DataUpdate> GetVisibleDataUpdates(EntityType entityType)
        {
            return DB.DataUpdates.Where(u => u.Table == (byte) entityType 
                                             && u.Action != (byte) UpdateType.Hidden 
                                             && u.Action != (byte) UpdateType.Removed
                                             && u.Action != (byte) UpdateType.Removed);
        }
        
        /// <summary>
        /// Reports whether any row of the entity's table carries the remote id. ignoreRemoved
        /// leaves out Removed rows. A None entity or an empty id returns false without a query.
        /// </summary>
        public bool CheckDataUpdateRemoteId(EntityType entity, Guid remoteId, bool ignoreRemoved)
        {
            if (entity == EntityType.None || remoteId == Guid.Empty)
            {
                return false;
            }

            if (ignoreRemoved)
            {
                return DB.DataUpdates.Where(u => u.Table == (byte) entity && u.RemoteId == remoteId && 
                                                 u.Action != (byte) UpdateType.Removed &&
                                                 u.Action != (byte) UpdateType.Removed).Any();
            }

            return DB.DataUpdates.Where(u => u.Table == (byte) entity && u.RemoteId == remoteId).Any();
        }

        /// <summary>
        /// Returns quietly when the sync or its EntityId is null. By default removed rows do not
        /// count, so a remote id whose only row was removed does not throw here.
        /// </summary>
        public void ThrowOnDuplicateSync(ISync sync, bool ignoreRemoved = true)
        {
            var remoteId = sync?.EntityId;
            if (remoteId == null)
            {
                return;
            }
            
            if (CheckDataUpdateRemoteId(remoteId.Entity, remoteId.Id, ignoreRemoved))
            {
                throw new DatabaseException(
                    "Synchronised " + ModelResources.EntityType.Get(remoteId.Entity).Lower + " already exists");
            }
        }

        /// <summary>
        /// Removed rows count as present here, so a remote id that exists only on a removed row
        /// does not throw.
        /// </summary>
        public void ThrowOnMissingSync(ISync sync)
        {
            var remoteId = sync?.EntityId;
            if (remoteId == null)
            {
                return;
            }
            
            if (!CheckDataUpdateRemoteId(remoteId.Entity, remoteId.Id, false))
            {
                throw new DatabaseException(
                    "Synchronised " + ModelResources.EntityType.Get(remoteId.Entity).Lower + " is missing");
            }
        }

        /// <summary>
        /// Records a removal through SetDataUpdate, using the current time for both dates and
        /// DataState.None. The name, full name and owner id come from lastValue when it is given,
        /// and are null otherwise.
        /// </summary>
        private bool SetDataUpdateRemoved(EntityType entity, Guid id, ISync sync, IEntity lastValue = null)
        {
            var date_UTC = DateTime.Now;
            return this.SetDataUpdate(new DatabaseUpdate(
                0L, entity, id, 
                UpdateType.Removed,
                date_UTC, date_UTC, null, sync, 
                lastValue?.Name, lastValue?.FullName, lastValue?.Owner?.EntityId, 
                "__UNUSED__", DataState.None)
            );
        }
        
        /// <summary>
        /// Set to true only by EnsureDatabase, when it created a new database.
        /// </summary>
        private bool IsCreated
        {
            get; set;
        }

        /// <summary>
        /// Set by EnsureDatabase from its argument. A true value makes ShrinkLocalDatabase skip the
        /// shrink.
        /// </summary>
        private bool IsReadOnly
        {
            get; set;
        }

        /// <summary>
        /// Returns 0 when there is no data context, and also when the version table is empty,
        /// through SingleOrDefault. More than one version row makes SingleOrDefault throw.
        /// </summary>
        public int GetDatabaseVersion()
        {
            using (ProtectDB(true))
            {
                var dataContext = this.DB;
                if (dataContext == null)
                {
                    return 0;
                }

                try
                {
                    return dataContext.DatabaseVersions.Select(v => v.DbVersion).SingleOrDefault();
                }
                catch (SqlCeException)
                {
                    // Backwards compatibility with 1.x version
                    return dataContext.ExecuteQuery<int>("SELECT Version FROM DatabaseVersion").SingleOrDefault();
                }
            }
        }

        /// <summary>
        /// Opens the database, creating it only when create is true, then repairs, shrinks, checks
        /// the schema and applies fixups. Failures are rethrown to the caller.
        /// </summary>
        public void EnsureDatabase(IProgressUpdater parentUpdater, bool create, bool isReadOnly)
        {
            using (var updater = parentUpdater?.Snapshot(0))
            {
                // doFail marks the path where the database is missing and creation is not allowed.
                // The catch then rethrows at once, skipping the failure report and reset, and
                // AvailabilityState stays None.
                var doFail = false;
                try
                {
                    updater?.Count("Checking database existence", 15);

                    AvailabilityState = DatabaseAvailabilityState.Checking;
                    IsReadOnly = isReadOnly;

                    // A null context throws. The catch below turns that into the Failed state.
                    if (this.NewDB() == null)
                    {
                        throw new DatabaseException("Cannot access database context");
                    }

                    if (this.DB.DatabaseExists())
                    {
                        updater?.Value("Database already exists", 3);
                    }
                    else 
                    {
                        updater?.Value("Database does not exist", 1);

                        if (!create)
                        {
                            // Track creation attempts which come from deletion.
                            // Creation in this case is not a failure, so do not
                            // hit the warning / error notification levels.

                            doFail = true;
                            this.ResetDB();
                            updater?.Value("Database creation not required", 14);

                            AvailabilityState = DatabaseAvailabilityState.None;
                            throw new DatabaseException("Database does not exist");
                        }

                        updater?.Update("Creating new database");

                        AvailabilityState = DatabaseAvailabilityState.Creating;
                        // After CreateDatabase, the version row is written through the context
                        // from ResetDB and records VERSION. A later CheckDatabase compares against
                        // this value.
                        this.DB.CreateDatabase();
                        updater?.Success("Created new database");
                        updater?.Update($"Ensuring database version {VERSION}");

                        this.ResetDB();
                        this.DB.DatabaseVersions.InsertOnSubmit(new DatabaseVersion { DbVersion = (int) VERSION });
                        this.DB.SubmitChanges();
                        
                        this.IsCreated = true;
                        updater?.Success($"Ensured database version {VERSION}");
                    }
                    
                    // Ensure database is up-to-date, and perform shrink
                    bool databaseNeedsRepairing = CheckAndRepairLocalDatabase(updater);
                    // Shrink failures are logged and return false rather than throwing, so
                    // ensuring continues without a shrink.
                    ShrinkLocalDatabase(updater);
                    // CheckAndRepairLocalDatabase returns true when the database was readable or
                    // is not local, and false after a repair. The negation therefore passes true
                    // to the schema check only when a repair took place.
                    CheckDatabaseSchemaAndDataUpToDate(updater, !databaseNeedsRepairing);
                    FixupIssues(updater);
                }
                catch (Exception ex)
                {
                    if (doFail)
                    {
                        throw;
                    }
                    
                    // Every other failure is reported, the context is reset, AvailabilityState
                    // becomes Failed, and the exception is rethrown.
                    updater?.Exception("Failed to ensure database", ex);
                    Trace.TraceWarning(ex.Message);

                    this.ResetDB();
                    AvailabilityState = DatabaseAvailabilityState.Failed;
                    throw;
                }
            }
        }

        /// <summary>
        /// Opened returns true at once. Failed or Closed returns false without retrying, until
        /// EnsureDatabase sets the state back to Checking. Otherwise it checks that the context
        /// exists, that the database exists, and that the stored version equals VERSION. A mismatch
        /// or any exception marks the state Failed.
        /// </summary>
        public bool CheckDatabase()
        {
            try
            {
                if (this.AvailabilityState == DatabaseAvailabilityState.Opened)
                {
                    return true;
                }

                if (this.AvailabilityState == DatabaseAvailabilityState.Failed ||
                    this.AvailabilityState == DatabaseAvailabilityState.Closed)
                {
                    return false;
                }

                AvailabilityState = DatabaseAvailabilityState.Checking;
                
                var dataContext = this.DB;
                if (dataContext == null || !dataContext.DatabaseExists() || this.GetDatabaseVersion() != VERSION)
                {
                    AvailabilityState = DatabaseAvailabilityState.Failed;
                    return false;
                }

                AvailabilityState = DatabaseAvailabilityState.Opened;
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.Message);

                this.ResetDB();
                AvailabilityState = DatabaseAvailabilityState.Failed;
                return false;
            }
        }

        /// <summary>
        /// Returns true when the database is not local or can be read, and false after a successful
        /// repair. It rethrows when the repair itself fails.
        /// </summary>
        public bool CheckAndRepairLocalDatabase(IProgressUpdater updater)
        {
            // Only for local databases
            if (!Settings.IsLocalDatabase)
            {
                updater?.Skip();
                return true;
            }

            // First we are going to open the database and read the version.
            // If it works, we'll simply return now.  If it fails, we will try 
            // to repair the database.
            
            try
            {
                AvailabilityState = DatabaseAvailabilityState.Checking;
                
                // The version value is discarded. The call only tests whether the file can be
                // read, and any exception from it leads to a repair attempt.
                GetDatabaseVersion();
                updater?.Value("Checked database");
                
                return true;
            }
            catch (Exception ex)
            {
                updater?.Error("Unable to read from local database, attempting repair");
                Trace.TraceError("Unable to read from local database (attempting repair) - " + ex.Message);
            }

            // Now we try to repair the database.

            try
            {
                updater?.Update("Repairing database");
                AvailabilityState = DatabaseAvailabilityState.Repairing;
                
                using (var sqlEngine = new SqlCeEngine(ConnectionString))
                {
                    // The repair runs on the file named by ConnectionString and keeps every row
                    // that can be recovered.
                    sqlEngine.Repair(null, RepairOption.RecoverAllPossibleRows);
                }
                
                updater?.Information("Repaired database");
                
                return false;
            }
            catch (Exception ex)
            {
                updater?.Error("Unable to repair local database");
                Trace.TraceError("Unable to repair local database - " + ex.Message);

                throw;
            }
        }

        /// <summary>
        /// Skips non-local or read-only databases and reports success for them. A failed shrink is
        /// reported and returns false instead of throwing.
        /// </summary>
        public bool ShrinkLocalDatabase(IProgressUpdater updater)
        {
            // Only for local databases that allow change
            if (!Settings.IsLocalDatabase || this.IsReadOnly)
            {
                updater?.Skip();
                return true;
            }
            
            try
            {
                updater?.Update("Database shrinking started");
                
                AvailabilityState = DatabaseAvailabilityState.Shrinking;
                
                using (var sqlEngine = new SqlCeEngine(ConnectionString))
                {
                    sqlEngine.Shrink();
                }
                
                updater?.Information("Database shrinking complete");
                return true;
            }
            catch (Exception ex)
            {
                updater?.Error("Unable to shrink local database - " + ex.Message);
                Trace.TraceError("Unable to shrink local database - " + ex.Message);
                return false;
            }
        }
    }
}
