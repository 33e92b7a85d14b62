/*
 * Runs the web client against StandInCloudServer, which the fixture starts once for the class and
 * disposes afterwards. CreateAsync builds a client for a customer cloud location with the server's
 * address and credentials, and requires Initialise and IsAvailable to succeed. ConnectAsync adds
 * login and team selection, and the entity tests start from it. ActAsync sends its actions as one
 * transfer batch, and Action attaches an optional tag that the server checks before applying the
 * action. The tests cover login, create, update, query, incremental sync, removal, a stale tag
 * within a batch, media upload and activation refusal.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CloudServer;
using ELTENOR.Client;
using ELTENOR.Model;
using LorreTra.ApiServices;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using Xunit;

namespace ELTENOR.WebClient.Tests
{
    public sealed class CloudServerFixture : IDisposable
    {
        /// <summary>
        /// The server lives as long as the fixture, across every test of the class.
        /// </summary>
        public StandInCloudServer Server { get; } = new StandInCloudServer();
        public CloudServerFixture()
        {
            Server.Start();
            // As 008 and 009 register it at start-up.
            ClientProviderRegister.RegisterWebClient(typeof(WebClient));
        }
        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// The web client over a customer cloud location pointed at the stand-in cloud server, created
    /// and driven as ClientService does (ClientProviderRegister.CreateClient, Initialise,
    /// IsAvailable, Login, teams).
    /// </summary>
    public class WebClientTests : IClassFixture<CloudServerFixture>
    {
        private readonly StandInCloudServer _server;

        public WebClientTests(CloudServerFixture fixture) => _server = fixture.Server;

        /// <summary>
        /// The password argument replaces the server's password only for the refusal test.
        /// ThrowIfError turns a failed Initialise or IsAvailable into an exception, so a test stops
        /// at the first step that fails.
        /// </summary>
        private async Task<IClientProvider> CreateAsync(string password = null)
        {
            var location = new ClientLocation { Type = ClientLocationType.CustomerWebService, Server = _server.BaseUri, User = _server.User, Pwd = password ?? _server.Password };
            var settings = new NonPersistentSettings();
            // The server's ConfigUri is the one setting the client is given, stored under
            // ApiConfigService.CONFIG_URI_SETTING.
            settings.SetSettingValue(ApiConfigService.CONFIG_URI_SETTING, _server.ConfigUri);
            var provider = await ClientProviderRegister.CreateClient(location, new ClientConfig(), settings);
            (await provider.Initialise(EntitySourceType.Master, null)).ThrowIfError();
            (await provider.IsAvailable(null)).ThrowIfError();
            return provider;
        }

        private async Task<IClientProvider> ConnectAsync()
        {
            var provider = await CreateAsync();
            (await provider.Login(null)).ThrowIfError();
            // InitUserTeamsAsync returns the user's team, and it is selected straight away.
            await provider.SelectTeamAsync(await provider.InitUserTeamsAsync(provider.Location), null);
            return provider;
        }

        private static async Task<ClientTransferResult> ActAsync(IClientProvider provider, params ClientActionInput[] actions)
        {
            // All the actions go into one Master transfer, so the server answers them as one batch
            // with one overall result.
            var input = new ClientTransferInput(EntitySourceType.Master);
            foreach (var action in actions)
                input.Add(action);
            return await provider.Actions(null, input);
        }

        /// <summary>
        /// Without a tag, no sync record is sent, as for a creation. With a tag, a Change sync
        /// carries it for the server to check. Only the core parts of the entity are sent.
        /// </summary>
        private static ClientActionInput Action(UpdateType update, IEntity value, Tag tag = null)
            => new ClientActionInput(value.EntityId, update, value, tag == null ? null : Sync.Build(SyncType.Change, value.EntityId, tag, DateTime.UtcNow), EntityParts.Core);

        [Fact]
        public async Task SetupLoginAndTeamSelect_WrongPasswordRefused()
        {
            using (var provider = await CreateAsync())
            {
                var login = await provider.Login(null);
                Assert.True(login.IsOk, login.Message);
                // Login yields the server's user id and a token, and team selection then sets the
                // location's team.
                Assert.Equal(_server.UserId, login.Value.userId);
                Assert.NotNull(login.Value.token);

                var team = await provider.InitUserTeamsAsync(provider.Location);
                Assert.Equal(_server.TeamId, team.Id);
                var select = await provider.SelectTeamAsync(team, null);
                Assert.Equal(_server.UserId, select.User.Id);
                Assert.Equal(_server.TeamName, provider.Location.Team.Name);
            }

            // A client with a wrong password still initialises; only Login fails, and the server's
            // error code appears in its message.
            using (var refused = await CreateAsync("not-the-password"))
            {
                var login = await refused.Login(null);
                Assert.True(login.IsError);
                Assert.Contains("invalid_username_or_password", login.Message);
            }
        }

        [Fact]
        public async Task ActionsQueryAndSync_AthleteTestAndRecording()
        {
            using (var provider = await ConnectAsync())
            {
                var all = EntityTypeFlags.CoreData | EntityTypeFlags.TestData;
                // The full load runs first so that its tokens can drive the incremental update
                // below.
                var load = await provider.Load(null, ClientSyncInput.BuildAll(all));
                Assert.True(load.Result.IsOk, load.Result.Message);

                // Created with ids from the server; the test links the saved recording.
                var athlete = (ClientAthlete)(await ActAsync(provider, Action(UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Web", FamilyName = "Client" }))).FirstAction.Value;
                var recording = new Recording(Guid.NewGuid()) { Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, athlete.Id) };
                recording.SetRecordedUtc(DateTime.UtcNow);
                recording.File = RecordingFile.CreateTempFileFromData(new byte[] { 1, 2, 3, 4 }, false);
                // The recording is saved with its file data, and the jump links to the saved id.
                var saved = (Recording)(await ActAsync(provider, Action(UpdateType.Created, recording))).FirstAction.Value;
                var test = (ClientJump)(await ActAsync(provider, Action(UpdateType.Created, new ClientJump(Guid.NewGuid()) { JumpTypeId = "CMJ", Notes = "first", Recording = EntityLink<Recording>.FromId(EntityType.Recording, saved.Id) }))).FirstAction.Value;

                // The update carries the tag from creation, which is still current at this point.
                var modified = await ActAsync(provider, Action(UpdateType.Updated, new ClientJump(test.Id) { JumpTypeId = "CMJ", Notes = "second", Recording = EntityLink<Recording>.FromId(EntityType.Recording, saved.Id) }, test.Info.Tag));
                Assert.Equal(UpdateType.Updated, modified.FirstAction.Update);

                var byId = await provider.Query(null, ClientQueryInput.Build(test.EntityId, false, false, false));
                Assert.Equal("second", ((ClientJump)byId.Single.Value).Notes);
                // With the first flag true, the query returns the recording's file bytes, 1 to 4.
                var withData = await provider.Query(null, ClientQueryInput.Build(saved.EntityId, true, false, false));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, ((Recording)withData.Single.Value).File.GetBytes());
                var athletes = await provider.Query(null, ClientQueryInput.Build(EntityType.Athlete));
                Assert.Contains(athletes.Tx.Actions, a => a.Id == athlete.Id);

                // Built from the load tokens, the update returns the changes made since then,
                // which include the jump.
                var update = await provider.Update(null, ClientSyncInput.BuildIncremental(load.Tokens, all));
                Assert.True(update.Result.IsOk, update.Result.Message);
                Assert.Contains(update.Actions, a => a.Id == test.Id);

                // A stale tag is refused and reported by id; the other action of the batch goes through.
                var stale = await ActAsync(provider, Action(UpdateType.Removed, test, test.Info.Tag), Action(UpdateType.Updated, new ClientAthlete(athlete.Id) { GivenName = "Web", FamilyName = "Renamed" }, athlete.Info.Tag));
                // test.Info.Tag predates the update above, so the removal is stale. The message
                // counts one failed and one successful action.
                Assert.True(stale.Result.IsError);
                Assert.Equal("Failed to perform 1 action, 1 successful", stale.Result.Message);
                Assert.Equal(new[] { test.EntityId }, stale.PreconditionFailedIds);

                // byId was queried after the update, so its tag is current and the removal goes
                // through; a later query by id fails.
                var current = byId.Single;
                Assert.True((await ActAsync(provider, Action(UpdateType.Removed, current.Value, current.Tag))).Result.IsOk);
                Assert.True((await provider.Query(null, ClientQueryInput.Build(test.EntityId, false, false, false))).Result.IsError);
            }
        }

        [Fact]
        public async Task Actions_TwoModifiesOfOneAthleteInOneBatch()
        {
            using (var provider = await ConnectAsync())
            {
                var athlete = (await ActAsync(provider, Action(UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Twice", FamilyName = "Client" }))).FirstAction.Value;

                // The second action takes the tag the first one returned.
                var both = await ActAsync(provider, Action(UpdateType.Updated, new ClientAthlete(athlete.Id) { GivenName = "Twice", FamilyName = "First" }, athlete.Info.Tag), Action(UpdateType.Updated, new ClientAthlete(athlete.Id) { GivenName = "Twice", FamilyName = "Second" }, athlete.Info.Tag));
                // Both actions pass the creation tag; the batch succeeds, and the later action
                // decides the stored name.
                Assert.True(both.Result.IsOk, both.Result.Message);
                Assert.Equal("Second", ((ClientAthlete)(await provider.Query(null, ClientQueryInput.Build(athlete.EntityId, false, false, false))).Single.Value).FamilyName);
            }
        }

        [Fact]
        public async Task MediaUpload_ThroughOnlineStorage()
        {
            using (var provider = await ConnectAsync())
            {
                var athlete = (await ActAsync(provider, Action(UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Media", FamilyName = "Athlete" }))).FirstAction.Value;
                var recording = new Recording(Guid.NewGuid()) { Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, athlete.Id) };
                recording.SetRecordedUtc(DateTime.UtcNow);
                var saved = (await ActAsync(provider, Action(UpdateType.Created, recording))).FirstAction.Value;

                // Media goes through the online part of the client, whose storage must be
                // initialised first.
                var online = provider.GetOnline();
                (await online.InitialiseStorage(null)).ThrowIfError();
                var file = Path.GetTempFileName();
                // 3000 bytes count through 0 to 255 in turn and are compared byte for byte with
                // what the server received.
                File.WriteAllBytes(file, Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
                var item = await online.MediaUploaderService.AddAsync(MediaClass.SessionVideo, file, saved.Id, athlete.Id, 0.5, 2.0, "video");
                Assert.True(await online.MediaUploaderService.UploadAsync(item), item.ErrorMessage);
                Assert.Equal(File.ReadAllBytes(file), _server.GetUploadedContent(item.MediaId));
                File.Delete(file);
            }
        }

        [Fact]
        public async Task Activation_CloudFeatureRefusedWithoutItsFlag()
        {
            using (var provider = await CreateAsync())
            {
                // The client has not logged in here, and the refusal comes back as an error result
                // rather than an exception.
                var result = await provider.TestActivationAsync(new ActivationUpdate(true, true, 100, 0x0fff, "key", null, null));
                Assert.True(result.IsError);
                Assert.Contains("not included with your current LorreTra licence", result.Message);
            }
        }
    }
}
