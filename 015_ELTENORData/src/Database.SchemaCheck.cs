/*
 * Brings an opened database up to the schema version this software expects before it is used. It
 * reads the stored version and upgrade flag. It returns early when nothing is needed and refuses
 * databases newer than VERSION. Otherwise it backs up a local file, clears the flag, runs the
 * schema upgrade and seeds placeholder rows for a new database. It then repairs data, adding the
 * missing DataUpdate rows, and checks the version and required tables. Last, it ensures indexes
 * and unique constraints. The flag is cleared before any change and set only as the last SQL step,
 * so a run that fails part-way is finished by the next call.
 */
using Microsoft.Win32;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace ELTENOR.Data
{
    /// <summary>
    /// This class represents the LORRETRA database loaded into an in-memory LINQ-supporting model.
    /// </summary>
    /// <remarks>
    /// To avoid memory errors, an instance of this class should be kept to a minimum and loaded
    /// only for the time it is needed, and then <see cref="Dispose"/> should be called to release memory.
    /// </remarks>
    public partial class Database : IDisposable
    {
        /// <summary>
        /// Check the version of the database schema and perform any necessary upgrades
        /// </summary>
        /// <param name="updater">An <see cref="IProgressUpdater"/></param>
        /// <param name="ensureUpdates">Force performance of migration data update step, even if not strictly required</param>
        public void CheckDatabaseSchemaAndDataUpToDate(IProgressUpdater updater, bool ensureUpdates = false)
        {
            // All the work below runs inside the scope returned by ProtectDB, which is disposed
            // when the method leaves, including when it throws.
            using (ProtectDB(false, false))
            {
                updater?.Update("Ensuring database schema v{0}".F(VERSION));
                // State only becomes Opened on the early return or at the very end, so an
                // exception leaves it at Checking or Copying.
                AvailabilityState = DatabaseAvailabilityState.Checking;

                // Without a DatabaseVersion table there is no version to read, so the database
                // cannot be upgraded at all.
                if (!CheckIfTableExists("DatabaseVersion"))
                {
                    throw new Exception("LorreTra v2 is unable to upgrade a database this old! Please contact LorreTra for support");
                }

                int dbVersion = GetDatabaseVersion();
                bool isUpdateRequired    = dbVersion != VERSION;

                // Below UPGRADE_FLAG_VERSION the UpgradeFlag column is not consulted, and
                // isUpgradeComplete stays false, so such databases never take the early return.
                bool isFlaggedUpdate = dbVersion >= UPGRADE_FLAG_VERSION;
                // With no version row, SingleOrDefault yields 0, which counts as incomplete. More
                // than one row makes SingleOrDefault throw.
                bool isUpgradeComplete = isFlaggedUpdate && DB.DatabaseVersions.Select(v => v.UpgradeFlag).SingleOrDefault() != 0;

                // The early return needs four things: a matching version, an existing (not just
                // created) database, a set upgrade flag and no forced update.
                if (!isUpdateRequired && !IsCreated && isUpgradeComplete && !ensureUpdates)
                {
                    updater?.Information($"Database schema is up to date at v{VERSION}", 9);
                    AvailabilityState = DatabaseAvailabilityState.Opened;
                    return;
                }

                // The early return requires an equal version, so any database newer than VERSION
                // always reaches this check.
                if (dbVersion > VERSION)
                {
                    throw new DatabaseException($"Database version '{dbVersion}' is newer than version '{VERSION}' of this software");
                }

                if (isUpdateRequired)
                    updater?.Information("Database schema requires upgrading from v{0} to v{1}".F(dbVersion, VERSION));
                else
                    updater?.Information("Database schema is up to date at v{0}".F(VERSION));

                // A backup is made only of an existing local, writable file that needs an upgrade
                // from a real version. A freshly created database, or one reporting version 0, is
                // skipped.
                if (Settings.IsLocalDatabase && !IsCreated && isUpdateRequired && dbVersion > 0 && !IsReadOnly)
                {

                    AvailabilityState = DatabaseAvailabilityState.Copying;
                    string filePath = Settings.DatabaseName;
                    // The suffix records the version being replaced, e.g. a v38 database gets a
                    // timestamped name ending "-sv38.bak", while anything below
                    // INITIAL_CLIENT_VERSION gets "-LorreTra-v1.bak".
                    string backupFilePath = StringUtils.ReplaceFilePathExtension(
                        FileUtils.TimestampFile(filePath), dbVersion < Database.INITIAL_CLIENT_VERSION ? "-LorreTra-v1.bak" : "-sv{0}.bak".F(dbVersion));

                    // An existing backup of the same name is kept as it is rather than replaced.
                    // File.Copy without the overwrite flag would throw on it.
                    if (File.Exists(backupFilePath))
                    {
                        updater?.Information("Backup file already exists - " + backupFilePath);
                    }
                    else
                    {
                        updater?.Update("Creating backup file - " + backupFilePath);

                        File.Copy(filePath, backupFilePath);

                        updater?.Success("Created backup file - " + backupFilePath);
                    }
                }
                else
                    updater?.Skip();

                // Clearing the flag first means any failure before the final update leaves it at
                // 0. The next call then sees isUpgradeComplete as false and repeats the data
                // steps.
                if (isFlaggedUpdate)
                {
                    // Do this directly because the DB's data may be invalid
                    ExecuteCommand("UPDATE DatabaseVersion SET UpgradeFlag = 0");
                }

                if (isUpdateRequired)
                {
                    updater?.Update("Upgrading database schema from v{0} to v{1}".F(dbVersion, VERSION));

                    // The upgrade starts from the stored version. Whether it reached VERSION is
                    // checked later by rereading DbVersion.
                    _UpgradeDatabaseSchema(dbVersion, updater);

                    // A schema upgrade always forces the data repair steps below, even when the
                    // caller did not ask for them.
                    ensureUpdates = true;
                }
                else if (!isUpgradeComplete)
                {
                    // Reached when the version already matches but the flag is 0, meaning an
                    // earlier run stopped before finishing. The data steps are rerun.
                    updater?.Update("Completing database upgrade to v{0}".F(VERSION));
                    ensureUpdates = true;
                }

                // A newly created database gets placeholder rows keyed by EMPTY_ID. Every
                // DataUpdate insert below excludes that Id, so no update record is made for them.
                if (IsCreated)
                {
                    ExecuteCommand("INSERT INTO Athletes(Id, Name, GivenName, FamilyName, Gender) VALUES(" + EMPTY_ID + ",'','','',0)");
                    // The placeholder recording points at the placeholder athlete inserted just
                    // above, so the athlete row must come first.
                    ExecuteCommand("INSERT INTO Recordings(Id, AthleteId, RecordedDate, RecordedOffset, RecordedTimezone, RecordingInfo, DataSource, RecordingType, RecordingOutput, SamplingFrequency, Duration) VALUES(" + EMPTY_ID + "," + EMPTY_ID + ",'',0,'','','',0,0,0,0)");
                }

                if (isUpdateRequired)
                {
                    updater?.Success("Upgraded database schema from v{0} to v{1}".F(dbVersion, VERSION));
                }
                else
                    updater?.Skip();

                if (ensureUpdates)
                {
                    updater?.Update("Extracting trial times");

                    // Returns how many trials had times extracted. 0 is reported as nothing
                    // required, not as a failure.
                    int trial_time_changes = _UpdateExtractTrialTimes();

                    if (trial_time_changes == 0)
                    {
                        updater?.Value("No trial time extractions required");
                    }
                    else
                    {
                        updater?.Success("Extracted trial times from {0} trial{1}".F(trial_time_changes, trial_time_changes == 1 ? "" : "s"));
                    }

                    // Trials with missing data are removed before the DataUpdate backfill, so no
                    // update records are made for them.
                    _RemoveTrialsWithMissingData(updater);

                    updater?.Update("Creating missing update records");

                    // Each backfill inserts one DataUpdate row for every source row whose Id has
                    // no row yet under that TableType. A rerun adds nothing. The TableType values
                    // here are AttributeTypes 2, AttributeValues 3, Athletes 1, Jumps 4 and Trials
                    // 5.
                    int attribute_type_count = ExecuteCommand(
                        @"INSERT INTO DataUpdate (Id, UpdateOrder, DateOfUpdate, DateOfCreation, ActionType, TableType, Tag, RemoteTag, RemoteId, RemoteDate, SyncType, Name, FullName, CompareValue, OwnerId, OwnerTable, DataState) SELECT AttributeTypes.Id, 0, '', '', 4, 2, 1, '', " +
                        EMPTY_ID + ", 0, 1, COALESCE(AttributeTypes.Name, ''), COALESCE(AttributeTypes.Name, ''), 'XX', " + EMPTY_ID + ", 0, 1 FROM AttributeTypes WHERE Id != " + EMPTY_ID + " AND Id NOT IN " +
                        "(SELECT Id FROM DataUpdate WHERE TableType = 2);");
                    // Attribute values record their TypeId as owner with OwnerTable 2, the
                    // TableType used for AttributeTypes above.
                    int attribute_value_count = ExecuteCommand(
                        @"INSERT INTO DataUpdate (Id, UpdateOrder, DateOfUpdate, DateOfCreation, ActionType, TableType, Tag, RemoteTag, RemoteId, RemoteDate, SyncType, Name, FullName, CompareValue, OwnerId, OwnerTable, DataState) SELECT AttributeValues.Id, 0, '', '', 4, 3, 1, '', " +
                        EMPTY_ID + ", 0, 1, COALESCE(AttributeValues.Name, ''), COALESCE(AttributeValues.Name, ''), 'XX', AttributeValues.TypeId, 2, 1 FROM AttributeValues WHERE Id != " + EMPTY_ID + " AND Id NOT IN " +
                        "(SELECT Id FROM DataUpdate WHERE TableType = 3);");
                    // Athletes, like attribute types, have no owner, so OwnerId is EMPTY_ID and
                    // OwnerTable is 0.
                    int athlete_count = ExecuteCommand(
                        @"INSERT INTO DataUpdate (Id, UpdateOrder, DateOfUpdate, DateOfCreation, ActionType, TableType, Tag, RemoteTag, RemoteId, RemoteDate, SyncType, Name, FullName, CompareValue, OwnerId, OwnerTable, DataState) SELECT Athletes.Id, 0, '', '', 4, 1, 1, '', " +
                        EMPTY_ID + ", 0, 1, COALESCE(Athletes.Name, ''), COALESCE(Athletes.Name, ''), 'XX', " + EMPTY_ID + ", 0, 1 FROM Athletes WHERE Id != " + EMPTY_ID + " AND Id NOT IN " +
                        "(SELECT Id FROM DataUpdate WHERE TableType = 1);");
                    // Jumps are named by JumpType and owned by their athlete, with OwnerTable 1,
                    // the athletes' TableType. DataState differs from the three inserts above.
                    int jump_count = ExecuteCommand(
                        @"INSERT INTO DataUpdate (Id, UpdateOrder, DateOfUpdate, DateOfCreation, ActionType, TableType, Tag, RemoteTag, RemoteId, RemoteDate, SyncType, Name, FullName, CompareValue, OwnerId, OwnerTable, DataState) SELECT Jumps.Id, 0, '', '', 4, 4, 1, '', " +
                        EMPTY_ID + ", 0, 1, COALESCE(Jumps.JumpType, ''), COALESCE(Jumps.JumpType, ''), 'XX', Jumps.AthleteId, 1, 12 FROM Jumps WHERE Id != " + EMPTY_ID + " AND Id NOT IN " +
                        "(SELECT Id FROM DataUpdate WHERE TableType = 4);");
                    // Trials have no name column, so TrialOrder cast to text fills Name and
                    // FullName. The owner is the jump, with OwnerTable 4.
                    int trial_count = ExecuteCommand(
                        @"INSERT INTO DataUpdate (Id, UpdateOrder, DateOfUpdate, DateOfCreation, ActionType, TableType, Tag, RemoteTag, RemoteId, RemoteDate, SyncType, Name, FullName, CompareValue, OwnerId, OwnerTable, DataState) SELECT Trials.Id, 0, '', '', 4, 5, 1, '', " +
                        EMPTY_ID + ", 0, 1, COALESCE(CAST(Trials.TrialOrder AS nvarchar), ''), COALESCE(CAST(Trials.TrialOrder AS nvarchar), ''), 'XX', Trials.JumpId, 4, 12 FROM Trials WHERE Id != " + EMPTY_ID + " AND Id NOT IN " +
                        "(SELECT Id FROM DataUpdate WHERE TableType = 5);");

                    // Submits any pending changes held by the model once the direct SQL inserts
                    // are done.
                    SubmitChanges();

                    // For example, 3 athletes and 1 trial lacking records give 4, reported as
                    // "Created 4 missing update records (0 attribute types, 0 attribute values, 3
                    // athletes, 0 tests, 1 trial)". Jumps are counted as tests.
                    int num_updates =
                        attribute_type_count + attribute_value_count + athlete_count + jump_count + trial_count;

                    if (num_updates == 0)
                    {
                        updater?.Value("No missing update records");
                    }
                    else
                    {
                        updater?.Success(
                            string.Format(
                                "Created {0} missing update record{1} ({2} attribute type{3}, {4} attribute value{5}, {6} athlete{7}, {8} test{9}, {10} trial{11})",
                                num_updates, num_updates == 1 ? "" : "s",
                                attribute_type_count, attribute_type_count == 1 ? "" : "s",
                                attribute_value_count, attribute_value_count == 1 ? "" : "s",
                                athlete_count, athlete_count == 1 ? "" : "s",
                                jump_count, jump_count == 1 ? "" : "s",
                                trial_count, trial_count == 1 ? "" : "s"));
                    }
                }
                else
                    updater?.Skip(2);

                updater?.Update("Checking required tables");

                // The version is reread from the database. If the upgrade left DbVersion short of
                // VERSION, or there is no row (giving 0), the check below throws.
                dbVersion = DB.DatabaseVersions.Select(v => v.DbVersion).SingleOrDefault();

                if (dbVersion != VERSION)
                {
                    throw new DatabaseException($"Database version mismatch, found '{dbVersion}', expecting '{VERSION}'");
                }

                // Notes on removed or renamed tables:
                //  ProtocolJumpTables - Removed v26
                //  ProtocolTables - Removed v26
                //  TrialCalcs - Merged into TrialResults v40
                //  TrialDatas - Merged into TrialRawData v40

                foreach (string t in new[] {
                "DatabaseVersion", "DataStatus", "DataUpdate", "AttributeTypes", "AttributeValues",
                "ResultNames", "Athletes", "AthleteAttributes", "Recordings", "RecordingRawData", "Jumps",
                "JumpAttributes", "Trials", "TrialResults", "TrialRawData",
                "KeyValues" })
                {
                    // Tables missing after the upgrade stop the process here, before indexes or
                    // constraints are touched. The DatabaseVersion flag is still 0, so the next
                    // call retries the data steps.
                    if (!CheckIfTableExists(t))
                    {
                        throw new DatabaseException($"{t} table does not exist");
                    }
                }
                updater?.Value("Checked required tables");

                updater?.Update("Ensuring indexes");

                // Each pair is an index name and the statement that creates it. Creating only
                // missing indexes makes repeated calls harmless.
                foreach (Tuple<string, string> idx in new[] {
                    new Tuple<string, string>("JumpToAthleteIndex", "CREATE INDEX JumpToAthleteIndex ON Jumps (AthleteId);"),
                    new Tuple<string, string>("TrialToJumpIndex", "CREATE INDEX TrialToJumpIndex ON Trials (JumpId);"),
                    new Tuple<string, string>("TrialResultToTrialIndex", "CREATE INDEX TrialResultToTrialIndex ON TrialResults(TrialId);"),
                    new Tuple<string, string>("TrialRawDataToTrialIndex", "CREATE INDEX TrialRawDataToTrialIndex ON TrialRawData(TrialId);"),
                    new Tuple<string, string>("AthleteAttributeToAthleteIndex", "CREATE INDEX AthleteAttributeToAthleteIndex ON AthleteAttributes(AthleteId);"),
                    new Tuple<string, string>("JumpAttributeToJumpIndex", "CREATE INDEX JumpAttributeToJumpIndex ON JumpAttributes(JumpId);"),
                    new Tuple<string, string>("IDX_ProtocolToProtocolAttribute", "CREATE INDEX [IDX_ProtocolToProtocolAttribute] ON ProtocolAttributes(ProtocolId)"),
                    new Tuple<string, string>("IDX_ProtocolJumpToProtocolJumpAttribute", "CREATE INDEX [IDX_ProtocolJumpToProtocolJumpAttribute] ON ProtocolJumpAttributes(ProtocolJumpId)"),
                    new Tuple<string, string>("IDX_AthleteProtocolToAthlete", "CREATE INDEX [IDX_AthleteProtocolToAthlete] ON [AthleteProtocols](AthleteId)"),
                    new Tuple<string, string>("IDX_JumpToAthleteProtocol", "CREATE INDEX [IDX_JumpToAthleteProtocol] ON [Jumps](AthleteProtocolId)"),
                    new Tuple<string, string>("IDX_DataUpdateRemoteId", "CREATE INDEX [IDX_DataUpdateRemoteId] ON [DataUpdate] (RemoteId);"),
                    new Tuple<string, string>("IDX_RecordingToAthlete", "CREATE INDEX IDX_RecordingToAthlete ON Recordings (AthleteId);"),
                    new Tuple<string, string>("IDX_JumpToRecording", "CREATE INDEX IDX_JumpToRecording ON Jumps (RecordingId);"),
                    new Tuple<string, string>("IDX_DataUpdateOwner", "CREATE INDEX [IDX_DataUpdateOwner] ON [DataUpdate] (OwnerTable,OwnerId);"),
                    new Tuple<string, string>("IDX_DataUpdateUpdateOrder", "CREATE INDEX [IDX_DataUpdateUpdateOrder] ON [DataUpdate] (UpdateOrder);"),
                    new Tuple<string, string>("IDX_AthleteAttributesCreateOrder", "CREATE INDEX [IDX_AthleteAttributesCreateOrder] ON [AthleteAttributes] (CreateOrder);"),
                    new Tuple<string, string>("IDX_JumpAttributesCreateOrder", "CREATE INDEX [IDX_JumpAttributesCreateOrder] ON [JumpAttributes] (CreateOrder);")})
                {
                    if (!CheckIfIndexExists(idx.Item1))
                    {
                        // The second argument of ExecuteCommand is passed as true for every index
                        // statement, both here and in the drop below.
                        ExecuteCommand(idx.Item2, true);
                    }
                }

                // The listed index is dropped only while it still exists, so this step is also
                // repeatable.
                foreach (Tuple<string, string> idx in new[] {
                    new Tuple<string, string>("ResultNameNameIndex", "DROP INDEX ResultNames.ResultNameNameIndex")})
                {
                    if (CheckIfIndexExists(idx.Item1))
                    {
                        ExecuteCommand(idx.Item2, true);
                    }
                }

                updater?.Value("Ensured indexes");

                updater?.Update("Applying unique constraints");

                // Each string is a table name followed by its column names, separated by commas.
                // These five entries are passed true as the first argument.
                foreach (string nc in new[] {
                    "AthleteAttributes,AthleteId,AttributeValueId",
                    "JumpAttributes,JumpId,AttributeValueId",
                    "InjuryNames,Name",
                    "ResultNames,Name",
                    "KeyValues,KeyType,KeyName"})
                {
                    SetUniqueConstraint(true, nc, true);
                }

                // These three entries get the same treatment, except that SetUniqueConstraint
                // receives false as its first argument.
                foreach (string nc in new[] {
                    "Athletes,Name",
                    "AttributeTypes,Scope,Name",
                    "AttributeValues,TypeId,Name"})
                {
                    SetUniqueConstraint(false, nc, true);
                }

                updater?.Value("Applied unique constraints");

                // The flag is set only after every step above succeeded. A later call with a
                // matching version can then take the early return.
                ExecuteCommand("UPDATE DatabaseVersion SET UpgradeFlag = 1");

                // Clearing IsCreated stops a later call from inserting the placeholder rows again
                // and lets it use the early return.
                IsCreated = false;

                AvailabilityState = DatabaseAvailabilityState.Opened;
            }
        }

    }
}
