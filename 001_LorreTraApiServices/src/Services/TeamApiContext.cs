/*
 * Fetches team data over HTTP GET for a region and location type: the team list comes from the
 * region's teams API, and a single team by id comes from the region's data server. Both calls use
 * a client created without team context, send the request through the base class and decode the
 * JSON reply. The context must be initialised, and the region must have a config, before either
 * call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ApiServices.Services
{
    internal class TeamApiContext : ApiContext
    {
        /// <summary>
        /// Endpoint paths are appended directly to the configured base address with no separator
        /// handling, so a base ending in a slash yields a double slash; a base X gives
        /// X/v2019q2/teams.
        /// </summary>
        private const string GET_TEAMS_ENDPOINT = "/v2019q2/teams";
        /// <summary>
        /// {0} is filled with the Guid in its default hyphenated format.
        /// </summary>
        private const string GET_LORRETRA_TEAM_ENDPOINT = "/api/v1/teams/{0}";

        private readonly IApiConfigService _apiConfigService;

        public TeamApiContext(IApiConfigService apiConfigService, IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
            : base(apiState, clientFactory, apiRequestRunner)
        {
            _apiConfigService = apiConfigService ?? throw new ArgumentNullException(nameof(apiConfigService));
        }

        public async Task<List<Team>> GetTeamsAsync(string regionCode, ClientLocationType locationType, IApiRequestContext requestContext)
        {
            // The using blocks dispose the client and the request once the reply has been read and
            // decoded.
            using (var client = CreateClientNoTeam())
            using (var request = NewRequestJson(HttpMethod.Get, BuildTeamsRequestRoot(GET_TEAMS_ENDPOINT, regionCode, locationType)))
            {
                var jsonResult = await Request(client, request, null, requestContext).ConfigureAwait(continueOnCapturedContext: false);
                return DecodeJson<List<Team>>(jsonResult);
            }
        }

        public async Task<Team> GetLorreTraTeamAsync(Guid teamId, string regionCode, ClientLocationType locationType, IApiRequestContext requestContext)
        {
            // Team records are fetched from the LorreTra data server, not from the teams API
            // base address.
            using (var client = CreateClientNoTeam())
            using (var request = NewRequestJson(HttpMethod.Get, BuildLorreTraRequestRoot(string.Format(GET_LORRETRA_TEAM_ENDPOINT, teamId), regionCode, locationType)))
            {
                var jsonResult = await Request(client, request, null, requestContext).ConfigureAwait(continueOnCapturedContext: false);
                return DecodeJson<Team>(jsonResult);
            }
        }

        /// <summary>
        /// The checks run in order: initialisation, then the endpoint, then the region config, so
        /// an uninitialised context fails before the config service is consulted.
        /// </summary>
        private string BuildTeamsRequestRoot(string endpoint, string regionCode, ClientLocationType locationType)
        {
            if (!IsInitialised) throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint)) throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            var apiConfig = _apiConfigService.GetConfigForRegion(regionCode, locationType);
            // A missing region config surfaces as an ArgumentException naming regionCode rather
            // than as a null base address.
            if (apiConfig == null) throw new ArgumentException("Unable to retrieve config for region " + regionCode, nameof(regionCode));
            return apiConfig.TeamsApiBaseAddress + endpoint;
        }

        /// <summary>
        /// Matches BuildTeamsRequestRoot but joins the endpoint onto
        /// LorreTraDataServerBaseAddress.
        /// </summary>
        private string BuildLorreTraRequestRoot(string endpoint, string regionCode, ClientLocationType locationType)
        {
            if (!IsInitialised) throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint)) throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            var apiConfig = _apiConfigService.GetConfigForRegion(regionCode, locationType);
            if (apiConfig == null) throw new ArgumentException("Unable to retrieve config for region " + regionCode, nameof(regionCode));
            return apiConfig.LorreTraDataServerBaseAddress + endpoint;
        }
    }
}
