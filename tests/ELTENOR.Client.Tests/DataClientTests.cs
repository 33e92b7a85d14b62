/*
 * Drives the data client end to end against real database files in a temporary folder for each
 * test, building every provider through ClientProviderRegister after the constructor registers the
 * DataClient type. Helpers open a location and initialise it with a fresh cancellor, send entities
 * as actions in one bulk-merge transfer, and build jumps with a height result for each trial, so
 * history, results and leaderboard queries have data. Every provider opened is kept, so Dispose
 * can close it before files are deleted. Offline copies are recorded separately so Dispose can
 * remove them and their recording stores. The tests cover the ClientService connect path, loading
 * attributes into a ClientCache, record actions, incremental updates from sync tokens, queries,
 * read-only copies, and offline file choice and login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Data;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using Xunit;

namespace ELTENOR.Client.Tests
{
    // 016's DataClient, registered as 008/009 register it (RegisterDataClient) and created for a
    // location by ClientProviderRegister, as ClientService creates its providers.
    public class DataClientTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance for each test, so every test gets its own folder and never
        /// shares a database file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "DataClientTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every provider a test opens, disposed first in Dispose so their databases are closed
        /// before their files are deleted.
        /// </summary>
        private readonly List<IDisposable> _open = new List<IDisposable>();
        /// <summary>
        /// ActualPath of each offline database opened, deleted one by one because they lie outside
        /// _folder.
        /// </summary>
        private readonly List<string> _offlineFiles = new List<string>();
        /// <summary>
        /// Fixed UTC base time for recorded tests. The history queries below start one day before
        /// it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4, 10, 0, 0, DateTimeKind.Utc);

        private class Config : IClientConfig { public bool IsIgnoreDropped => false; }

        /// <summary>
        /// Runs every queued or invoked action at once on the calling thread and treats every
        /// thread as the dispatcher thread, so ClientService's work has finished when its awaited
        /// call returns.
        /// </summary>
        private class InlineDispatcher : IDispatcherService, IActionQueue
        {
            public IActionQueue Queue => this;
            public bool IsDispatcherThread() => true;
            public void Add(Action action) => action();
            public void AddRange(IEnumerable<Action> actions) { foreach (var a in actions) a(); }
            public void BeginInvoke(Action action, string callerMethod = null) => action();
            public void BeginInvokeRange(IEnumerable<Action> actions, string callerMethod = null) => AddRange(actions);
            public void TestInvoke(Action action, string callerMethod = null) => action();
        }

        public DataClientTests()
        {
            Directory.CreateDirectory(_folder);
            // Done in the constructor, so it happens before any CreateClient call in a test.
            ClientProviderRegister.RegisterDataClient(typeof(ELTENOR.DataClient.DataClient));
        }

        public void Dispose()
        {
            _open.ForEach(d => d.Dispose());
            // Offline copies live in the program's database folder; each test uses its own user.
            foreach (var file in _offlineFiles.Distinct())
            {
                File.Delete(file);
                // Each offline database may have a RecordingStore subfolder named after the file
                // without its extension, and that folder is removed with the file.
                var store = Path.Combine(Path.GetDirectoryName(file), "RecordingStore", Path.GetFileNameWithoutExtension(file));
                if (Directory.Exists(store)) Directory.Delete(store, true);
            }
            // An IOException is swallowed, so a folder that is still busy does not fail a test
            // whose asserts have already run.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private string FilePath(string name = "data") => Path.Combine(_folder, name + Database.DATABASE_FILE_EXTN);

        /// <summary>
        /// Creates the provider, tracks it for Dispose, gives it a new cancellor and initialises it
        /// for the source type. ok is the expected success of that step and is asserted. The
        /// provider is returned even when failure was expected.
        /// </summary>
        private async Task<IClientProvider> Open(ClientLocation location, EntitySourceType source = EntitySourceType.Local, bool ok = true)
        {
            var provider = await ClientProviderRegister.CreateClient(location, new Config(), null);
            _open.Add(provider);
            provider.Cancel = new Cancellor(new CancellationTokenSource());
            var result = await provider.Initialise(source, null);
            Assert.Equal(ok, !result.IsError);
            return provider;
        }

        private Task<IClientProvider> OpenFile(string name = "data", ClientLocationType type = ClientLocationType.UserDatabaseFile, EntitySourceType source = EntitySourceType.Local, bool ok = true)
            => Open(new ClientLocation { Type = type, FilePath = FilePath(name) }, source, ok);

        /// <summary>
        /// Sends all the actions in one transfer with bulk merge on, for the provider's own source
        /// type, and returns the result unchecked, so callers assert errors themselves.
        /// </summary>
        private static async Task<ClientTransferResult> Act(IClientProvider provider, params ClientActionInput[] actions)
        {
            var input = new ClientTransferInput(provider.SourceType) { IsBulkMergeEnabled = true };
            foreach (var action in actions)
                input.Add(action);
            return await provider.Actions(null, input);
        }

        /// <summary>
        /// The action takes its id from the entity, with no further data.
        /// </summary>
        private static ClientActionInput Input<T>(UpdateType update, T entity) where T : IEntity
            => new ClientActionInput(entity.EntityId, update, entity, null);

        private static Athlete NewAthlete(string given) => new Athlete(Guid.NewGuid()) { GivenName = given, FamilyName = "Test" };

        /// <summary>
        /// Builds a CMJ test at weight 80, linked by id to the athlete and recording, with one
        /// trial for each height. Trial i runs from i to i + 0.5 and holds its height at time i +
        /// 0.2. For example, heights 30 and 35 give trials at 0 to 0.5 and 1 to 1.5.
        /// </summary>
        private static Jump NewJump(Guid athleteId, Guid recordingId, DateTime recorded, params double[] heights)
        {
            var jump = new Jump(Guid.NewGuid()) { JumpTypeId = "CMJ", Weight = 80 };
            jump.Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, athleteId);
            jump.Recording = EntityLink<Recording>.FromId(EntityType.Recording, recordingId);
            jump.Metadata.SetRecorded(new DateTimeOffset(recorded), "UTC");
            jump.Metadata.SamplingFrequency = 1000;
            var jumpLink = EntityLink<Jump>.FromId(EntityType.Test, jump.Id);
            for (var i = 0; i < heights.Length; i++)
            {
                var trial = new Trial(jumpLink, Guid.NewGuid()) { Limb = ResultLimb.Both, StartTime = i, EndTime = i + 0.5 };
                // Each trial's result container is built from the jump metadata set above, for
                // both limbs and the trial's id.
                trial.ResultContainer = new EvaluationResultContainer(jump.Metadata, jump.JumpType, ResultLimb.Both, trial.Id);
                trial.ResultContainer.AddResult(new EvaluationResult(Height, heights[i], i + 0.2));
                jump.AddTrial(trial);
            }
            return jump;
        }

        // An athlete's test as the client saves it: the recording, then the test with its trials.
        private static async Task<Guid> SaveTest(IClientProvider provider, Guid athleteId, DateTime recorded, params double[] heights)
        {
            // The recording and the jump share the same recorded time and go in one transfer. Any
            // error there fails the calling test, and only the jump id comes back, for queries by
            // id.
            var recording = new Recording(Guid.NewGuid()) { Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, athleteId), SamplingFrequency = 1000, Duration = 2.5, DataSource = "plate" };
            recording.SetRecorded(new DateTimeOffset(recorded), "UTC");
            var jump = NewJump(athleteId, recording.Id, recorded, heights);
            Assert.False((await Act(provider, Input(UpdateType.Created, recording), Input(UpdateType.Created, jump))).Result.IsError);
            return jump.Id;
        }

        /// <summary>
        /// Wraps the tokens in a Tokens entity named Source with a new id. The queries by the name
        /// Source look these up, and the offline tests store team, user and password tokens this
        /// way.
        /// </summary>
        private static ClientActionInput SourceTokens(params Token[] tokens)
        {
            var holder = new TokenHolder();
            foreach (var token in tokens)
                holder.AddToken(token);
            var source = new Tokens { Name = "Source", Holder = holder };
            return new ClientActionInput(EntityId.FromValue(EntityType.Tokens, Guid.NewGuid()), UpdateType.Created, source, null);
        }

        /// <summary>
        /// Jump height for both limbs: the result each trial holds and the result the results and
        /// leaderboard queries use.
        /// </summary>
        private static readonly ResultTerm Height = Results.GetResultTerm(Result.JUMP_HEIGHT, ResultLimb.Both);

        // The local copy of a cloud location, set up as ClientService sets it up: the offline
        // helper picks the file for the online location, then the database is opened.
        private async Task<IClientProvider> OpenOffline(ClientLocation online, string pwd = "secret")
        {
            // An OfflineLogin location with the cloud user and the given password, so a test can
            // log in with a wrong one.
            var provider = await ClientProviderRegister.CreateClient(new ClientLocation { Type = ClientLocationType.OfflineLogin, User = online.User, Pwd = pwd }, new Config(), null);
            _open.Add(provider);
            provider.Cancel = new Cancellor(new CancellationTokenSource());
            // The offline helper runs before Initialise because it picks the file that Initialise
            // then opens.
            Assert.False((await provider.GetOffline().InitialiseOffline(online, true, null)).IsError);
            Assert.False((await provider.Initialise(EntitySourceType.Offline, null)).IsError);
            _offlineFiles.Add(provider.Location.ActualPath);
            return provider;
        }

        /// <summary>
        /// A web-service location with password secret. The offline tests vary only the user id and
        /// team id.
        /// </summary>
        private static ClientLocation Cloud(string user, Guid? userId = null, Guid? teamId = null)
            => new ClientLocation { Type = ClientLocationType.WebService, User = user, Pwd = "secret", UserId = userId, TeamId = teamId };

        [Fact]
        public async Task ClientService_ConnectingToANewLocalFile_CreatesIt_ThenStopsAtTheLicenceCheck()
        {
            var location = new ClientLocation { Type = ClientLocationType.UserDatabaseFile, FilePath = FilePath() };
            using (var service = new ClientService(new ClientSharedSettings(), new InlineDispatcher()))
            {
                // The state stops at LicenceRequired, yet the file already exists, so the location
                // was opened and the file created before the licence check.
                await service.ChangeLocation(location, true);
                Assert.Equal(ClientStateEnum.LicenceRequired, service.ServiceState);
                Assert.True(File.Exists(FilePath()));
            }
        }

        // Test attribute types and values saved to a local database, loaded into the client's
        // cache as ClientService loads it, are found for the Test scope (008's AttributesService).
        [Fact]
        public async Task TestAttributesSavedLocally_LoadBackForTheTestScope()
        {
            var provider = await OpenFile();
            var type = new AttributeType(Guid.NewGuid(), AttributeScope.Test, "Surface");
            await Act(provider, Input(UpdateType.Created, type), Input(UpdateType.Created, new AttributeValue(Guid.NewGuid(), type, "Grass")));
            // A local cache fed the loaded core-data actions, processed as a Load.
            var cache = new ClientCache(EntitySourceType.Local, null, null, null);
            cache.ProcessActions((await provider.Load(null, ClientSyncInput.BuildAll(EntityTypeFlags.CoreData))).Actions, null, ClientProcessType.Load);

            Assert.Equal("Surface", cache.GetVisibleAttributeTypesByScope(AttributeScope.Test, false).Single().Name);
            // Scope None finds nothing, so types are filtered by their scope, not just listed.
            Assert.Empty(cache.GetVisibleAttributeTypesByScope(AttributeScope.None, false));
            Assert.Equal(AttributeScope.Test, cache.GetVisibleAttributeValues().Single().TypeScope);
        }

        [Fact]
        public async Task LoadDatabaseFile_IsNotCreated()
        {
            // ok is false because initialising a LoadDatabaseFile location with no file reports an
            // error. The next line checks that no file was made.
            await OpenFile("missing", ClientLocationType.LoadDatabaseFile, ok: false);
            Assert.False(File.Exists(FilePath("missing")));
        }

        [Fact]
        public async Task Actions_CreateModifyHideDeleteAndBulkMerge()
        {
            var provider = await OpenFile();
            var ann = NewAthlete("Ann");
            Assert.Equal(UpdateType.Created, (await Act(provider, Input(UpdateType.Created, ann))).FirstAction.Update);
            ann.GivenName = "Anne";
            var modified = (await Act(provider, Input(UpdateType.Modified, ann))).FirstAction;
            // The returned name joins given and family names, so Anne and Test give Anne Test.
            Assert.Equal((UpdateType.Modified, "Anne Test"), (modified.Update, modified.Value.Name));
            Assert.Equal(UpdateType.Hidden, (await Act(provider, Input(UpdateType.Hidden, ann))).FirstAction.Update);
            Assert.Equal(UpdateType.Unhidden, (await Act(provider, Input(UpdateType.Unhidden, ann))).FirstAction.Update);

            // Several merges in a row go to the database as one bulk add.
            var bulk = new[] { NewAthlete("Bob"), NewAthlete("Cat"), NewAthlete("Dan") };
            // Three Updated actions for records never stored are merged in as creations, so
            // CreatedCount is 3.
            var merged = await Act(provider, bulk.Select(a => Input(UpdateType.Updated, a)).ToArray());
            Assert.Equal(3, merged.CreatedCount);

            // A record removed before is removed again without an error; one never stored is an error.
            var removed = await Act(provider, Input(UpdateType.Removed, bulk[0]), Input(UpdateType.Removed, bulk[0]));
            Assert.False(removed.Result.IsError);
            Assert.All(removed.Actions, a => Assert.Equal(UpdateType.Removed, a.Update));
            Assert.True((await Act(provider, Input(UpdateType.Removed, NewAthlete("Nobody")))).Result.IsError);
            // Hiding a removed record is also an error.
            Assert.True((await Act(provider, Input(UpdateType.Hidden, bulk[0]))).Result.IsError);

            // Removed records are filtered out. Bob was removed, so Anne, Cat and Dan remain,
            // sorted by name so the load order does not matter.
            var load = await provider.Load(null, ClientSyncInput.BuildAll(EntityTypeFlag.Athlete, isFilterRemoved: true));
            Assert.Equal(new[] { "Anne Test", "Cat Test", "Dan Test" }, load.Actions.Select(a => a.Value.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task LoadThenUpdate_ReturnsOnlyWhatChangedAfterTheTokens()
        {
            var provider = await OpenFile(source: EntitySourceType.Master);
            await Act(provider, Input(UpdateType.Created, NewAthlete("Ann")));
            var load = await provider.Load(null, ClientSyncInput.BuildAll(EntityTypeFlags.CoreData));
            Assert.Single(load.Actions);
            Assert.NotNull(load.Tokens?.CoreStored);
            Assert.NotNull(load.PermissionUpdates);

            // The tokens from the first Load mark the point after Ann, so an update from them is
            // empty until Bob is added and then holds only Bob.
            Assert.Empty((await provider.Update(null, ClientSyncInput.BuildIncremental(load.Tokens, EntityTypeFlags.CoreData))).Actions);
            await Act(provider, Input(UpdateType.Created, NewAthlete("Bob")));
            var update = await provider.Update(null, ClientSyncInput.BuildIncremental(load.Tokens, EntityTypeFlags.CoreData));
            Assert.Equal("Bob Test", update.Actions.Single().Value.Name);
        }

        [Fact]
        public async Task Query_ByNameTypeIdHistoryResultsAndLeaderboard()
        {
            var provider = await OpenFile();
            var ann = NewAthlete("Ann");
            var bob = NewAthlete("Bob");
            await Act(provider, Input(UpdateType.Created, ann), Input(UpdateType.Created, bob), SourceTokens(Token.FromString("AName", "GivenFamily")));
            // Ann gets two tests: trials of 30 and 35 on Day, and one of 31 two days later. Bob
            // gets one trial of 40 on Day.
            var first = await SaveTest(provider, ann.Id, Day, 30, 35);
            await SaveTest(provider, ann.Id, Day.AddDays(2), 31);
            await SaveTest(provider, bob.Id, Day, 40);
            var cmj = JumpTypeFactory.CreateJumpType("CMJ");

            var byName = await provider.Query(null, ClientQueryInput.Build(EntityType.Tokens, "Source"));
            Assert.Equal("GivenFamily", ((Tokens)byName.Single.Value).Holder.GetToken("AName").String);
            // Without a name, every Tokens entity is found, and there is just one.
            Assert.Single((await provider.Query(null, ClientQueryInput.Build(EntityType.Tokens))).Tx.Actions);
            // The query by the first test's id returns its two trials as embedded actions.
            var byId = await provider.Query(null, ClientQueryInput.Build(EntityId.FromValue(EntityType.Test, first), true, false, true));
            Assert.Equal(2, byId.Single.EmbeddedActions.Count());

            // From one day before Day, all three CMJ tests are in the history: Ann's two and Bob's
            // one.
            var history = await provider.Query(null, ClientQueryInput.BuildHistory(EntityType.Test, cmj, 10, Day.AddDays(-1), null, null));
            Assert.Equal(3, history.EntityIds.Count);
            var results = await provider.Query(null, ClientQueryInput.BuildHistoryResults(EntityId.FromValue(EntityType.Athlete, ann.Id), cmj, Height, 0, Day.AddDays(-1), null, null, null, null));
            // One average per test: (30 + 35) / 2 = 32.5 for Ann's first and 31 for her second.
            // They are sorted so the order of return is not tested.
            Assert.Equal(new[] { 32.5, 31 }, results.HistoryResults.Select(h => h.AverageResult).OrderByDescending(v => v));
            var board = await provider.Query(null, ClientQueryInput.BuildLeaderboard(cmj, Height, null, 10, Day.AddDays(-1), null));
            // Bob's 40 is above any of Ann's heights, so Bob ranks first.
            Assert.Equal(new[] { bob.Id, ann.Id }, board.Leaderboard.Select(e => e.AthleteId));

            // A results query needs an athlete; a name query only serves tokens.
            Assert.True((await provider.Query(null, ClientQueryInput.BuildHistoryResults(null, cmj, Height, 0, Day, null, null, null, null))).Result.IsError);
            Assert.True((await provider.Query(null, ClientQueryInput.Build(EntityType.Athlete, "Ann Test"))).Result.IsError);
        }

        [Fact]
        public async Task ReadOnlyLocation_WorksOnACopy_ThatIsErasedOnClose()
        {
            var writer = await OpenFile();
            await Act(writer, Input(UpdateType.Created, NewAthlete("Ann")));
            // Disposed so the database is closed before its bytes are read and the file is opened
            // again.
            writer.Dispose();
            var before = File.ReadAllBytes(FilePath());

            // The Import source works on a copy at another path, not on the file itself.
            var reader = await OpenFile(source: EntitySourceType.Import);
            var copy = reader.Location.ActualPath;
            Assert.NotEqual(FilePath(), copy);
            Assert.True(File.Exists(copy));
            Assert.Single((await reader.Load(null, ClientSyncInput.BuildAll(EntityTypeFlag.Athlete))).Actions);
            // Writes to the read-only copy are refused.
            Assert.True((await Act(reader, Input(UpdateType.Created, NewAthlete("Bob")))).Result.IsError);

            await reader.Close(null);
            Assert.False(File.Exists(copy));
            // The source file is byte for byte unchanged after the copy was used and erased.
            Assert.Equal(before, File.ReadAllBytes(FilePath()));
        }

        [Fact]
        public async Task Offline_TheStoredFileIsChosenByItsTeamAndUserTokens()
        {
            // A user name unique to this run, so its offline file is new and shared with no other
            // run.
            string user = "u" + Guid.NewGuid().ToString("N");
            Guid userId = Guid.NewGuid(), teamId = Guid.NewGuid();
            var first = await OpenOffline(Cloud(user));
            // As the client stores them before it knows the user id: the team and the hashed login.
            await Act(first, SourceTokens(Token.FromGuid("TeamId", teamId), Token.FromString("User", StringUtils.Hash(user, "{USER_SALT_1}", "{USER_SALT_2}"))));
            string file = first.Location.ActualPath;
            first.Dispose();

            // Once the user id and team id are known, the same file is found through its stored
            // team token and hashed user token. A different team id gives another file.
            Assert.Equal(file, (await OpenOffline(Cloud(user, userId, teamId))).Location.ActualPath);
            Assert.NotEqual(file, (await OpenOffline(Cloud(user, userId, Guid.NewGuid()))).Location.ActualPath);
        }

        [Fact]
        public async Task OfflineLogin_ChecksTheStoredCredentials()
        {
            var cloud = Cloud("u" + Guid.NewGuid().ToString("N"));
            var provider = await OpenOffline(cloud);
            // With no user or password hash stored yet, login fails.
            Assert.True((await provider.Login(null)).IsError);
            await Act(provider, SourceTokens(Token.FromString("User", StringUtils.Hash(cloud.User, "{USER_SALT_1}", "{USER_SALT_2}")),
                Token.FromString("Hash", StringUtils.Hash("secret", "{PWD_SALT_1}", "{PWD_SALT_2}"))));
            // With the hashed user and password tokens stored, the same credentials now log in.
            Assert.False((await provider.Login(null)).IsError);
            provider.Dispose();

            // A new provider for the same user finds the stored hash, which the password wrong
            // does not match.
            var login = await (await OpenOffline(cloud, "wrong")).Login(null);
            Assert.Equal("Incorrect credentials", login.Exception?.Message);
        }
    }
}
