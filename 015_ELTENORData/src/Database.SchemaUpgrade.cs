/*
 * Upgrades an existing database to the newest schema and, separately, removes trials that lack
 * timing data. The upgrade method runs a chain of version blocks in ascending order, each guarded
 * by a test against the version passed in. Each block issues SQL text through ExecuteCommand, and
 * most finish by writing their own number into the DatabaseVersion table. The trial cleanup method
 * queues deletions through the LINQ context in DB and submits them in one call. Both methods
 * report progress only when an updater is supplied.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ELTENOR.Model;
using System;
using ELTENOR.Library;
using ELTENOR.Sample;
using System.Linq;
using System.Linq.Expressions;
using ELTENOR.ImportExport;

namespace ELTENOR.Data
{
    public partial class Database
        : IDisposable
    {
        /// <summary>
        ///     Upgrades db schema to the current version
        /// </summary>
        /// <param name="dbVersion">current version of the database</param>
        /// <param name="updater">progress updater instance</param>
        private void _UpgradeDatabaseSchema(int dbVersion, IProgressUpdater updater)
        {
            // The state is set before any statement runs, and every block compares against the
            // unchanged dbVersion argument. For example, a database at 29 skips every block up to
            // 29 and then runs 30, 31, 32, 33, 36 and so on to the end. Most blocks write their
            // own number last, so the stored version follows the last block that finished.
            AvailabilityState = DatabaseAvailabilityState.Upgrading;

            if (dbVersion < 2)
            {
                // Value becomes nullable, and the indexes cover the child-to-parent columns used
                // to go from jumps, trials, results, raw data and attributes to their owners.
                ExecuteCommand(@"ALTER TABLE TrialResults ALTER COLUMN Value FLOAT NULL;", false);
                ExecuteCommand(@"CREATE INDEX JumpToAthleteIndex ON Jumps (AthleteId);", false);
                ExecuteCommand(@"CREATE INDEX TrialToJumpIndex ON Trials (JumpId);", false);
                ExecuteCommand(@"CREATE INDEX TrialResultToTrialIndex ON TrialResults(TrialId);", false);
                ExecuteCommand(@"CREATE INDEX TrialRawDataToTrialIndex ON TrialRawData(TrialId);", false);
                ExecuteCommand(@"CREATE INDEX AthleteAttributeToAthleteIndex ON AthleteAttributes(AthleteId);", false);

                // The order is required. The foreign key has to go before its column, and the
                // column before the ProtocolInstances table it pointed at, or the engine refuses
                // the drops.
                ExecuteCommand(@"ALTER TABLE Trials DROP CONSTRAINT FK_TrialProtocolInstance;", false);
                ExecuteCommand(@"ALTER TABLE Trials DROP COLUMN ProtocolInstanceId;", false);
                ExecuteCommand(@"DROP TABLE ProtocolInstances;", false);
                ExecuteCommand(@"DROP TABLE ProtocolTrialTypes;", false);
                ExecuteCommand(@"DROP TABLE ProtocolAthletes;", false);
                ExecuteCommand(@"DROP TABLE Protocols;", false);

                NativeSql.CreateVersion2Tables(ConnectionString);
                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 2", false);
                DB.SubmitChanges();
            }

            if (dbVersion < 6)
            {
                ExecuteCommand(@"DELETE FROM DatabaseVersion", false);
                DB.SubmitChanges();

                // The column is nullable, so existing jumps need no value.
                ExecuteCommand(@"ALTER TABLE Jumps ADD Comments nvarchar(4000) NULL", false);
                DB.SubmitChanges();

                // None of these foreign keys cascade. A jump, attribute type or attribute value
                // cannot be deleted while a JumpAttributes row still points at it.
                ExecuteCommand(@"CREATE TABLE JumpAttributes(Id UNIQUEIDENTIFIER NOT NULL,
                                                             JumpId UNIQUEIDENTIFIER NOT NULL,
                                                             AttributeTypeId UNIQUEIDENTIFIER NOT NULL,
                                                             AttributeValueId UNIQUEIDENTIFIER NOT NULL, 
                                    CONSTRAINT PK_JumpAttributes PRIMARY KEY (Id),
                                    CONSTRAINT FK_JumpAttributeJump FOREIGN KEY (JumpId) REFERENCES Jumps(Id),
                                    CONSTRAINT FK_JumpAttributeAttributeType FOREIGN KEY (AttributeTypeId) REFERENCES AttributeTypes(Id),
                                    CONSTRAINT FK_JumpAttributeAttributeValue FOREIGN KEY (AttributeValueId) REFERENCES AttributeValues(Id))", false);

                DB.SubmitChanges();

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 6", false);
                DB.SubmitChanges();
            }

            if (dbVersion < 7)
            {
                // DataSourceDescription is redefined as NOT NULL with a width of 500, which
                // version 33 later widens to 1000.
                ExecuteCommand(@"ALTER TABLE Jumps ALTER COLUMN DataSourceDescription nvarchar(500) NOT NULL", false);
                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 7", false);
                DB.SubmitChanges();
            }

            if (dbVersion < 8)
            {
                // Protocols is rebuilt with a new layout after version 2 dropped the old table.
                // Deleting a protocol cascades to its ProtocolAttributes, ProtocolJumps (and
                // through them ProtocolJumpAttributes) and AthleteProtocols.
                ExecuteCommand(@"CREATE TABLE [Protocols] (Id UNIQUEIDENTIFIER NOT NULL,
                                                            Name NVARCHAR(300) NOT NULL,
                                                            Comments NVARCHAR(4000) NULL,
                                    CONSTRAINT PK_Protocols PRIMARY KEY (Id))", false);

                // Deleting an AttributeValues row also cascades here, removing every protocol
                // attribute that uses it.
                ExecuteCommand(@"CREATE TABLE [ProtocolAttributes] (Id UNIQUEIDENTIFIER NOT NULL,
                                                                    ProtocolId UNIQUEIDENTIFIER NOT NULL,
                                                                    AttributeValueId UNIQUEIDENTIFIER NOT NULL,
                                    CONSTRAINT PK_ProtocolAttributes PRIMARY KEY (Id),
                                    CONSTRAINT FK_ProtocolAttributes_Protocol FOREIGN KEY (ProtocolId) REFERENCES Protocols(Id) ON DELETE CASCADE,
                                    CONSTRAINT FK_ProtocolAttributes_AttributeValue FOREIGN KEY (AttributeValueId) REFERENCES AttributeValues(Id) ON DELETE CASCADE)", false);

                ExecuteCommand(@"CREATE INDEX [IDX_ProtocolToProtocolAttribute] ON ProtocolAttributes(ProtocolId)", false);

                ExecuteCommand(@"CREATE TABLE [ProtocolJumps] (Id UNIQUEIDENTIFIER NOT NULL,
                                                                ProtocolId UNIQUEIDENTIFIER NOT NULL,
                                                                JumpOrder INT NOT NULL,
                                                                JumpType NVARCHAR(10) NOT NULL,
                                                                Comments NVARCHAR(4000) NULL,
                                    CONSTRAINT PK_ProtocolJumps PRIMARY KEY (Id),
                                    CONSTRAINT FK_ProtocolJumps_Protocol FOREIGN KEY (ProtocolId) REFERENCES Protocols(Id) ON DELETE CASCADE)", false);

                ExecuteCommand(@"CREATE TABLE [ProtocolJumpAttributes] (Id UNIQUEIDENTIFIER NOT NULL,
                                                                        ProtocolJumpId UNIQUEIDENTIFIER NOT NULL,
                                                                        AttributeValueId UNIQUEIDENTIFIER NOT NULL,
                                    CONSTRAINT PK_ProtocolJumpAttributes PRIMARY KEY (Id),
                                    CONSTRAINT FK_ProtocolJumpAttributes_ProtocolJump FOREIGN KEY (ProtocolJumpId) REFERENCES ProtocolJumps(Id) ON DELETE CASCADE,
                                    CONSTRAINT FK_ProtocolJumpAttributes_AttributeValue FOREIGN KEY (AttributeValueId) REFERENCES AttributeValues(Id) ON DELETE CASCADE)", false);

                ExecuteCommand(@"CREATE INDEX [IDX_ProtocolJumpToProtocolJumpAttribute] ON ProtocolJumpAttributes(ProtocolJumpId)", false);

                // A protocol applied to an athlete on a date. It is removed when either the
                // athlete or the protocol is deleted.
                ExecuteCommand(@"CREATE TABLE [AthleteProtocols] (Id UNIQUEIDENTIFIER NOT NULL,
                                                                    AthleteId UNIQUEIDENTIFIER NOT NULL,
                                                                    ProtocolId UNIQUEIDENTIFIER NOT NULL,
                                                                    ProtocolDate DATETIME NOT NULL,
                                                                    Comments NVARCHAR(4000) NULL,
                                                                    Status TINYINT NOT NULL,
                                    CONSTRAINT PK_AthleteProtocols PRIMARY KEY (Id),
                                    CONSTRAINT FK_AthleteProtocols_Athlete FOREIGN KEY (AthleteId) REFERENCES Athletes(Id) ON DELETE CASCADE,
                                    CONSTRAINT FK_AthleteProtocols_Protocol FOREIGN KEY (ProtocolId) REFERENCES Protocols(Id) ON DELETE CASCADE)", false);

                ExecuteCommand(@"CREATE INDEX [IDX_AthleteProtocolToAthlete] ON [AthleteProtocols](AthleteId)", false);

                // Both columns are nullable, so jumps that have no protocol still satisfy the
                // foreign keys added next. Only the AthleteProtocolId key cascades: removing an
                // athlete protocol, or an athlete or protocol that cascades to it, deletes its
                // jumps. A ProtocolJumps row cannot be deleted while jumps reference it.
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD AthleteProtocolId UNIQUEIDENTIFIER NULL", false);
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD ProtocolJumpId UNIQUEIDENTIFIER NULL", false);
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD CONSTRAINT FK_Jumps_AthleteProtocols FOREIGN KEY (AthleteProtocolId) REFERENCES AthleteProtocols(Id) ON DELETE CASCADE", false);
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD CONSTRAINT FK_Jumps_ProtocolJumps FOREIGN KEY (ProtocolJumpId) REFERENCES ProtocolJumps(Id)", false);
                ExecuteCommand(@"CREATE INDEX [IDX_JumpToAthleteProtocol] ON [Jumps](AthleteProtocolId)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 8", false);
            }

            if (dbVersion < 9)
            {
                // DataStatus is a single-row table keyed by Id 1. The row is inserted here with no
                // last jump.
                ExecuteCommand(@"CREATE TABLE [DataStatus] (Id INT PRIMARY KEY, LastJumpId UNIQUEIDENTIFIER NULL)", false);
                ExecuteCommand(@"INSERT INTO DataStatus(Id, LastJumpId) VALUES(1, NULL)", false);

                // TrialOrder is nullable, so existing trials keep no order.
                ExecuteCommand(@"ALTER TABLE Trials ADD TrialOrder INT NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 9", false);
            }

            if (dbVersion < 10)
            {
                // The athlete of the last jump is kept next to LastJumpId in the same single row.
                ExecuteCommand(@"ALTER TABLE [DataStatus] ADD LastJumpAthleteId UNIQUEIDENTIFIER NULL", false);
                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 10", false);
            }

            if (dbVersion < 11)
            {
                // DateOfAnalysis stays nullable here. Version 43 later fills any nulls from
                // DateOfRecording.
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD DateOfAnalysis DATETIME NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 11", false);
            }

            if (dbVersion < 12)
            {
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD AnalysisInfo NVARCHAR(255) NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 12", false);
            }

            // This block is guarded by GetDataUpdateEntitiesUpdateCount rather than a literal, yet
            // it writes 13 whatever that value is, and the check for 14 follows.
            if (dbVersion < GetDataUpdateEntitiesUpdateCount)
            {
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD JumpParam FLOAT NULL", false);
                ExecuteCommand(@"ALTER TABLE [TrialResults] ADD Repeat INT NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 13", false);
            }

            if (dbVersion < 14)
            {
                ExecuteCommand(@"ALTER TABLE [Athletes] ADD ExtId NVARCHAR(255) NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 14", false);
            }

            if (dbVersion < 15)
            {
                // Key is bracketed because KEY is a reserved word in SQL Server. The activation
                // rows are keyed by that text.
                ExecuteCommand(@"CREATE TABLE [Activations] ([Key] NVARCHAR(150) NOT NULL,
                                                                KeyDate DATETIME NOT NULL,
                                                                KeyInfo NVARCHAR(1000) NOT NULL,
                                                                CodeDate DATETIME NULL,
                                                                Code NVARCHAR(150) NULL,
                                    CONSTRAINT PK_Activations PRIMARY KEY ([Key]))", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 15", false);
            }

            if (dbVersion < 16)
            {
                // The counters are NOT NULL with DEFAULT(0), so the DataStatus row that already
                // exists gets 0. The dates stay null.
                ExecuteCommand(@"ALTER TABLE [DataStatus] ADD DateOfLastJumpUpdate DATETIME NULL", false);
                ExecuteCommand(@"ALTER TABLE [DataStatus] ADD LastJumpUpdate INT NOT NULL DEFAULT(0)", false);
                ExecuteCommand(@"ALTER TABLE [DataStatus] ADD DateOfAthleteUpdate DATETIME NULL", false);
                ExecuteCommand(@"ALTER TABLE [DataStatus] ADD AthleteUpdate INT NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 16", false);
            }

            if (dbVersion < 17)
            {
                // These follow the same date-and-counter pattern as version 16, for attributes.
                ExecuteCommand(@"ALTER TABLE [DataStatus] ADD DateOfAttributeUpdate DATETIME NULL", false);
                ExecuteCommand(@"ALTER TABLE [DataStatus] ADD AttributeUpdate INT NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 17", false);
            }

            // DataUpdate starts with Id alone as its primary key. Version 21 widens the key to
            // include TableType.
            if (dbVersion < INITIAL_CLIENT_VERSION)
            {
                // Initial version of the client release
                ExecuteCommand(@"CREATE TABLE [DataUpdate] (Id UNIQUEIDENTIFIER NOT NULL,
                                                               DateOfUpdate DATETIME NOT NULL,
                                                               ActionType TINYINT NOT NULL,
                                                               TableType TINYINT NOT NULL,
                                    CONSTRAINT PK_DataUpdate PRIMARY KEY (Id))", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 18", false);
            }

            if (dbVersion < 19)
            {
                // RemoteTag starts as a nullable integer. Version 24 replaces it with a text
                // column.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD Tag INT NOT NULL DEFAULT(0)", false);
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD RemoteTag INT NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 19", false);
            }

            if (dbVersion < 20)
            {
                // In SQL Server, DEFAULT(0) on a DATETIME gives existing rows the base date
                // 1900-01-01.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD DateOfCreation DATETIME NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 20", false);
            }

            if (dbVersion < 21)
            {
                // With the composite key, one Id may appear once per TableType. For example, Id X
                // may appear with TableType 1 and again with TableType 2, but not twice with
                // TableType 1.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] DROP CONSTRAINT PK_DataUpdate;", false);
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD CONSTRAINT PK_DataUpdate PRIMARY KEY(Id, TableType);", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 21", false);
            }

            if (dbVersion < 22)
            {
                // Existing attribute types get scope 1. Version 38 later moves types used on jumps
                // to the Test scope.
                ExecuteCommand(@"ALTER TABLE [AttributeTypes] ADD Scope TINYINT NOT NULL DEFAULT(1)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 22", false);
            }

            if (dbVersion < 23)
            {
                // EMPTY_ID is pasted into the SQL text, so its value has to form a valid SQL
                // literal. Existing rows take it as their RemoteId, and the index supports lookups
                // by RemoteId.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD RemoteId UNIQUEIDENTIFIER NOT NULL DEFAULT(" + EMPTY_ID + ")", false);
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD RemoteDate DATETIME NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"CREATE INDEX [IDX_DataUpdateRemoteId] ON [DataUpdate] (RemoteId);", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 23", false);
            }

            if (dbVersion < 24)
            {
                // To remove the old one, it must be dropped and added back
                ExecuteCommand(@"DELETE FROM DataUpdate WHERE RemoteTag IS NOT NULL;", false);
                // Rows that held an integer tag are deleted first. The rows that remain had no
                // tag, and each gets '' from the new NOT NULL default.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] DROP COLUMN [RemoteTag];", false);
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD [RemoteTag] NVARCHAR(64) NOT NULL DEFAULT('')", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 24", false);
            }

            if (dbVersion < 25)
            {
                // Existing rows get SyncType 1.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD [SyncType] TINYINT NOT NULL DEFAULT(1)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 25", false);
            }

            if (dbVersion < 26)
            {
                // Rows are keyed by Guid. The schema puts no unique constraint on KeyName.
                ExecuteCommand(@"CREATE TABLE [KeyValues] (Id UNIQUEIDENTIFIER NOT NULL,
                                                           KeyName NVARCHAR(150) NOT NULL,
                                                           ValueStr NVARCHAR(4000) NOT NULL,
                                                           KeyType TINYINT NOT NULL,
                                    CONSTRAINT PK_KeyValues PRIMARY KEY (Id))", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 26", false);
            }

            if (dbVersion < 27)
            {
                // The three text columns default to '', so existing rows need no values.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD [Name] NVARCHAR(300) NOT NULL DEFAULT('')", false);
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD [FullName] NVARCHAR(600) NOT NULL DEFAULT('')", false);
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD [CompareValue] NVARCHAR(1000) NOT NULL DEFAULT('')", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 27", false);
            }

            if (dbVersion < 28)
            {
                // Existing rows get EMPTY_ID as owner and OwnerTable 0.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD OwnerId UNIQUEIDENTIFIER NOT NULL DEFAULT(" + EMPTY_ID + ")", false);
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD OwnerTable TINYINT NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 28", false);
            }

            if (dbVersion < 29)
            {
                // Deleting an athlete sets AthleteId on its recordings back to the column default
                // instead of deleting them.
                ExecuteCommand(@"CREATE TABLE [Recordings] (Id UNIQUEIDENTIFIER NOT NULL,
                                                            AthleteId UNIQUEIDENTIFIER NOT NULL,
                                                            RecordedDate DATETIME NOT NULL,
                                                            RecordedOffset INT NOT NULL,
                                                            RecordedTimezone NVarChar(150) NULL,
                                                            RecordingInfo NVARCHAR(1000) NOT NULL,
                                                            DataSource NVARCHAR(1000) NOT NULL,
                                                            RecordingType TINYINT NOT NULL,
                                                            RecordingOutput TINYINT NOT NULL,
                                                            SamplingFrequency INT NOT NULL,
                                                            Duration FLOAT NOT NULL,
                                    CONSTRAINT PK_Recordings PRIMARY KEY (Id),
                                    CONSTRAINT FK_Recordings_Athlete FOREIGN KEY (AthleteId) REFERENCES Athletes(Id) ON DELETE SET DEFAULT)", false);

                // Temporarily add data distinguished by a known Guid so that we know where it came from
                ExecuteCommand(@"INSERT INTO Athletes(Id, Name) VALUES(" + EMPTY_ID + ",'')", false);
                // The placeholder athlete must exist before the placeholder recording that
                // references it. The recording must exist before the Jumps foreign key is added,
                // because every existing jump takes EMPTY_ID from the new column's default and so
                // points at this recording.
                ExecuteCommand(@"INSERT INTO Recordings(Id, AthleteId, RecordedDate, RecordedOffset, RecordedTimezone, RecordingInfo, DataSource, RecordingType, RecordingOutput, SamplingFrequency, Duration) VALUES(" + EMPTY_ID + "," + EMPTY_ID + ",'',0,'','','',0,0,0,0)", false);

                ExecuteCommand(@"ALTER TABLE [Jumps] ADD RecordingId UNIQUEIDENTIFIER NOT NULL DEFAULT(" + EMPTY_ID + ")", false);
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD CONSTRAINT FK_Jumps_Recording FOREIGN KEY (RecordingId) REFERENCES Recordings(Id)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 29", false);
            }

            if (dbVersion < 30)
            {
                // The existing rows are classified by TableType, and rows with ActionType 3 keep
                // 0. For example, TableType 5 with ActionType 1 becomes 3, TableType 6 becomes 2,
                // and TableType 7 stays 0.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD DataState TINYINT NOT NULL DEFAULT(0)", false);
                ExecuteCommand(@"UPDATE DataUpdate SET DataState = 1 WHERE DataState = 0 AND ActionType != 3 AND TableType IN (1,2,3,11)", false);
                ExecuteCommand(@"UPDATE DataUpdate SET DataState = 3 WHERE DataState = 0 AND ActionType != 3 AND TableType IN (4,5)", false);
                ExecuteCommand(@"UPDATE DataUpdate SET DataState = 2 WHERE DataState = 0 AND ActionType != 3 AND TableType IN (6)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 30", false);
            }

            if (dbVersion < 31)
            {
                ExecuteCommand(@"ALTER TABLE [Trials] ADD StartTime FLOAT NULL", false);
                ExecuteCommand(@"ALTER TABLE [Trials] ADD EndTime FLOAT NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 31", false);
            }

            if (dbVersion < 32)
            {
                // RecordingId is the primary key, so there is at most one raw data row per
                // recording. The foreign key does not cascade.
                ExecuteCommand(@"CREATE TABLE [RecordingRawData] (RecordingId UNIQUEIDENTIFIER NOT NULL,
                                                                  RawData IMAGE NULL,
                                    CONSTRAINT PK_RecordingRawData PRIMARY KEY (RecordingId),
                                    CONSTRAINT FK_RecordingRawData_Recording FOREIGN KEY (RecordingId) REFERENCES Recordings(Id))", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 32", false);
            }

            if (dbVersion < 33)
            {
                // These widen the jump text columns to 1000 characters.
                ExecuteCommand(@"ALTER TABLE Jumps ALTER COLUMN DataSourceDescription NVARCHAR(1000) NOT NULL", false);
                ExecuteCommand(@"ALTER TABLE Jumps ALTER COLUMN AnalysisInfo NVARCHAR(1000)", false);

                // For CE, undo the perverse mixing of creating index and unique constraint in the same table (inverse is also true)
                SetUniqueConstraint(false, "ResultNames,Name", true);

                // The index is looked up first, so DROP INDEX only runs when it is present.
                if (CheckIfIndexExists("ResultNameNameIndex"))
                {
                    ExecuteCommand(@"DROP INDEX ResultNames.ResultNameNameIndex", true);
                }

                // Name can only be widened once the unique constraint and index on it have been
                // removed above.
                ExecuteCommand(@"ALTER TABLE ResultNames ALTER COLUMN Name NVARCHAR(500) NOT NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 33", false);
            }

            if (dbVersion < 36)
            {
                // No block targets 34 or 35, so a database at either of those versions runs this
                // block. The remapping turns state 2 into 0 and state 3 into 12.
                ExecuteCommand(@"UPDATE DataUpdate SET DataState = 0 WHERE DataState = 2", false);
                ExecuteCommand(@"UPDATE DataUpdate SET DataState = 12 WHERE DataState = 3", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 36", false);
            }

            if (dbVersion < 37)
            {
                // Existing rows get UpdateOrder 0.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD UpdateOrder BIGINT NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 37", false);
            }

            if (dbVersion < 38)
            {
                // The row count returned by ExecuteCommand is kept. The subquery selects attribute
                // types used by both jumps and athletes. Every jump attribute of such a type is
                // deleted, and athlete attributes are left alone.
                int changes = ExecuteCommand(@"DELETE FROM JumpAttributes WHERE AttributeTypeId IN
                                                    (SELECT DISTINCT ja.AttributeTypeId FROM JumpAttributes AS ja JOIN AthleteAttributes AS aa ON ja.AttributeTypeId = aa.AttributeTypeId);", false);

                if (changes > 0 && updater != null)
                {
                    // The message is pluralised from the count: 1 gives "Removed 1 attribute", 4
                    // gives "Removed 4 attributes". Nothing is reported when no rows were deleted
                    // or no updater was given.
                    updater.Update(String.Format("Removed {0} attribute{1} from tests where the attribute is also used for athletes", changes, changes == 1 ? "" : "s"), ProgressState.Remove, ProgressLogged.Yes);
                }

                // After the delete above, any type still used on jumps is no longer used on
                // athletes, so only jump-only types get the Test scope. The byte cast writes the
                // enum's numeric value into the SQL text.
                ExecuteCommand(String.Format(@"UPDATE AttributeTypes SET Scope={0} WHERE Id IN (SELECT DISTINCT AttributeTypeId FROM JumpAttributes);", (Byte)AttributeScope.Test), false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 38", false);
            }

            if (dbVersion < UPGRADE_FLAG_VERSION)
            {
                // This block is guarded by UPGRADE_FLAG_VERSION and writes 39. Existing version
                // rows get flag 0.
                ExecuteCommand(@"ALTER TABLE [DatabaseVersion] ADD UpgradeFlag TINYINT NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 39", false);
            }

            if (dbVersion < 40)
            {
                // Existing attribute rows get CreateOrder 0.
                ExecuteCommand(@"ALTER TABLE [AthleteAttributes] ADD CreateOrder INT NOT NULL DEFAULT(0)", false);
                ExecuteCommand(@"ALTER TABLE [JumpAttributes] ADD CreateOrder INT NOT NULL DEFAULT(0)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET Version = 40", false);
            }

            if (dbVersion < 41)
            {
                // For CE, DatabaseVersion tables MUST have a primary key, otherwise DB.DatabaseVersions.FirstOrDefault() fails in very obtuse ways
                // but only if there's no row.  So drop the table and recreate it with a primary key.

                ExecuteCommand(@"DROP TABLE DatabaseVersion", false);
                // Dropping the table discards the old version row and its UpgradeFlag. The new
                // table names the column DbVersion, which is the column every later block updates
                // instead of Version.
                ExecuteCommand(@"CREATE TABLE [DatabaseVersion] (DbVersion INT PRIMARY KEY, UpgradeFlag TINYINT NOT NULL DEFAULT(0))", false);
                // The version row is inserted through the LINQ table and submitted, which relies
                // on the primary key just created. The table ends with one row holding 41.
                DB.DatabaseVersions.InsertOnSubmit(new DatabaseVersion() { DbVersion = 41 });
                DB.SubmitChanges();
            }

            if (dbVersion < 42)
            {
                // Gender has to be filled before IsFemale is dropped. The CASE sends 0 or NULL in
                // IsFemale to the ELSE branch, so those rows get 1.
                ExecuteCommand(@"ALTER TABLE [Athletes] ADD Gender TINYINT NOT NULL DEFAULT(0)", false);
                ExecuteCommand(@"UPDATE [Athletes] SET Gender=(CASE WHEN IsFemale=1 THEN 2 ELSE 1 END)", false); // 1 is Male, 2 is Female
                ExecuteCommand(@"ALTER TABLE [Athletes] DROP COLUMN [IsFemale]", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 42", false);
            }

            if (dbVersion < 43)
            {
                // All six columns are added in one statement. The offsets default to 0 and the
                // dates stay null until the updates below.
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD
                                       RecordedDate DATETIME NULL, RecordedOffset INT NOT NULL DEFAULT (0), RecordedTimezone NVarChar(150) NULL,
                                       Analysed DATETIME NULL, AnalysedOffset INT NOT NULL DEFAULT (0), AnalysedTimezone NVarChar(150) NULL", false);

                // Will be local, so just use the dateOfRecording and treat as if in the local time zone
                double minutesFromUTC = TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
                // BaseUtcOffset is the standard offset without daylight saving, so one offset
                // applies to every row. For example, an offset of +120 minutes makes RecordedDate
                // 120 minutes earlier than DateOfRecording and stores RecordedOffset 120.
                String timeZone = TimeZoneInfo.Local.StandardName;
                // Quotes are doubled so a name containing an apostrophe stays inside the SQL
                // string literal. A null name formats as empty text, which gives ''.
                String sqlTimeZone = timeZone == null ? null : timeZone.Replace("'", "''");
                ExecuteCommand(String.Format("UPDATE [Jumps] SET RecordedDate=DATEADD(minute,{0},DateOfRecording),RecordedOffset={1},RecordedTimezone='{2}'", -minutesFromUTC, minutesFromUTC, sqlTimeZone), false);

                // Ensure that the analysed date is not null
                ExecuteCommand(@"UPDATE [Jumps] SET DateOfAnalysis=DateOfRecording WHERE DateOfAnalysis IS NULL", false);
                // DateOfAnalysis is filled from DateOfRecording first, so Analysed is computed for
                // every jump using the same offset and zone as above.
                ExecuteCommand(String.Format("UPDATE [Jumps] SET Analysed=DATEADD(minute,{0},DateOfAnalysis),AnalysedOffset={1},AnalysedTimezone='{2}'", -minutesFromUTC, minutesFromUTC, sqlTimeZone), false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 43", false);
            }

            if (dbVersion < 44)
            {
                // Data is redefined as nullable text of up to 4000 characters.
                ExecuteCommand(@"ALTER TABLE [AthleteNotes] ALTER COLUMN Data NVarChar(4000) NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 44", false);
            }

            if (dbVersion < 45)
            {
                // Existing trials get HasTrialResults set to 1.
                ExecuteCommand(@"ALTER TABLE [Trials] ADD HasTrialResults BIT NOT NULL DEFAULT(1)", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 45", false);
            }

            // This check comes after the block for 45. A database at 46 skips every earlier block
            // and stops here with a DatabaseException, so none of the blocks from 47 on run. Lower
            // versions pass, because they are never equal to 46.
            if (46 == dbVersion)
            {
                // This version was never released and no software that reads it will be released.
                throw new DatabaseException(String.Format("Database version '{0}' is a dead-end, without the software being released", dbVersion), null);
            }

            if (dbVersion < 47)
            {
                // Existing athletes get empty given and family names from the defaults.
                ExecuteCommand(@"ALTER TABLE [Athletes] ADD [GivenName] NVARCHAR(300) NOT NULL DEFAULT('')", false);
                ExecuteCommand(@"ALTER TABLE [Athletes] ADD [FamilyName] NVARCHAR(300) NOT NULL DEFAULT('')", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 47", false);
            }

            if (dbVersion < 48)
            {
                // LegacyId is nullable, so existing rows keep no legacy id.
                ExecuteCommand(@"ALTER TABLE [DataUpdate] ADD LegacyId UNIQUEIDENTIFIER NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 48", false);
            }

            if (dbVersion < 49)
            {
                // ParamJson is nullable text of up to 4000 characters.
                ExecuteCommand(@"ALTER TABLE [Jumps] ADD ParamJson NVARCHAR(4000) NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 49", false);
            }

            // This block is guarded by VERSION but writes 50.
            if (dbVersion < VERSION)
            {
                // The column is nullable, so existing athletes have no recorded permission.
                ExecuteCommand(@"ALTER TABLE [Athletes] ADD PhotoAndVideoRecordingAllowed BIT NULL", false);

                ExecuteCommand(@"UPDATE DatabaseVersion SET DbVersion = 50", false);
            }
        }

        /// <summary>
        /// Remove any trials with no trial data
        /// </summary>
        /// <param name="updater">optional parameter for being updated of progress</param> 
        /// <returns>count removed</returns>
        private int _RemoveTrialsWithMissingData(IProgressUpdater updater)
        {
            // Trials missing a StartTime or an EndTime are deleted, and the count is returned. All
            // progress messages are skipped when updater is null.
            if (updater != null)
            {
                updater.Update("Checking for trials with no data");
            }

            // Have no start/end time data
            var trials = from t in DB.Trials
                         where t.StartTime == null || t.EndTime == null
                         select t;

            // The query runs when the loop enumerates it. Each match is only queued for deletion,
            // and a trial with just one of the two times missing still matches.
            int count = 0;
            foreach (var trial in trials)
            {
                DB.Trials.DeleteOnSubmit(trial);
                count++;
            }

            // When nothing matched, nothing is submitted and a progress value is reported instead.
            if (count == 0)
            {
                if (updater != null)
                {
                    updater.Value("No empty trials found", 1);
                }
            }
            else
            {
                // All queued deletions are submitted together under the Trial entity type.
                SubmitChanges(EntityTypeFlag.Trial, null);
                if (updater != null)
                {
                    // For example, 2 deletions produce "Removed 2 trials with no trial data", and
                    // 1 produces "Removed 1 trial with no trial data".
                    updater.Warning(String.Format("Removed {0} trial{1} with no trial data", count, count == 1 ? "" : "s"), 1);
                }
            }

            // The count is the number of trials queued for deletion and submitted, or 0 when none
            // matched.
            return count;
        }
    }
}
