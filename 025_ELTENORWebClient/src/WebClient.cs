/*
 * Adapts a set of API services to the client-provider contract used by the rest of the program.
 * SetupAsync builds one authentication context, identity factory, client factory, API state and
 * request runner. It then creates the connection, data and team services, which share those
 * objects. Most other members forward to these services, and return an "API not available" or
 * empty result while a service field is null. Team events are re-raised with this object as
 * sender. Unlink, run from Dispose, unhooks those events and drops the service references, so
 * calls after Dispose return the fallback results.
 */
using LorreTra.ApiServices;
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using System;
using System.Threading.Tasks;

namespace ELTENOR.WebClient
{
    /// <summary>
    /// Implementation of <see cref="IClientProvider"/> 
    /// </summary>
    public class WebClient : IClientProvider, IDataProtector, IDisposable
    {
        /// <summary>
        /// Bit mask for TestActivationAsync. Every bit of the mask must be set in the activation
        /// flags for the check to pass.
        /// </summary>
        private const UInt16 FLAGS_WEBCLIENT = 0x1000;

        /// <summary>
        /// Created on the first GetOnline call and reused after that. Unlink disposes it and clears
        /// it.
        /// </summary>
        private WebClientOnline _online;
        private WebClientConnectionApiService ConnectionApiService { get; set; }
        private WebClientLorreTraApiService ApiService { get; set; }
        private ISettings Settings { get; set; } = new ClientSharedSettings();

        /// <summary>
        /// Shared by ApiAuthentication and ApiState. Login reads the user id and refresh token from
        /// it after the connection service has logged in.
        /// </summary>
        private IApiAuthenticationContext ApiAuthenticationContext { get; set; }
        private IApiConfigService ApiConfigService { get; set; }
        private TeamService TeamService { get; set; }
        private TraceSource Trace { get; set; }

        private bool _disposed;

        public event EventHandler<ClientStateEnumEventArgs> State;
        /// <summary>
        /// Raises State with this object as sender. Nothing happens when there are no subscribers.
        /// </summary>
        private void _setState(ClientStateEnum state)
        {
            State?.Invoke(this, new ClientStateEnumEventArgs(state));
        }

        /// <summary>
        /// Setup 
        /// </summary>
        public async Task SetupAsync(ClientLocation location, IClientConfig config, ISettings settings, TraceSource trace)
        {
            // Stored first so the trace is available to ApiState and to the verbose messages at
            // setup and dispose.
            Trace = trace;

            ApiConfigService = new ApiConfigService(settings);

            // One factory instance serves the authentication, the login token endpoint cache and
            // all three services.
            ApiClientFactory apiClientFactory = new ApiClientFactory(Library.Utils.AppInfo.Info);

            ApiAuthenticationContext = new ApiAuthenticationContext();

            // The same identity factory goes to both ApiAuthentication and ApiState, so both
            // derive identity from one location.
            IApiIdentityFactory identityFactory = new LorreTraClientLocationIdentityFactory(location);

            // Credentials are copied from the location's User and Pwd at setup time. Later changes
            // to the location are not picked up.
            IApiAuthentication apiAuthentication = new ApiAuthentication(ApiAuthenticationContext,
                identityFactory,
                apiClientFactory,
                new ApiCredentials() { User = location.User, Pwd = location.Pwd },
                new LoginTokenEndpointCache(apiClientFactory));

            // config of service endpoints etc. has to be sucked in or the default
            var webClientLocation = new LorreTraClientLocation(location, ApiConfigService);
            // Location is taken from the wrapped location rather than the argument, so it reflects
            // any endpoint configuration applied through ApiConfigService.
            Location = webClientLocation.ClientLocation;

            // ignore certificates for Server "LOCALHOST"
            ApiClientFactory.IgnoreCertificateValidationFailures = Location?.Type == ClientLocationType.CustomerWebService;

            // configure...
            IApiState apiState = new ApiState(apiAuthentication, ApiAuthenticationContext, identityFactory, webClientLocation, config, trace);     
            // A single runner is shared by every service created below.
            IApiRequestRunner apiRequestRunner = new ApiRequestRunner();

            // the services...
            ConnectionApiService = new WebClientConnectionApiService(apiState, apiClientFactory, apiRequestRunner);
            // All three services receive the same apiState, so a login through the connection
            // service serves the data and team services too.
            ApiService = new WebClientLorreTraApiService(apiState, apiClientFactory, apiRequestRunner);
            TeamService = new TeamService(ApiConfigService, apiState, apiClientFactory, apiRequestRunner);

            // These handlers only re-raise the events. Unlink removes them again before the team
            // service is disposed.
            TeamService.TeamsUpdateStart += TeamService_TeamsUpdateStart;
            TeamService.TeamsUpdateComplete += TeamService_TeamsUpdateComplete;
            TeamService.TeamsUpdated += TeamService_TeamsUpdated;

            // ensure the config set is correct for type
            await ApiConfigService.EnsureConfigAsync(location.Type).ConfigureAwait(false);

            // Logged after all services exist, so ToString can include the source type.
            Trace?.TraceVerbose($"WebClient Created: {this}");
        }

        public event EventHandler<System.EventArgs> TeamsUpdateStart;              
        public event EventHandler<TeamsUpdateCompleteEventArgs> TeamsUpdateComplete;
        public event EventHandler<TeamsUpdatedEventArgs> TeamsUpdated;


        public ICancel Cancel { get; set; }

        public ClientLocation Location { get; private set;  }
        public IClientOffline GetOffline()
        {
            // No offline mode is offered. Callers get null.
            return null;
        }

        public IClientOnline GetOnline()
        {
            // Returns the cached instance. The first call wires it to whichever services exist at
            // that moment, so call SetupAsync first.
            if (_online != null)
                return _online;
            _online = new WebClientOnline(Trace, ConnectionApiService, ApiService);
            return _online;
        }

        public Task<ClientResult<ClientLocation>> Initialise(EntitySourceType sourceType, IProgressUpdater updater)
        {
            // The data service gets the source type before the connection is initialised. If the
            // connection service is null, the result is a failure that still carries Location.
            ApiService?.Initialise(sourceType);
            var result = ConnectionApiService?.Initialise(updater);
            return Task.FromResult(result?.Derived(Location)??new ClientResult<ClientLocation>("API not available",Location));
        }
        public Task<ClientTeam> InitUserTeamsAsync(ClientLocation location)
        {
            // Uses TeamService without a null check, so SetupAsync must have completed first.
            return TeamService.InitUserTeamsAsync(location);
        }

        public Task<ClientTeamSelect> SelectTeamAsync(ClientTeam team, IProgressUpdater updater)
        {
            return TeamService.SelectTeamAsync(team, updater);    
        }

        public Task<ClientResult> Close(IProgressUpdater updater)
        {            
            // Without a connection service, this returns a failure result instead of closing.
            return Task.FromResult(ConnectionApiService?.Close(updater)??new ClientResult("API not available"));
        }

        /// <summary>
        /// No activation is stored, so lookup yields null and storing does nothing.
        /// </summary>
        public Task<Activation> GetActivationAsync(string key) => Task.FromResult<Activation>(null);

        public Task SetActivationAsync(Activation act) => Task.CompletedTask;

        /// <summary>
        /// Always succeeds with an empty list.
        /// </summary>
        public Task<ClientResult<System.Collections.Generic.IList<Activation>>> Activations(IProgressUpdater updater) => Task.FromResult(new ClientResult<System.Collections.Generic.IList<Activation>>(new System.Collections.Generic.List<Activation>()));

        public Task<ClientResult> TestActivationAsync(ActivationUpdate act)
        {
            // Example: Flags 0x1001 has bit 0x1000 set, so the result is Ok. Flags 0x0FFF lacks
            // it, so the result carries the licence message.
            bool available = (act.Flags & FLAGS_WEBCLIENT) == FLAGS_WEBCLIENT;
            return Task.FromResult(available?ClientResult.Ok:new ClientResult("Cloud/Server feature is not included with your current LorreTra licence"));
        }

        /// <summary>
        /// Always reports true without contacting the server.
        /// </summary>
        public Task<ClientResult<bool?>> IsAthleteNameSplit(IProgressUpdater updater) => Task.FromResult(new ClientResult<bool?>(true));
        /// <summary>
        /// None until SetupAsync runs and again after Dispose.
        /// </summary>
        public EntitySourceType SourceType => ApiService?.SourceType ?? EntitySourceType.None;

        private bool IsReadOnly => ApiService?.IsReadOnly ?? false;


        public bool IsLoginRequired => true;
        /// <summary>
        /// Passes the shared Cancel so a caller can abort the availability check.
        /// </summary>
        public async Task<ClientResult> IsAvailable(IProgressUpdater updater) => ConnectionApiService == null ? new ClientResult("API not available") : await ConnectionApiService.IsAvailable(updater, Cancel).ConfigureAwait(false);
                
        public async Task<ClientResult<(Guid userId, Token token)>> Login(IProgressUpdater updater)
        {
            if (ConnectionApiService == null)
                return new ClientResult<(Guid userId, Token token)>("API not available");
            var result = await ConnectionApiService.Login(updater, Cancel).ConfigureAwait(false);
            // Pairs the login outcome with the user id and the refresh token, wrapped as a token
            // named "LoginRefresh".
            return result.Derived((ApiAuthenticationContext.UserId, Token.FromString("LoginRefresh", ApiAuthenticationContext?.RefreshToken)));
        }

        public async Task<ClientSyncResult> Load(IProgressUpdater updater, ClientSyncInput input)
        {
            // Without a data service, this returns an empty sync result for the current source
            // type, which is None in that case.
            return ApiService == null ? new ClientSyncResult(SourceType) : await ApiService.Load(updater, input, Cancel).ConfigureAwait(false);
        }


        public async Task<ClientSyncResult> Update(IProgressUpdater updater, ClientSyncInput input)
        {
            return ApiService == null ? new ClientSyncResult(SourceType) : await ApiService.Update(updater, input, Cancel).ConfigureAwait(false);
        }

        public async Task<ClientTransferResult> Actions(IProgressUpdater updater, ClientTransferInput input)
        {
            // The fallback transfer result echoes the input back.
            return ApiService == null ? new ClientTransferResult(SourceType, input) : await ApiService.Actions(updater, input, Cancel).ConfigureAwait(false);
        }

        public async Task<ClientQueryResult> Query(IProgressUpdater updater, ClientQueryInput input)
        {
            // Unlike Load, Update and Actions, queries pass Cancel through
            // ApiRequestContext.DefaultRetriesCancel.
            return ApiService == null ? new ClientQueryResult(SourceType, input) : await ApiService.Query(updater, input, ApiRequestContext.DefaultRetriesCancel(Cancel)).ConfigureAwait(false);
        }
        /// <summary>
        /// Queries may run in parallel, and several teams may be handled.
        /// </summary>
        public bool IsParallelQuery => true;
        public bool IsMultiTeam => true;

        public override string ToString()
        {
            string source = (Location?.ToString() ?? "WebClient");
            // Example: with Location "Main", source type None and not read-only, the result is
            // "Main". With a source type set and read-only, it is "<type> - Main - ReadOnly".
            return (SourceType==EntitySourceType.None?"":$"{EnumUtils.ToValueString(SourceType, "")} - ") + source + (IsReadOnly ? " - ReadOnly" : "");
        }

        private void Unlink()
        {
            // Logged before the references are cleared, so the message still shows the source
            // type.
            Trace?.TraceVerbose($"WebClient Disposed: {this}");
            if (TeamService != null)
            {
                TeamService.TeamsUpdated -= TeamService_TeamsUpdated;
                TeamService.TeamsUpdateComplete -= TeamService_TeamsUpdateComplete;
                TeamService.TeamsUpdateStart -= TeamService_TeamsUpdateStart;
            }

            _online?.Dispose();
            _online = null;
            TeamService?.Dispose();
            // Clearing the services makes SourceType None and sends later calls down their
            // fallback paths.
            ApiService = null;
            ConnectionApiService = null;
            ApiAuthenticationContext = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless.
            if (!_disposed)
            {
                if (disposing)
                {
                    Unlink();
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Keeps the runtime from running a finalizer once disposal is done.
            GC.SuppressFinalize(this);
        }

        private void TeamService_TeamsUpdateStart(object sender, System.EventArgs e)
        {
            // Re-raised with this object as sender, so subscribers never see the inner team
            // service.
            TeamsUpdateStart?.Invoke(this, e);
        }

        private void TeamService_TeamsUpdateComplete(object sender, TeamsUpdateCompleteEventArgs e)
        {
            TeamsUpdateComplete?.Invoke(this, e);
        }

        private void TeamService_TeamsUpdated(object sender, TeamsUpdatedEventArgs e)
        {
            TeamsUpdated?.Invoke(this, e);
        }
    }
}
