using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Firmware source on the cloud data server, signing each client in with the access token
    /// current when the client is made.
    /// </summary>
    public class ProviderFirmwareSource : IProviderFirmwareSource
    {
        private readonly Func<Task<string>> _getAccessToken;
        private readonly Guid _teamId;

        private ProviderFirmwareSource(string apiUri, Func<Task<string>> getAccessToken, Guid teamId)
        {
            ApiUri = apiUri;
            _getAccessToken = getAccessToken;
            _teamId = teamId;
        }

        /// <summary>
        /// Gives null when there is no server address, which leaves the providers without a
        /// firmware source.
        /// </summary>
        public static IProviderFirmwareSource Create(string apiUri, Func<Task<string>> getAccessToken, Guid teamId)
        {
            if (string.IsNullOrWhiteSpace(apiUri))
                return null;

            return new ProviderFirmwareSource(apiUri, getAccessToken, teamId);
        }

        public string ApiUri { get; }

        public async Task<HttpClient> CreateHttpClientAsync()
        {
            var accessToken = _getAccessToken == null ? null : await _getAccessToken().ConfigureAwait(false);

            var client = new HttpClient();
            if (!string.IsNullOrEmpty(accessToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // An empty GUID means no team; "N" gives 32 hex digits with no hyphens.
            if (_teamId != Guid.Empty)
                client.DefaultRequestHeaders.Add("X-TeamId", _teamId.ToString("N"));
            return client;
        }
    }
}
