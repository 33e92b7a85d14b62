/*
 * Integration tests for the cloud API client, run against a StandInCloudServer that is started
 * once for the test class and shared by its tests. Cloud wires one client from the server's
 * address, user and password. It builds the config service, authentication, state and connection
 * service, and every other service is then created from its State, Factory and Runner. Most tests
 * sign in, create their records through ActAsync and read them back through the same services.
 * Together they cover login and token refresh, region config and teams, full and incremental sync,
 * ETag-guarded edits, id strategies, app data and settings, a test query and media upload.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CloudServer;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.Sample;
using LorreTra.ApiServices;
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ApiServices.Services;
using LorreTra.ApiServices.Strategy;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Services;
using Xunit;
using AttributeType = ELTENOR.Model.AttributeType;
using AttributeValue = ELTENOR.Model.AttributeValue;
using Recording = ELTENOR.Model.Recording;
using RecordingMedia = ELTENOR.Model.RecordingMedia;

namespace LorreTra.ApiServices.Tests
{
    /// <summary>
    /// Used through IClassFixture, so one started server serves every test in CloudApiTests and is
    /// disposed after the last one; records left by one test stay on the server for the others.
    /// </summary>
    public sealed class CloudServerFixture : IDisposable
    {
        public StandInCloudServer Server { get; } = new StandInCloudServer();
        public CloudServerFixture() => Server.Start();
        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// A customer cloud location pointed at the stand-in server, joined as the web client (025)
    /// joins 001's parts.
    /// </summary>
    internal class Cloud
    {
        /// <summary>
        /// Fields are public so tests can inspect the auth context, config, state and location
        /// after a call.
        /// </summary>
        public ClientLocation Location = new ClientLocation();
        public NonPersistentSettings Settings = new NonPersistentSettings();
        public ApiConfigService Config;
        public ApiClientFactory Factory = new ApiClientFactory(AppInfo.Info);
        public ApiAuthenticationContext AuthContext = new ApiAuthenticationContext();
        public ApiAuthentication Auth;
        public ApiState State;
        public ApiRequestRunner Runner = new ApiRequestRunner();
        public IConnectionApiService Connection;

        public Cloud(StandInCloudServer server, string password = null)
        {
            Location.Type = ClientLocationType.CustomerWebService;
            Location.Server = server.BaseUri;
            Location.User = server.User;
            // A given password replaces the server's own, which is how the wrong-password case is
            // built.
            Location.Pwd = password ?? server.Password;
            // The config URI must be in Settings before ApiConfigService is constructed from them.
            Settings.SetSettingValue(ApiConfigService.CONFIG_URI_SETTING, server.ConfigUri);
            Config = new ApiConfigService(Settings, ClientLocationType.CustomerWebService);
            var identity = new LorreTraClientLocationIdentityFactory(Location);
            // Construction order matters: identity and credentials feed Auth, Auth and AuthContext
            // feed State, and State feeds the connection service.
            Auth = new ApiAuthentication(AuthContext, identity, Factory, new ApiCredentials { User = Location.User, Pwd = Location.Pwd }, new LoginTokenEndpointCache(Factory));
            State = new ApiState(Auth, AuthContext, identity, new LorreTraClientLocation(Location, Config), new ClientConfig());
            Connection = new ConnectionApiServiceFactory().Create(State, Factory, Runner);
            // The connection service is initialised before any request is created; Api() does the
            // same for each API service it builds.
            Connection.Initialise();
        }

        public Task<ClientResult<LorreTra.ClientModel.Requests.NoResult>> LoginAsync() => Connection.CreateLoginRequest(true).ExecuteAsync();

        public ILorreTraApiService Api(IApiCreateIdStrategy strategy = null)
        {
            // With no strategy given, ids for created records follow ApiCreateIdStrategies.Server.
            // Each call builds a fresh service over the same State, so the sign-in is shared.
            var api = new LorreTraApiServiceFactory(new ExtractETagService(), strategy ?? ApiCreateIdStrategies.Server).Create(State, Factory, Runner);
            api.Initialise();
            return api;
        }

        public static async Task<Cloud> SignedInAsync(StandInCloudServer server)
        {
            var cloud = new Cloud(server);
            (await cloud.LoginAsync()).ThrowIfError();
            return cloud;
        }
    }

    public class CloudApiTests : IClassFixture<CloudServerFixture>
    {
        private readonly StandInCloudServer _server;

        public CloudApiTests(CloudServerFixture fixture) => _server = fixture.Server;

        private static async Task<ClientActionResult> ActAsync(ILorreTraApiService api, UpdateType update, IEntity value, Tag tag = null)
        {
            // Without a tag the action carries no sync info, as when creating. Updates and
            // removals pass the record's current tag as a Change sync stamped with the current UTC
            // time.
            var sync = tag == null ? null : Sync.Build(SyncType.Change, value.EntityId, tag, DateTime.UtcNow);
            // Only the Core part of the entity is sent.
            var result = await api.CreateActionRequest(new ClientActionInput(value.EntityId, update, value, sync, EntityParts.Core)).ExecuteAsync();
            result.ThrowIfError();
            // Hands back the action result: Value is the record as the server returned it, and Tag
            // its new ETag, which the next update or removal must pass.
            return result.Value;
        }

        [Fact]
        public async Task SignIn_RefreshesAndRefusesWrongPassword()
        {
            var cloud = new Cloud(_server);
            var login = await cloud.LoginAsync();
            Assert.True(login.IsOk, login.Message);
            Assert.Equal(_server.UserId, cloud.AuthContext.UserId);
            Assert.True(cloud.AuthContext.IsAuthenticated);

            // A check within the token's lifetime keeps it; a token the server no longer takes
            // is renewed through the refresh grant and the request sent again.
            var access = cloud.AuthContext.AccessToken;
            var refresh = cloud.AuthContext.RefreshToken;
            // A login check while the token is still accepted is expected to keep the same access
            // token.
            await cloud.Auth.CheckLoginAsync(true, null);
            Assert.Equal(access, cloud.AuthContext.AccessToken);
            // After the server revokes access tokens, the next data request still succeeds and
            // both tokens change, showing that a refresh took place and the request was retried.
            _server.RevokeAccessTokens();
            Assert.True((await cloud.Api().CreateGetAthletesRequest().ExecuteAsync()).IsOk);
            Assert.NotEqual(access, cloud.AuthContext.AccessToken);
            Assert.NotEqual(refresh, cloud.AuthContext.RefreshToken);

            var wrong = new Cloud(_server, "not-the-password");
            var refused = await wrong.LoginAsync();
            Assert.True(refused.IsError);
            // A refused login is expected to leave the authentication marked as failed and the
            // context unauthenticated.
            Assert.True(wrong.Auth.IsLoginFailed);
            Assert.False(wrong.AuthContext.IsAuthenticated);
            // Without a token no data request is made.
            Assert.True((await wrong.Api().CreateGetAthletesRequest().ExecuteAsync()).IsDropped);
        }

        [Fact]
        public async Task RegionConfigAndTeams()
        {
            var cloud = await Cloud.SignedInAsync(_server);
            // Region config is only available after it has been fetched; an unknown code such as
            // "XX" yields null.
            await cloud.Config.EnsureConfigAsync(ClientLocationType.CustomerWebService);
            var region = cloud.Config.GetConfigForRegion(_server.RegionCode, ClientLocationType.CustomerWebService);
            Assert.Equal(_server.BaseUri, region.LorreTraDataServerBaseAddress);
            Assert.Null(cloud.Config.GetConfigForRegion("XX", ClientLocationType.CustomerWebService));

            using (var teams = new TeamService(cloud.Config, cloud.State, cloud.Factory, cloud.Runner))
            {
                // Teams are initialised from the location. Selecting one then stores its id in
                // State and its name in the location, and the selection returns the signed-in
                // user.
                var team = await teams.InitUserTeamsAsync(cloud.Location);
                Assert.Equal(_server.TeamId, team.Id);
                var select = await teams.SelectTeamAsync(team, null);
                Assert.Equal(_server.TeamId, cloud.State.TeamId);
                Assert.Equal(_server.TeamName, cloud.Location.Team.Name);
                Assert.Equal(_server.UserId, select.User.Id);
            }
        }

        [Fact]
        public async Task Sync_FullThenIncremental()
        {
            var cloud = await Cloud.SignedInAsync(_server);
            var api = cloud.Api();
            var athlete = (ClientAthlete)(await ActAsync(api, UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Sync", FamilyName = "Athlete" })).Value;
            // Both core and test data are requested, so athletes fall within the sync.
            var all = EntityTypeFlags.CoreData | EntityTypeFlags.TestData;

            // A full sync is expected to list existing records as Loaded, with absolute
            // permissions and the tokens that later incremental syncs start from.
            var full = (await api.CreateGetSyncRequest(all).ExecuteAsync()).Value;
            Assert.True(full.Result.IsOk, full.Result.Message);
            Assert.Contains(full.Actions, a => a.EntityId.Equals(athlete.EntityId) && a.Update == UpdateType.Loaded);
            Assert.True(full.IsPermissionAbsolute);
            Assert.NotEmpty(full.PermissionUpdates);

            // The update passes the tag returned at creation; a later edit would need the newer
            // tag.
            var changed = (await ActAsync(api, UpdateType.Updated, new ClientAthlete(athlete.Id) { GivenName = "Synced", FamilyName = "Athlete" }, athlete.Info.Tag)).Value;
            // An incremental sync from the full sync's tokens is expected to hold only the renamed
            // athlete.
            var update = (await api.CreateGetIncrementalSyncRequest(all, full.Tokens).ExecuteAsync()).Value;
            Assert.Equal("Synced", ((ClientAthlete)update.Actions.Single().Value).GivenName);

            await ActAsync(api, UpdateType.Removed, changed, changed.Info.Tag);
            // Tokens chain: each incremental request starts from the tokens of the previous
            // result, so only the removal appears.
            var removed = (await api.CreateGetIncrementalSyncRequest(all, update.Tokens).ExecuteAsync()).Value;
            Assert.Equal(UpdateType.Removed, removed.Actions.Single(a => a.Id == athlete.Id).Update);
        }

        [Fact]
        public async Task Records_AddModifyDeleteWithETags()
        {
            var cloud = await Cloud.SignedInAsync(_server);
            var api = cloud.Api();

            var type = (AttributeType)(await ActAsync(api, UpdateType.Created, new AttributeType(Guid.NewGuid(), AttributeScope.Athlete, "Sport"))).Value;
            var value = (AttributeValue)(await ActAsync(api, UpdateType.Created, new AttributeValue(Guid.NewGuid(), type.Id, "Rowing"))).Value;
            // renamed.Tag is the value's new ETag, which makes value.Info.Tag stale from here on.
            var renamed = await ActAsync(api, UpdateType.Updated, new AttributeValue(value.Id, type.Id, "Sculling"), value.Info.Tag);
            Assert.Equal(UpdateType.Updated, renamed.Update);
            var values = (await api.CreateGetAttributeValuesByAttributeTypeIdRequest(type.Id).ExecuteAsync()).Value;
            Assert.Equal("Sculling", ((AttributeValue)values.Actions.Single().Value).Name);

            // A stale ETag is refused by the server.
            var stale = await api.CreateActionRequest(new ClientActionInput(value.EntityId, UpdateType.Removed, value, Sync.Build(SyncType.Change, value.EntityId, value.Info.Tag, DateTime.UtcNow))).ExecuteAsync();
            // FindServerResponse gives the HTTP status of the failed request; 412 Precondition
            // Failed is expected for the outdated tag.
            Assert.Equal(HttpStatusCode.PreconditionFailed, stale.Exception.FindServerResponse());
            // Removal succeeds with the fresh tag from the rename.
            await ActAsync(api, UpdateType.Removed, renamed.Value, renamed.Tag);
            await ActAsync(api, UpdateType.Removed, type, type.Info.Tag);
            // Once removed, the attribute type can no longer be read by id.
            Assert.True((await api.CreateGetRecordByIdRequest(type.EntityId).ExecuteAsync()).IsError);

            var athlete = (await ActAsync(api, UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Test", FamilyName = "Jumper" })).Value;
            var recording = new Recording(Guid.NewGuid()) { Athlete = EntityLink<ELTENOR.Model.Athlete>.FromId(EntityType.Athlete, athlete.Id), RecordingType = RecordingType.Dual, SamplingFrequency = 1000, Duration = 2.5 };
            recording.SetRecordedUtc(DateTime.UtcNow);
            // The recording carries four bytes of data, which GetRecordingDataByIdRequest must
            // return unchanged below.
            recording.File = RecordingFile.CreateTempFileFromData(new byte[] { 1, 2, 3, 4 }, false);
            var savedRecording = (Recording)(await ActAsync(api, UpdateType.Created, recording)).Value;
            var test = (ClientJump)(await ActAsync(api, UpdateType.Created, new ClientJump(Guid.NewGuid()) { JumpTypeId = "CMJ", Notes = "first", Recording = EntityLink<Recording>.FromId(EntityType.Recording, savedRecording.Id) })).Value;
            // The result of the edit is kept whole, because its Tag must equal the tag of a later
            // read by id.
            var noted = (await ActAsync(api, UpdateType.Updated, new ClientJump(test.Id) { JumpTypeId = "CMJ", Notes = "second", Recording = EntityLink<Recording>.FromId(EntityType.Recording, savedRecording.Id) }, test.Info.Tag));

            var byId = (await api.CreateGetRecordByIdRequest(test.EntityId).ExecuteAsync()).Value;
            Assert.Equal("second", ((ClientJump)byId.Value).Notes);
            Assert.Equal(noted.Tag, byId.Tag);
            var tests = (await api.CreateGetTestsByRecordingIdRequest(savedRecording.Id).ExecuteAsync()).Value;
            Assert.Equal(test.Id, tests.Actions.Single().Id);
            var recordings = (await api.CreateGetRecordingsByAthleteIdRequest(athlete.Id).ExecuteAsync()).Value;
            Assert.Equal(savedRecording.Id, recordings.Actions.Single().Id);
            var data = (await api.CreateGetRecordingDataByIdRequest(savedRecording.Id).ExecuteAsync()).Value;
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, data.GetBytes());
            Assert.Contains((await api.CreateGetAthletesRequest().ExecuteAsync()).Value.Actions, a => a.Id == athlete.Id);

            await ActAsync(api, UpdateType.Removed, noted.Value, noted.Tag);
            // After the test is removed, none remain for the recording.
            Assert.Empty((await api.CreateGetTestsByRecordingIdRequest(savedRecording.Id).ExecuteAsync()).Value.Actions);
        }

        [Fact]
        public async Task CreateIds_ServerPrefetchedOrClientChosen()
        {
            var cloud = await Cloud.SignedInAsync(_server);
            var local = new ClientAthlete(Guid.NewGuid()) { GivenName = "Id", FamilyName = "Check" };
            var fromServer = await ActAsync(cloud.Api(ApiCreateIdStrategies.Server), UpdateType.Created, local);
            // The server strategy replaces the client's id. The client strategy keeps it, which is
            // checked by reading the record back by its id.
            Assert.NotEqual(local.Id, fromServer.Id);
            Assert.Equal(UpdateType.Created, fromServer.Update);
            var fromClient = await ActAsync(cloud.Api(ApiCreateIdStrategies.Client), UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Id", FamilyName = "Kept" });
            Assert.Equal("Kept", ((ClientAthlete)(await cloud.Api().CreateGetRecordByIdRequest(fromClient.EntityId).ExecuteAsync()).Value.Value).FamilyName);

            // A type said to need a server id gets one.
            var context = new LorreTraApiContext(cloud.State, cloud.Factory, cloud.Runner);
            // Only types the strategy says need a server id are fetched, with the no-retry request
            // context.
            foreach (var entity in new[] { EntityType.Test, EntityType.Trial })
                if (ApiCreateIdStrategies.Server.IsFetchIdRequired(entity))
                    Assert.True((await ApiCreateIdStrategies.Server.FetchIdAsync(entity, context, ApiRequestContext.NoRetry, null)).IsOk);
        }

        [Fact]
        public async Task ConvertedRequest_DeliversTheSourceFailure()
        {
            // The source is an error request, so the converted result is expected to be an error
            // rather than the length of a string.
            var converted = new ApiRequestConverter<string, int>(new ApiErrorRequest<string>("Get", "Unavailable"), s => s.Length);
            Assert.True((await converted.ExecuteAsync()).IsError);
        }

        [Fact]
        public async Task AppDataAndSettings_GetSetDelete()
        {
            var cloud = await Cloud.SignedInAsync(_server);
            var appData = new AppDataApiServiceFactory().Create(cloud.State, cloud.Factory, cloud.Runner);
            var settings = new SettingApiServiceFactory().Create(cloud.State, cloud.Factory, cloud.Runner);

            // Absent app data reads back as a null value rather than an error, both before it is
            // set and after it is deleted.
            Assert.Null((await appData.CreateGetAppDataRequest<string[]>("JumpDemo", "layout").ExecuteAsync()).Value);
            (await appData.CreateSetAppDataRequest("JumpDemo", "layout", new[] { "a", "b" }).ExecuteAsync()).ThrowIfError();
            Assert.Equal(new[] { "a", "b" }, (await appData.CreateGetAppDataRequest<string[]>("JumpDemo", "layout").ExecuteAsync()).Value);
            (await appData.CreateDeleteAppDataRequest<string[]>("JumpDemo", "layout").ExecuteAsync()).ThrowIfError();
            Assert.Null((await appData.CreateGetAppDataRequest<string[]>("JumpDemo", "layout").ExecuteAsync()).Value);

            (await settings.CreateSetSettingRequest("JumpDemo", "units", 3).ExecuteAsync()).ThrowIfError();
            Assert.Equal(3, (await settings.CreateGetSettingRequest<int>("JumpDemo", "units").ExecuteAsync()).Value);
            (await settings.CreateDeleteSettingRequest<int>("JumpDemo", "units").ExecuteAsync()).ThrowIfError();
            // Deleting a setting that is already gone is expected to fail, unlike reading absent
            // app data.
            Assert.True((await settings.CreateDeleteSettingRequest<int>("JumpDemo", "units").ExecuteAsync()).IsError);
        }

        [Fact]
        public async Task TestQuery_ByAthleteAndType()
        {
            var cloud = await Cloud.SignedInAsync(_server);
            var api = cloud.Api();
            var athlete = (await ActAsync(api, UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Query", FamilyName = "Athlete" })).Value;
            // Two CMJ tests and one SJ test, each on its own recording for the athlete, so the CMJ
            // query for this athlete should find exactly two.
            foreach (var type in new[] { "CMJ", "SJ", "CMJ" })
            {
                var recording = new Recording(Guid.NewGuid()) { Athlete = EntityLink<ELTENOR.Model.Athlete>.FromId(EntityType.Athlete, athlete.Id) };
                recording.SetRecordedUtc(DateTime.UtcNow);
                var saved = (await ActAsync(api, UpdateType.Created, recording)).Value;
                await ActAsync(api, UpdateType.Created, new ClientJump(Guid.NewGuid()) { JumpTypeId = type, Recording = EntityLink<Recording>.FromId(EntityType.Recording, saved.Id) });
            }

            var query = new QueryApiServiceFactory().Create(cloud.State, cloud.Factory, cloud.Runner);
            var items = (await query.CreateTestQueryRequest(new TestQuery { AthleteIds = new[] { athlete.Id }.ToList(), TestTypes = new[] { "CMJ" }.ToList() }).ExecuteAsync()).Value;
            Assert.Equal(2, items.Count);
            Assert.All(items, i => Assert.Equal("CMJ", i.TestType));
        }

        [Fact]
        public async Task MediaUpload_CreateUploadComplete()
        {
            var cloud = await Cloud.SignedInAsync(_server);
            var api = cloud.Api();
            var athlete = (await ActAsync(api, UpdateType.Created, new ClientAthlete(Guid.NewGuid()) { GivenName = "Media", FamilyName = "Athlete" })).Value;
            var recording = new Recording(Guid.NewGuid()) { Athlete = EntityLink<ELTENOR.Model.Athlete>.FromId(EntityType.Athlete, athlete.Id) };
            recording.SetRecordedUtc(DateTime.UtcNow);
            var saved = (await ActAsync(api, UpdateType.Created, recording)).Value;

            var file = Path.GetTempFileName();
            // The byte cast wraps, so the 5000-byte content repeats 0 to 255.
            File.WriteAllBytes(file, Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
            var state = new MediaUploaderState();
            var path = new NoMediaUploaderPath();
            // The same state and path objects go to both the content and the factory.
            var uploader = new MediaUploaderServiceFactory(new MediaUploaderMemoryStorage(), new MediaUploaderContent(state, path), state, path).Create(api);
            var item = await uploader.AddAsync(MediaClass.SessionVideo, file, saved.Id, athlete.Id, 0.5, 2.0, "video");
            Assert.True(await uploader.UploadAsync(item), item.ErrorMessage);

            Assert.Equal(MediaUploadState.Completed, item.State);
            Assert.True(item.IsUploaded && item.IsCompleted);
            // The bytes the server received must match the file exactly, and the media record must
            // report status Uploaded and a length of 5000.
            Assert.Equal(File.ReadAllBytes(file), _server.GetUploadedContent(item.MediaId));
            var media = (RecordingMedia)(await api.CreateGetRecordingMediasByRecordingIdRequest(saved.Id).ExecuteAsync()).Value.Actions.Single().Value;
            Assert.Equal(MediaStatus.Uploaded, media.Status);
            Assert.Equal(5000, media.ContentLength);
            File.Delete(file);
        }
    }
}
