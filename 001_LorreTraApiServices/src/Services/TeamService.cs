using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;

namespace LorreTra.ApiServices.Services
{
    /// <summary>
    /// The <see cref="ITeamService"/> service implementation providing API endpoints access to teams delegated to web <see cref="TeamApiContext"/> context requests.
    /// </summary>
    public class TeamService : ITeamService, IDisposable
    {
        /// <summary>
        /// Raised once per UpdateTeamsAsync pass, before any region request starts; TeamsUpdated
        /// follows once for each region that answers, and TeamsUpdateComplete comes last, even when
        /// the pass throws.
        /// </summary>
        public event EventHandler<EventArgs> TeamsUpdateStart;
        public event EventHandler<TeamsUpdatedEventArgs> TeamsUpdated;
        public event EventHandler<TeamsUpdateCompleteEventArgs> TeamsUpdateComplete;

        private TraceSource Trace { get; } = ApiTrace.Source;

        private readonly IApiConfigService _apiConfigService;
        private readonly IApiState _apiState;
        private TeamApiContext _teamApiContext = null;
        private CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();
        private bool _isUpdateActive = false;
        private Guid _currentUserId = Guid.Empty;
        private Guid? _autoReturnTeamId = null;
        private ClientLocationType _currentLocationType = ClientLocationType.WebService;
        /// <summary>
        /// Replaced on every update pass; an InitUserTeamsAsync caller awaits whichever instance is
        /// current when it checks, so a later pass does not complete an earlier waiter.
        /// </summary>
        private TaskCompletionSource<ClientTeam> _initUserTeamsTCS = null;

        /// <summary>
        /// <see cref="TeamService"/> constructor with api configuration instance and state.
        /// </summary>
        /// <param name="apiConfigService"><see cref="IApiConfigService"/> instance.</param>
        /// <param name="apiState"> <see cref="IApiState"/> instance.</param>
        /// <param name="clientFactory"><see cref="IApiClientFactory"/> client factory reference.</param>
        /// <param name="apiRequestRunner"><see cref="IApiRequestRunner"/> instance.</param>
        public TeamService(IApiConfigService apiConfigService, IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
        {
            _apiConfigService = apiConfigService ?? throw new ArgumentNullException(nameof(apiConfigService));
            _teamApiContext = new TeamApiContext(_apiConfigService, apiState, clientFactory, apiRequestRunner);
            _apiState = apiState;
        }

        /// <summary>
        /// <see cref="IDisposable"/> interface.
        /// </summary>
        public void Dispose()
        {
            _cancelTokenSource.Cancel();
            _cancelTokenSource.Dispose();
        }

        public async Task<ClientTeam> InitUserTeamsAsync(ClientTeam team)
        {
            // Validate user
            Guid userId = _apiState.Location.UserId ?? _apiState.AuthenticationContext.UserId;
            if (userId == Guid.Empty)
                throw new InvalidOperationException("Cannot initialise teams until user is authenticated");
            // The same user may start again while an update runs, but a different user is refused
            // so that region results are never reported under the wrong user id.
            if (_currentUserId != userId && _isUpdateActive)
                throw new InvalidOperationException("Cannot change user while downloading team data");
            _currentUserId = userId;

            // Set auto return team if specified
            _autoReturnTeamId = team?.Id;
            // Captured here so that every region request in the coming pass uses the location type
            // from the moment of initialisation, even if the API state changes later.
            _currentLocationType = _apiState.Location.LocationType;

            // Update any missing teams async
            TaskUtils.FireAndForget(UpdateTeamsAsync(_cancelTokenSource.Token));

            // Immediately return if team already specified
            if (team?.IsValid ?? false)
            {
                // A valid team is returned without waiting, while the background update still runs
                // to refresh the team lists.
                return team;
            }

            // Wait for async update to return team
            if (_initUserTeamsTCS != null)
            {
                // Completes with the auto-return team, or with the first team found, or with null
                // once all regions have finished without a match.
                return await _initUserTeamsTCS.Task.ConfigureAwait(false);
            }
            // Reached only if the background update returned before creating a completion source,
            // for example when an update was already running for the first time.
            return null;
        }

        public Task<ClientTeam> InitUserTeamsAsync(ClientLocation location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));
            if (location.Type != _apiState.Location.LocationType)
                throw new ArgumentException("Mismatch between API state and location type");
            return InitUserTeamsAsync(location.Team);
        }

        public async Task<ClientTeamSelect> SelectTeamAsync(ClientTeam team, IProgressUpdater updater)
        {
            if (team == null)
                throw new ArgumentNullException(nameof(team));
            if (!team.IsValid)
                throw new ArgumentException("Selected team data is incomplete or invalid");

            // Check request completed
            try
            {
                updater?.Count($"Selecting LorreTra team {team.Name} in region {team.RegionCode}");
                // The reply content is not used; a non-null reply only confirms that the server
                // accepts this team for the signed-in user.
                var response = await _teamApiContext.GetLorreTraTeamAsync(team.Id, team.RegionCode, _apiState.Location.LocationType, ApiRequestContext.DefaultRetries).ConfigureAwait(false);
                if (response == null)
                    throw new ClientException("Null select team response");
            }
            catch (Exception ex)
            {
                updater?.Exception($"Team \"{team.Name}\" in region {team.RegionCode} cannot be selected for LorreTra", ex);
                throw new ClientException($"Team \"{team.Name}\" cannot be selected for LorreTra", ex);
            }

            // Determine add role client data
            ClientUser user = new ClientUser(_apiState.AuthenticationContext.UserId, _apiState.AuthenticationContext.UserName);
            ClientTeamSelect teamSelect = new ClientTeamSelect(user, team);

            // Successfully made request, set API state information and location
            _apiState.UserId = _apiState.AuthenticationContext.UserId;
            _apiState.TeamId = team.Id;
            _apiState.Location.UpdateTeam(teamSelect);

            // Return team select details
            updater?.Success($"Selected team {teamSelect.Team.Name} in region {teamSelect.Team.RegionCode} using web service at {_apiState.DataUri}");
            return teamSelect;
        }

        public async Task UpdateTeamsAsync(CancellationToken cancelToken)
        {
            // Validate user
            if (_currentUserId == Guid.Empty)
                throw new InvalidOperationException("Cannot update teams until user is authenticated");

            // Check any already active
            if (_isUpdateActive)
                return;

            bool[] updateTeamSuccesses = null;
            try
            {
                _isUpdateActive = true;
                TeamsUpdateStart?.Invoke(this, EventArgs.Empty);
                // Created after the start event and before any region request, so that region
                // results always have a completion source to set.
                _initUserTeamsTCS = new TaskCompletionSource<ClientTeam>();
                // Make API requests to fetch teams relevant to the user for all regions
                ApiRegionConfig[] allRegions = _apiConfigService.GetConfigForAllRegions(_currentLocationType);
                IEnumerable<Task<bool>> updateTeamTasks = allRegions
                    .Select(r => UpdateRegionTeamsAsync(_currentUserId, r.Code, cancelToken));
                // Regions are fetched in parallel; each task catches its own errors, so WhenAll
                // gets a success flag from every region, e.g. 3 regions with 1 failure gives
                // Length 3 and 1 failed.
                updateTeamSuccesses = await Task.WhenAll(updateTeamTasks);
            }
            finally
            {
                _isUpdateActive = false;
                TeamsUpdateComplete?.Invoke(this,
                    new TeamsUpdateCompleteEventArgs(updateTeamSuccesses?.Length ?? 0, updateTeamSuccesses?.Count(s => !s) ?? 0));
                // Give up on returning a team if not already done so
                // This allows external waiter to get a null response and fail gracefully
                if (!_initUserTeamsTCS.Task.IsCompleted)
                {
                    // Setting null here stops an InitUserTeamsAsync caller from waiting forever
                    // when no region produced a matching team.
                    _initUserTeamsTCS.SetResult(null);
                }
            }
        }

        private async Task<bool> UpdateRegionTeamsAsync(Guid userId, string regionCode, CancellationToken cancelToken)
        {
            bool returnSuccess = true;

            // Make API request to fetch teams relevant to the user in the specified region, consume error internally
            IEnumerable<ClientTeam> teams = null;
            try
            {
                teams = await GetTeamsAsync(regionCode, cancelToken).ConfigureAwait(false);
                TeamsUpdated?.Invoke(this, new TeamsUpdatedEventArgs(_currentLocationType, userId, regionCode, teams));
            }
            catch (Exception ex)
            {
                Trace.TraceError($"GetTeamsAsync({regionCode}) failed - {ex.Message}");
                // A failed region counts as an empty list, so it cannot supply an auto-selected
                // team and only adds to the failed count.
                teams = new List<ClientTeam>();
                returnSuccess = false;
            }

            // Check might have a team to return
            if (!_initUserTeamsTCS.Task.IsCompleted && teams.Any())
            {
                // Find the specified team from the team list if it exists, or pick the first, otherwise return null
                // If certain a team will be available for selection, it is a good idea to await a non-null return to avoid some UX artifacts when using the SDK single team pick flow
                ClientTeam selectTeam = (_autoReturnTeamId.HasValue) ? teams.FirstOrDefault(t => t.Id == _autoReturnTeamId) : teams.FirstOrDefault();
                if (selectTeam != null)
                {
                    _initUserTeamsTCS.TrySetResult(selectTeam);
                }
            }

            return returnSuccess;
        }

        private async Task<IEnumerable<ClientTeam>> GetTeamsAsync(string regionCode, CancellationToken cancelToken)
        {
            // Make API request to fetch teams
            List<Team> result = await _teamApiContext.GetTeamsAsync(regionCode, _currentLocationType, ApiRequestContext.DefaultRetries).ConfigureAwait(false);
            if (result == null || !result.Any())
                return new List<ClientTeam>();

            // Select teams from the specified region
            return result.Where(t => t.DataRegion.ToUpperInvariant() == regionCode)
                .Select(t => new ClientTeam(t.Id, t.Name, t.DataRegion));
        }
    }
}
