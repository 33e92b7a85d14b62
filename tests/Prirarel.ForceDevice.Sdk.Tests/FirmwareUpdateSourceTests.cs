using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CloudServer;
using Newtonsoft.Json.Linq;
using Prirarel.ForceDevice.Firmware;
using Xunit;

namespace Prirarel.ForceDevice.Sdk.Tests
{
    /// <summary>
    /// The firmware source and its cache against the stand-in cloud server (stubs/CloudServer).
    /// </summary>
    public class FirmwareUpdateSourceTests : IFirmwareUpdateClientFactory
    {
        private readonly StandInCloudServer _server = new StandInCloudServer();
        private int _requests;

        // Signs in with the password grant, as the app's API client does, and hands out a client
        // carrying the bearer token.
        public async Task<HttpClient> CreateHttpClientAsync()
        {
            _requests++;
            var client = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = _server.User, ["password"] = _server.Password });
            var token = JObject.Parse(await (await client.PostAsync(_server.BaseUri + "/connect/token", form)).Content.ReadAsStringAsync());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
            return client;
        }

        [Fact]
        public async Task UpdateFromServer_CachedUntilMaxAge()
        {
            _server.Start();
            try
            {
                _server.SoftwareUpdates["FWLorreTra"] = "2.1";
                var source = new SoftwareUpdateFirmwareUpdateSource(_server.BaseUri, this);
                var cached = new CachedFirmwareUpdateSourceProxy(source, TimeSpan.FromHours(1));

                var info = await cached.GetFirmwareUpdateAsync(DeviceType.LorreTra, new VersionNumber("FW", 1, 0));
                Assert.Equal(new VersionNumber("FW", 2, 1), info.UpdateVersion);
                Assert.True(info.IsUpdateAvailable);
                Assert.Equal(_server.BaseUri + "/downloads/FWLorreTra", info.DownloadUri);
                Assert.Null(await source.GetFirmwareUpdateAsync(DeviceType.NordBord, new VersionNumber("FW", 1, 0)));

                // A newer release on the server is not seen while the cached answer is young; another
                // current version is answered from it too.
                _server.SoftwareUpdates["FWLorreTra"] = "3.0";
                var other = await cached.GetFirmwareUpdateAsync(DeviceType.LorreTra, new VersionNumber("FW", 2, 1));
                Assert.Equal(new VersionNumber("FW", 2, 1), other.UpdateVersion);
                Assert.False(other.IsUpdateAvailable);
                Assert.Equal(2, _requests);

                var expired = await new CachedFirmwareUpdateSourceProxy(source, TimeSpan.Zero).GetFirmwareUpdateAsync(DeviceType.LorreTra, new VersionNumber("FW", 2, 1));
                Assert.Equal(new VersionNumber("FW", 3, 0), expired.UpdateVersion);
            }
            finally
            {
                _server.Dispose();
            }
        }
    }
}
