/*
 * Runs the Database class end to end against a real database file. Each test calls Open to create
 * or reopen a file in a temporary folder. It then writes entities through the add, update and
 * delete methods and reads them back to check what was stored. Helpers build athletes, recordings
 * and jumps with trials and height results. AddJump stores a recording first, so the jump has a
 * recording id to link to. Every Database that Open hands out is kept in _open, so Dispose can
 * close them all before it deletes the folder. xUnit builds a new class instance per test, so each
 * test gets its own folder and file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Model;
using Xunit;

namespace ELTENOR.Data.Tests
{
    /// <summary>
    /// Each test works on a new database file in its own temporary folder.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in "N" format (32 hex digits, no dashes) names the folder, so repeated or
        /// parallel runs each get their own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ELTENOR.Data.Tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by Open. Dispose walks the list, so a test need not close what it opens.
        /// </summary>
        private readonly List<Database> _open = new List<Database>();
        /// <summary>
        /// A fixed UTC instant used as the recording time. Tests shift it with AddDays to put tests
        /// on separate days, which keeps from-date cut-offs in the leaderboard and history queries
        /// deterministic.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// The both-limb jump-height term. NewJump stores every trial height under it, and the
        /// leaderboard and history queries ask for it, so the writers and the readers must use this
        /// same term.
        /// </summary>
        private static readonly ResultTerm Height = Results.GetResultTerm(Result.JUMP_HEIGHT, ResultLimb.Both);

        public DatabaseTests()
        {
            // Invariant culture on the test thread, so number and date formatting done on it does
            // not follow the machine's locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Created up front so that Open has a folder to put the database file in.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Connections are closed first, because an open database file could keep the folder
            // from being deleted.
            _open.ForEach(d => d.Dispose());
            // Only IOException is swallowed, so a leftover temporary folder does not fail a test.
            // Any other exception still escapes.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// The same path on every call within one instance, so a second Open reopens the file the
        /// first one created.
        /// </summary>
        private string FilePath => Path.Combine(_folder, "test" + Database.DATABASE_FILE_EXTN);

        /// <summary>
        /// The database is added to _open before EnsureDatabase runs. If EnsureDatabase throws, as
        /// it does with create false and no file yet, the instance is still disposed at the end of
        /// the test.
        /// </summary>
        private Database Open(bool create = true, EntitySourceType source = EntitySourceType.Local)
        {
            var settings = new DatabaseSettings();
            settings.SetLocalDatabase(FilePath);
            var db = new Database(source) { Settings = settings };
            _open.Add(db);
            db.EnsureDatabase(null, create, false);
            return db;
        }

        /// <summary>
        /// Built with Guid.Empty. The athlete test shows that AddAthlete returns the new id and
        /// also writes it into the passed object.
        /// </summary>
        private static Athlete NewAthlete(string given, string family = "Test") => new Athlete(Guid.Empty) { GivenName = given, FamilyName = family };

        /// <summary>
        /// The recording is linked to the athlete by id alone. It records 1000 Hz, 2.5 s and data
        /// source "plate", and is stored with its members. The returned id is what NewJump links
        /// the jump to.
        /// </summary>
        private Guid AddRecording(Database db, Guid athleteId, DateTime recorded)
        {
            var recording = new Recording(Guid.Empty) { Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, athleteId), SamplingFrequency = 1000, Duration = 2.5, DataSource = "plate" };
            recording.SetRecorded(new DateTimeOffset(recorded), "UTC");
            return db.AddRecording(recording, EntityPart.Members);
        }

        /// <summary>
        /// Builds a CMJ at weight 80 with one both-limb trial per height. Trial i spans i to i +
        /// 0.5 s and holds a single height result at i + 0.2 s, so the trials never overlap. For
        /// example, heights 30.5 and 32 give trials over [0, 0.5] and [1, 1.5], with results at 0.2
        /// and 1.2.
        /// </summary>
        private static Jump NewJump(Guid athleteId, Guid recordingId, DateTime recorded, params double[] heights)
        {
            var jump = new Jump(Guid.Empty) { JumpTypeId = "CMJ", Weight = 80 };
            jump.Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, athleteId);
            jump.Recording = EntityLink<Recording>.FromId(EntityType.Recording, recordingId);
            jump.Metadata.SetRecorded(new DateTimeOffset(recorded), "UTC");
            jump.Metadata.SamplingFrequency = 1000;
            var jumpLink = EntityLink<Jump>.FromId(EntityType.Test, jump.Id);
            for (var i = 0; i < heights.Length; i++)
            {
                var trial = new Trial(jumpLink, Guid.NewGuid()) { Limb = ResultLimb.Both, StartTime = i, EndTime = i + 0.5 };
                // Each trial gets its own result container, built from the jump's metadata and
                // type and keyed to the trial id.
                trial.ResultContainer = new EvaluationResultContainer(jump.Metadata, jump.JumpType, ResultLimb.Both, trial.Id);
                trial.ResultContainer.AddResult(new EvaluationResult(Height, heights[i], i + 0.2));
                jump.AddTrial(trial);
            }
            return jump;
        }

        /// <summary>
        /// Stores a new recording on the same day, then the jump pointing at it, and returns the
        /// jump's id.
        /// </summary>
        private Guid AddJump(Database db, Guid athleteId, DateTime recorded, params double[] heights)
            => db.AddJump(NewJump(athleteId, AddRecording(db, athleteId, recorded), recorded, heights));

        [Fact]
        public void EnsureDatabase_CreatesChecksAndReopensWithData()
        {
            // The file does not exist yet in this instance's new folder, so opening without create
            // must throw.
            Assert.Throws<DatabaseException>(() => Open(create: false));

            var db = Open();
            Assert.True(db.CheckDatabase());
            Assert.Equal(Database.VERSION, db.GetDatabaseVersion());
            var id = db.AddAthlete(NewAthlete("Ann"));
            // Closed here so that the reopen below has to read the athlete back from the file.
            db.Dispose();

            var reopened = Open(create: false);
            Assert.Equal(DatabaseAvailabilityState.Opened, reopened.AvailabilityState);
            Assert.Equal("Ann", reopened.GetAthleteById(id).GivenName);
            Assert.Single(reopened.GetAthletes());
        }

        [Fact]
        public void Athletes_AddUpdateGetAndDelete()
        {
            var db = Open();
            // A blank given name is rejected with ArgumentException before anything is stored.
            Assert.Throws<ArgumentException>(() => db.AddAthlete(NewAthlete(" ")));

            // The injury name and the attribute type and value are stored first, because the
            // athlete refers to them.
            db.AddInjuryName("Ankle sprain");
            var injury = db.InjuryNames.Single();
            var typeId = db.AddAttributeType(new AttributeType(Guid.Empty, AttributeScope.Athlete, "Squad"));
            var valueId = db.AddAttributeValue(new AttributeValue(Guid.Empty, typeId, "Seniors"));

            var athlete = NewAthlete("Ann", "Lee");
            athlete.Notes = "Left handed";
            athlete.HeightInCM = 170;
            // Written as Model.Attribute because a bare Attribute would be ambiguous with
            // System.Attribute, since System is imported.
            athlete.Attributes.Add(new Model.Attribute(db.GetAttributeType(typeId), db.GetAttributeValue(valueId)));
            athlete.Injuries.Add(new AthleteInjury { DateOfOccurence = Day, InjuryName = injury });
            var id = db.AddAthlete(athlete);
            Assert.Equal(id, athlete.Id);

            var read = db.GetAthleteById(id);
            Assert.Equal(("Ann", "Lee", 170d), (read.GivenName, read.FamilyName, read.HeightInCM.Value));
            Assert.Equal("Left handed", read.Notes);
            Assert.Equal(valueId, read.Attributes.Single().ValueId);
            Assert.Equal("Ankle sprain", read.Injuries.Single().InjuryName.Name);
            Assert.Equal(id, db.GetAthleteByName(read.Name).Id);

            read.GivenName = "Anne";
            // Clearing the attributes and updating removes them from storage. The injuries are
            // left untouched, so one injury remains after the update.
            read.Attributes.Clear();
            db.UpdateAthlete(id, read);
            var updated = db.GetAthleteById(id);
            Assert.Equal("Anne", updated.GivenName);
            Assert.Empty(updated.Attributes);
            Assert.Single(updated.Injuries);

            db.DeleteAthlete(id, updated);
            Assert.Null(db.GetAthleteById(id));
            Assert.Empty(db.GetAthletes());
        }

        [Fact]
        public void AttributeTypesAndValues_AreUniqueByNameAndDeletedTogether()
        {
            var db = Open();
            var typeId = db.AddAttributeType(new AttributeType(Guid.Empty, AttributeScope.Test, "Surface"));
            // Type names clash within a scope after trimming and ignoring case, so " surface " is
            // refused under Test. The same name under the Athlete scope is accepted on the next
            // line.
            Assert.Throws<DatabaseException>(() => db.AddAttributeType(new AttributeType(Guid.Empty, AttributeScope.Test, " surface ")));
            db.AddAttributeType(new AttributeType(Guid.Empty, AttributeScope.Athlete, "Surface"));

            var grass = db.AddAttributeValue(new AttributeValue(Guid.Empty, typeId, "Grass"));
            db.AddAttributeValue(new AttributeValue(Guid.Empty, typeId, "Track"));
            // Value names are unique per type regardless of case. A value whose type id does not
            // exist is refused.
            Assert.Throws<DatabaseException>(() => db.AddAttributeValue(new AttributeValue(Guid.Empty, typeId, "GRASS")));
            Assert.Throws<DatabaseException>(() => db.AddAttributeValue(new AttributeValue(Guid.Empty, Guid.NewGuid(), "Sand")));

            db.UpdateAttributeValue(grass, new AttributeValue(grass, typeId, "Turf"));
            Assert.Equal(typeId, db.GetAttributeTypeIdByName(AttributeScope.Test, "Surface"));
            Assert.Equal(grass, db.GetAttributeValueIdByName(typeId, "Turf"));
            // Sorted before comparing, because the test does not rely on the order
            // GetAttributeValues returns.
            Assert.Equal(new[] { "Track", "Turf" }, db.GetAttributeValues(typeId).Select(v => v.Name).OrderBy(n => n));

            // Deleting the type also deletes its values. Only the Athlete-scope "Surface" type
            // remains.
            db.DeleteAttributeType(typeId, db.GetAttributeType(typeId));
            Assert.Null(db.GetAttributeType(typeId, false));
            Assert.Empty(db.GetAttributeValues(typeId));
            Assert.Single(db.AttributeTypes);
        }

        [Fact]
        public void Jumps_AddUpdateGetAndCountWithTrialsAndResults()
        {
            var db = Open();
            var athleteId = db.AddAthlete(NewAthlete("Ann"));
            // Database.AddJump refuses a jump whose recording id is Guid.Empty.
            Assert.Throws<DatabaseException>(() => db.AddJump(NewJump(athleteId, Guid.Empty, Day, 30)));

            var jumpId = AddJump(db, athleteId, Day, 30.5, 32);
            var jump = db.GetJumpById(jumpId, true, true, EntityLinkRequest.Id);
            Assert.Equal(("CMJ", 80d, athleteId), (jump.JumpTypeId, jump.Weight, jump.AthleteId));
            Assert.Equal(new[] { 30.5, 32 }, jump.Trials.Select(t => t.ResultContainer.Results.Single().ResultValue));
            // Counts jumps by athlete, day and jump type id. The same day with "SJ" matches
            // nothing.
            Assert.Equal(1, db.CountMatchingJumps(athleteId, Day, "CMJ"));
            Assert.Equal(0, db.CountMatchingJumps(athleteId, Day, "SJ"));

            jump.Weight = 82;
            // Removing the first trial and updating with Embedded replaces the stored trials,
            // leaving only the trial with height 32.
            jump.Trials.RemoveAt(0);
            db.UpdateJump(jumpId, jump, EntityPart.Members | EntityPart.Embedded);
            var updated = db.GetJumpById(jumpId, true, true, EntityLinkRequest.Id);
            Assert.Equal(82d, updated.Weight);
            Assert.Equal(32d, updated.Trials.Single().ResultContainer.Results.Single().ResultValue);

            var recordingId = AddRecording(db, athleteId, Day.AddDays(1));
            // AddJumps takes jump and sync pairs, here with no sync, and returns the new ids in
            // input order.
            var more = db.AddJumps(new List<Tuple<Jump, ISync>> { Tuple.Create(NewJump(athleteId, recordingId, Day.AddDays(1), 28), (ISync)null) });
            // Both sides are sorted, because GetJumps' order is not asserted.
            Assert.Equal(new[] { jumpId, more[0] }.OrderBy(g => g), db.GetJumps(new List<Guid> { athleteId }, EntityLinkRequest.Id).Select(j => j.Id).OrderBy(g => g));

            db.DeleteJump(jumpId, updated);
            Assert.Null(db.GetJumpById(jumpId, false, false, EntityLinkRequest.Id));
        }

        [Fact]
        public void DataPointStore_PacksAndUnpacksPointsWithGaps()
        {
            // Times 0, 0.001 and 0.005 skip samples at a 1 kHz rate, so the packed form must carry
            // the gap and the unequal force values exactly.
            var points = new List<DataPoint> { new DataPoint(0, 1.5, 2), new DataPoint(0.001, 1.25, 2.5), new DataPoint(0.005, 3, 4) };
            var unpacked = DataPointStore.DecompressPoints(DataPointStore.CompressPoints(points));
            Assert.Equal(points.Select(p => (p.Time, p.ZLeft, p.ZRight)), unpacked.Select(p => (p.Time, p.ZLeft, p.ZRight)));

            // a clock slightly off 1 kHz: every time comes back as stored, to the microsecond
            var offClock = Enumerable.Range(0, 10).Select(i => new DataPoint(i * 0.0010004, 1, 1)).ToList();
            // The expected times are rounded to 6 decimals, so times come back at microsecond
            // resolution. For example, i = 9 is stored as 0.0090036 and read back as 0.009004.
            Assert.Equal(offClock.Select(p => Math.Round(p.Time, 6)), DataPointStore.DecompressPoints(DataPointStore.CompressPoints(offClock)).Select(p => p.Time));
        }

        [Fact]
        public void RecordingsAndAthletePhotoMedia()
        {
            var db = Open();
            var athleteId = db.AddAthlete(NewAthlete("Ann"));
            var recordingId = AddRecording(db, athleteId, Day);
            var recording = db.GetRecordingById(recordingId, false, EntityLinkRequest.Id, out var warning);
            Assert.Null(warning);
            Assert.Equal((athleteId, 1000, 2.5, "plate"), (recording.AthleteId, recording.SamplingFrequency, recording.Duration, recording.DataSource));

            // Arbitrary bytes, checked to come back byte for byte.
            var photo = new byte[] { 137, 80, 78, 71, 1, 2, 3 };
            var media = new AthleteMedia(Guid.Empty) { Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, athleteId), IsPhoto = true, Content = photo };
            var mediaId = db.AddAthletePhotoMedia(media);
            // Adding the same media object a second time throws DatabaseException.
            Assert.Throws<DatabaseException>(() => db.AddAthletePhotoMedia(media));
            var read = db.GetAthleteMediaById(mediaId, true, EntityLinkRequest.Id);
            Assert.Equal(photo, read.Content);
            Assert.Equal(athleteId, read.AthleteId);

            db.DeleteAthletePhotoMedia(mediaId, read);
            Assert.Null(db.GetAthleteMediaById(mediaId, true, EntityLinkRequest.Id));
            // The media is deleted before the recording. Both reads return null after their
            // deletes.
            db.DeleteRecording(recordingId, recording);
            Assert.Null(db.GetRecordingById(recordingId, false, EntityLinkRequest.Id, out _));
        }

        [Fact]
        public void ProtocolsInjuriesTokensAndActivations_AreStoredAndRead()
        {
            var db = Open();
            var protocol = new Protocol { Name = "Preseason", Comments = "two tests" };
            protocol.AddProtocolJump(new ProtocolJump(Guid.NewGuid(), "CMJ"));
            protocol.AddProtocolJump(new ProtocolJump(Guid.NewGuid(), "SJ"));
            db.AddProtocol(protocol);
            // Protocol jumps come back in the order they were added.
            Assert.Equal(new[] { "CMJ", "SJ" }, db.GetProtocol(protocol.DatabaseId).ProtocolJumps.Select(j => j.JumpTypeId));
            var athlete = db.GetAthleteById(db.AddAthlete(NewAthlete("Ann")));
            var athleteProtocol = new Model.AthleteProtocol(athlete, db.GetProtocol(protocol.DatabaseId));
            db.AddAthleteProtocol(athleteProtocol);
            Assert.Equal(athleteProtocol.DatabaseId, db.GetAthleteProtocols(athlete.Id).Single().DatabaseId);

            db.AddInjuryName("Knee");
            var injury = db.InjuryNames.Single();
            injury.Name = "Knee strain";
            // The name is edited on the object taken from InjuryNames and written back with
            // UpdateInjury.
            db.UpdateInjury(injury);
            Assert.Equal("Knee strain", db.InjuryNames.Single().Name);
            db.DeleteInjury(injury);
            Assert.Empty(db.InjuryNames);

            var holder = new TokenHolder();
            holder.AddToken(Token.FromString("CoreStored", "one"));
            var tokensId = db.AddTokens(new Tokens { Name = "cloud", Holder = holder });
            // The same holder gets a second token. UpdateTokens stores the full set, so both names
            // are read back, sorted for comparison.
            holder.AddToken(Token.FromString("CoreSync", "two"));
            db.UpdateTokens(tokensId, new Tokens { Name = "cloud", Holder = holder });
            Assert.Equal(new[] { "CoreStored", "CoreSync" }, db.GetTokensByName("cloud").Single().Holder.Names.OrderBy(n => n));
            db.DeleteTokens(tokensId, null);
            Assert.Null(db.GetTokensById(tokensId));

            db.SetActivation(new Activation("KEY-1", Day, "plate 7", null, null));
            // A second SetActivation for the same key leaves one activation. The stored key info
            // stays "plate 7" while the code becomes "CODE".
            db.SetActivation(new Activation("KEY-1", Day.AddDays(1), "other", Day, "CODE"));
            var activation = db.GetActivations().Single();
            Assert.Equal(("plate 7", "CODE"), (activation.KeyInfo, activation.Code));
        }

        [Fact]
        public void DataUpdateLog_RecordsChangesSyncAndVisibility()
        {
            var db = Open();
            var firstId = db.AddAthlete(NewAthlete("Ann"));
            // The change order after the first athlete. The incremental query from it returns only
            // the later change, the second athlete.
            var order = db.LastDataUpdateOrder;
            var secondId = db.AddAthlete(NewAthlete("Bob"));

            var all = db.GetDataUpdates(DatabaseEntityQueryInput.BuildAll(EntityTypeFlag.Athlete)).ToList();
            // Both athletes appear as Created updates, in the order they were added.
            Assert.Equal(new[] { firstId, secondId }, all.Select(u => u.Id));
            Assert.All(all, u => Assert.Equal(UpdateType.Created, u.Update));
            Assert.Equal(secondId, db.GetDataUpdates(DatabaseEntityQueryInput.BuildIncremental(order, EntityTypeFlag.Athlete)).Single().Id);

            var remote = EntityId.FromValue(EntityType.Athlete, Guid.NewGuid());
            // With the same sync, SetDataUpdateSync returns false for a Created update and true
            // for a Sync update. Afterwards the stored update holds the remote id.
            Assert.False(db.SetDataUpdateSync(UpdateType.Created, EntityType.Athlete, firstId, Sync.Build(SyncType.Download, remote, null, Day)));
            Assert.True(db.SetDataUpdateSync(UpdateType.Sync, EntityType.Athlete, firstId, Sync.Build(SyncType.Download, remote, null, Day)));
            Assert.Equal(remote.Id, db.GetDataUpdate(EntityType.Athlete, firstId).Sync.EntityId.Id);
            // A second athlete cannot be added with a sync whose remote id is already linked.
            Assert.Throws<DatabaseException>(() => db.AddAthlete(NewAthlete("Ann"), Sync.Build(SyncType.Download, remote, null, Day)));

            // Hiding marks the update Hidden. After the delete the update is Removed, and showing
            // it then returns false.
            Assert.True(db.SetDataUpdateShowHide(false, EntityType.Athlete, secondId, null));
            Assert.Equal(UpdateType.Hidden, db.GetDataUpdate(EntityType.Athlete, secondId).Update);
            db.DeleteAthlete(secondId, db.GetAthleteById(secondId));
            Assert.False(db.SetDataUpdateShowHide(true, EntityType.Athlete, secondId, null));
            Assert.Equal(UpdateType.Removed, db.GetDataUpdate(EntityType.Athlete, secondId).Update);
            var input = DatabaseEntityQueryInput.BuildAll(EntityTypeFlag.Athlete);
            // One removed and one live athlete: the removed count is 1 and the entity count is 1.
            // GetDataUpdateEntities lists both, with the removed one last as a placeholder.
            Assert.Equal(1, db.GetDataUpdateEntityRemovedCount(input));
            Assert.Equal(1, db.GetDataUpdateEntityCount(input));
            var entities = db.GetDataUpdateEntities(input);
            Assert.Equal(2, entities.Count);
            Assert.All(entities, e => Assert.Equal(EntityType.Athlete, e.Entity));
            Assert.IsType<EntityPlaceholder>(entities.Last());
        }

        [Fact]
        public void LeaderboardAndHistory_RankAthletesAndListTheirTests()
        {
            var db = Open();
            var ann = db.AddAthlete(NewAthlete("Ann"));
            var bob = db.AddAthlete(NewAthlete("Bob"));
            var cat = db.AddAthlete(NewAthlete("Cat"));
            AddJump(db, ann, Day, 30, 35);
            AddJump(db, ann, Day.AddDays(2), 31);
            AddJump(db, bob, Day, 40);
            AddJump(db, cat, Day.AddDays(1), 35);
            var cmj = JumpTypeFactory.CreateJumpType("CMJ");

            // Each athlete scores their best CMJ height: Ann 35 (from 30, 35 and 31), Bob 40, Cat
            // 35. Positions are 1, 2, 2, so Ann and Cat share second place and the next position
            // would be skipped. Their order is not asserted, so it is sorted. A from-date one day
            // early includes every test.
            var board = db.GetLeaderboard(cmj, Height, null, 10, Day.AddDays(-1));
            Assert.Equal(bob, board[0].AthleteId);
            Assert.Equal(new[] { ann, cat }.OrderBy(g => g), board.Skip(1).Select(e => e.AthleteId).OrderBy(g => g));
            Assert.Equal(new[] { 1, 2, 2 }, board.Select(e => e.Position));
            Assert.Equal(new[] { 40d, 35, 35 }, board.Select(e => e.Score.ResultValue));
            // A limit of 1 returns only the leader. A from-date after every test returns nothing.
            Assert.Equal(new[] { bob }, db.GetLeaderboard(cmj, Height, null, 1, Day.AddDays(-1)).Select(e => e.AthleteId));
            Assert.Empty(db.GetLeaderboard(cmj, Height, null, 10, Day.AddDays(3)));

            // Ann's tests: the first entry has 1 trial averaging 31, the later-day test; the
            // second has 2 trials averaging (30 + 35) / 2 = 32.5. From Day + 1, only the later
            // test remains.
            var history = db.GetAthleteHistoryResults(ann, cmj, Height, 0, Day.AddDays(-1), null, null, null, null);
            Assert.Equal(new[] { 1, 2 }, history.Select(h => h.TrialCount));
            Assert.Equal(new[] { 31d, 32.5 }, history.Select(h => h.AverageResult));
            Assert.Single(db.GetAthleteHistoryResults(ann, cmj, Height, 0, Day.AddDays(1), null, null, null, null));
        }

        [Fact]
        public async Task DatabaseShim_WorksThroughIDataShim()
        {
            // Opened as an Import source and wrapped by the shim, which is disposed before the
            // database is checked.
            var db = Open(source: EntitySourceType.Import);
            using (IDataShim shim = new DatabaseShim(db))
            {
                var athleteId = await shim.AddAthleteAsync(NewAthlete("Ann"));
                // The name looked up is given name and family name joined by a space: "Ann" +
                // "Test".
                Assert.Equal(athleteId, (await shim.GetAthleteByNameAsync("Ann Test")).Id);
                var typeId = await shim.AddAttributeTypeAsync(new AttributeType(Guid.Empty, AttributeScope.Test, "Shoes"));
                Assert.Equal(typeId, await shim.GetAttributeTypeIdByNameAsync(AttributeScope.Test, "Shoes"));

                // Unlike Database.AddJump in the jump test, the shim accepts a jump whose
                // recording id is Guid.Empty.
                var jumpId = await shim.AddJumpAsync(NewJump(athleteId, Guid.Empty, Day, 33));
                Assert.Equal(1, await shim.CountMatchingJumpsAsync(athleteId, Day, "CMJ"));
                Assert.Equal(33d, (await shim.GetJumpWithResultsAsync(jumpId)).Trials.Single().ResultContainer.Results.Single().ResultValue);
                await Assert.ThrowsAsync<NotImplementedException>(() => shim.CountMaxTrialsInJumpsAsync(new List<Guid> { jumpId }));
            }
            // The database is still valid after the shim is disposed.
            Assert.True(db.CheckDatabase());
        }
    }
}
