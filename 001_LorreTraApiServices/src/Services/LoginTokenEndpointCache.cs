/*
 * Caches the token and user-info endpoints from one discovery document, so repeated lookups for
 * the same authority URI skip the network. Both public getters go through GetEndpointsAsync. It
 * reads the cache under a lock, fetches the discovery document on a miss, and stores the result.
 * Only the most recent URI is remembered.
 */
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using IdentityModel.Client;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Services
{
    public class LoginTokenEndpointCache : ILoginTokenEndpointCache
    {
        /// <summary>
        /// Guards uri and both endpoints as one unit, so a reader never sees a URI paired with
        /// another URI's endpoints.
        /// </summary>
        private readonly object locker = new object();

        private readonly IApiClientFactory apiClientFactory;

        private string uri;

        private string tokenEndpoint;

        private string userInfoEndpoint;

        public LoginTokenEndpointCache(IApiClientFactory apiClientFactory)
        {
            this.apiClientFactory = apiClientFactory ?? throw new ArgumentNullException(nameof(apiClientFactory));
        }

        private (string tokenEndpoint, string userInfoEndpoint) GetCache(string uri)
        {
            lock (locker)
            {
                // A different URI counts as a miss. With A cached, a call for B returns (null,
                // null), the fetch for B replaces A, and a later call for A fetches again.
                return uri != this.uri ? (null, null) : (this.tokenEndpoint, this.userInfoEndpoint);
            }
        }

        private void SetCache(string uri, string tokenEndpoint, string userInfoEndpoint)
        {
            lock (locker)
            {
                this.uri = uri;

                this.tokenEndpoint = tokenEndpoint;

                this.userInfoEndpoint = userInfoEndpoint;
            }
        }

        public async Task<string> GetLoginTokenEndpointAsync(string uri, CancellationToken cancellationToken)
        {
            (var tokenEndpoint, var _) = await GetEndpointsAsync(uri, cancellationToken).ConfigureAwait(false);

            return tokenEndpoint;
        }

        public async Task<string> GetUserInfoEndpointAsync(string uri, CancellationToken cancellationToken)
        {
            (var _, var userInfoEndpoint) = await GetEndpointsAsync(uri, cancellationToken).ConfigureAwait(false);

            return userInfoEndpoint;
        }

        private async Task<(string tokenEndpoint, string userInfoEndpoint)> GetEndpointsAsync(string uri, CancellationToken cancellationToken)
        {
            var endpoints = GetCache(uri);

            // A hit needs both endpoints to be non-blank; if discovery returned a blank one, every
            // call fetches again.
            if (!string.IsNullOrWhiteSpace(endpoints.tokenEndpoint) && !string.IsNullOrWhiteSpace(endpoints.userInfoEndpoint)) return endpoints;

            var discoClient = apiClientFactory.CreateClientNoLoginNoTeam();

            var disco = await discoClient.GetDiscoveryDocumentAsync(uri, cancellationToken).ConfigureAwait(false);

            if (disco.IsError) throw new ApiDroppedException("Failed to discover login endpoint", disco.Exception);

            // Two callers that miss at the same time each fetch, and whichever stores last is
            // kept.
            SetCache(uri, disco.TokenEndpoint, disco.UserInfoEndpoint);

            return (disco.TokenEndpoint, disco.UserInfoEndpoint);
        }
    }
}
