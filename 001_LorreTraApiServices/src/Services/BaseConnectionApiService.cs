/*
 * Manages the lifecycle of a web-service connection held in one ConnectionApiContext: initialising
 * and closing it, checking availability, logging in, building the client identity and fetching
 * software-update details. Initialise and Close run synchronously, while the nested request
 * classes are created through the Create methods and run later through ExecuteAsync, calling
 * either the protected async helpers or the context directly. Each path catches exceptions and
 * returns them inside a ClientResult, reporting progress to the optional updater. Progress text
 * describes the connection as the location's data URI plus whatever region, server version and
 * status the context holds at that moment.
 */
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Internal;
using LorreTra.ApiServices.Requests;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using LorreTra.ClientModel.Requests;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Services
{
    public class BaseConnectionApiService
    {
        public TraceSource Trace => ApiState.Trace;
        public IApiState ApiState => Context.ApiState;
        protected IApiLocation Location => ApiState.Location;
        protected ConnectionApiContext Context { get; }
        /// <summary>
        /// A missing state or config counts as false.
        /// </summary>
        protected bool IsIgnoreDropped => ApiState?.Config?.IsIgnoreDropped ?? false;

        /// <summary>
        /// Placeholder text used in messages when there is no location or it has no data URI.
        /// </summary>
        private string UriName => Location?.DataUri ?? "<NO-LOCATION>";
        /// <summary>
        /// Keeps only non-blank parts, e.g. region "eu", blank version and status "ok" give "eu,
        /// ok"; when every part is blank the joined text goes through NullIfEmptyOrWhiteSpace.
        /// </summary>
        private string ServerInfo => string.Join(", ", new[] { Context.Region, Context.ServerVersionString, Context.ServerStatus }
            .Where(v => !v.IsEmptyOrWhiteSpace())).NullIfEmptyOrWhiteSpace();
        /// <summary>
        /// E.g. data URI "U" with server info "eu, ok" gives "U (eu, ok)"; with blank server info
        /// the URI appears alone.
        /// </summary>
        private string UriNameRegion => UriName + (ServerInfo.IsEmptyOrWhiteSpace() ? "" : " (" + ServerInfo + ")");

        public BaseConnectionApiService(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
        {
            // The single context shared by Initialise, Close, the async helpers and every nested
            // request.
            this.Context = new ConnectionApiContext(apiState, clientFactory, apiRequestRunner);
        }

        public ClientResult Initialise(IProgressUpdater updater) { return _Initialise(updater); }
        public ClientResult Close(IProgressUpdater updater) { return _Close(updater); }
        public override string ToString() => Location?.ToString() ?? "BaseConnectionApiService";

        internal IApiRequest<NoResult> CreateCheckAvailableRequest() => new CheckAvailableRequest(this);
        internal IApiRequest<NoResult> CreateLoginRequest(bool isInitial) => new LoginRequest(this, isInitial);
        public IApiRequest<ELTENOR.Model.SoftwareUpdate> CreateSoftwareUpdateRequest(string appId) => new SoftwareUpdateRequest(this, appId);
        public IClientRequest<IClientIdentity> CreateClientIdentityRequest() => new ClientIdentityRequest(this);

        /// <summary>
        /// Built fresh on each call from the location, a newly created identity and the
        /// authentication context; the identity and context arguments are null when ApiState or its
        /// factory is missing.
        /// </summary>
        private IClientIdentity GetClientIdentity() => new ClientIdentity(Location, ApiState?.ApiIdentityFactory?.CreateIdentity(), ApiState?.AuthenticationContext);

        internal class CheckAvailableRequest : ApiRequest<NoResult>
        {
            private BaseConnectionApiService ApiService { get; }
            public override string Info => "Check availability";

            /// <summary>
            /// Passes ApiRequestContext.NoRetry to the base, as LoginRequest and
            /// SoftwareUpdateRequest also do.
            /// </summary>
            public CheckAvailableRequest(BaseConnectionApiService apiService)
                : base(ApiRequestContext.NoRetry)
            {
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
            }

            public override async Task<ClientResult<NoResult>> ExecuteAsync()
            {
                // Takes a snapshot without a message because _IsAvailableAsync writes its own
                // Count, Success and Exception messages.
                using (var updater = Updater?.Snapshot())
                {
                    try
                    {
                        // The helper catches its own failures and returns them as a ClientResult,
                        // so the outcome normally arrives here as a value.
                        var result = await ApiService._IsAvailableAsync(updater, Cancel)
                            .ConfigureAwait(false);
                        // Carries the helper's outcome over into a ClientResult typed on NoResult.
                        return result.Derived(NoResult.Instance);
                    }
                    catch (Exception ex)
                    {
                        // Reached only for exceptions outside the helper's own handling; unlike
                        // the helper, it does not report to the updater.
                        return new ClientResult<NoResult>(ex);
                    }
                }
            }
        }

        public class ClientIdentityRequest : ClientRequest<IClientIdentity>
        {
            private BaseConnectionApiService ApiService { get; }
            public override string Info => "Client identity request";

            public ClientIdentityRequest(BaseConnectionApiService apiService)
            {
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
            }

            public override async Task<ClientResult<IClientIdentity>> ExecuteAsync()
            {
                using (var updater = Updater?.SnapshotCount("Performing " + Info))
                {
                    try
                    {
                        // The work below is synchronous; awaiting a completed task keeps the
                        // method async to match the base signature.
                        await Task.CompletedTask.ConfigureAwait(false);

                        var result = ApiService.GetClientIdentity();
                        if (result == null) throw new ApiException($"No client identity returned");
                        updater?.Success($"Performed " + Info);
                        return new ClientResult<IClientIdentity>(result);
                    }
                    catch (Exception ex)
                    {
                        updater?.Exception($"Failed to perform " + Info, ex);
                        return new ClientResult<IClientIdentity>(ex);
                    }
                }
            }
        }

        internal class LoginRequest : ApiRequest<NoResult>
        {
            private BaseConnectionApiService ApiService { get; }
            private bool IsInitial { get; }
            /// <summary>
            /// The text differs only by whether this is the initial login.
            /// </summary>
            public override string Info => IsInitial ? "Initial login request" : "Login request";

            public LoginRequest(BaseConnectionApiService apiService, bool isInitial) : base(ApiRequestContext.NoRetry)
            {
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
                IsInitial = isInitial;
            }

            public override async Task<ClientResult<NoResult>> ExecuteAsync()
            {
                using (var updater = Updater?.Snapshot())
                {
                    try
                    {
                        // IsInitial is forwarded through the helper to Context.LoginAsync.
                        var result = await ApiService._LoginAsync(updater, Cancel, IsInitial)
                            .ConfigureAwait(false);
                        return result.Derived(NoResult.Instance);
                    }
                    catch (Exception ex)
                    {
                        return new ClientResult<NoResult>(ex);
                    }
                }
            }
        }

        internal class SoftwareUpdateRequest : ApiRequest<ELTENOR.Model.SoftwareUpdate>
        {
            private BaseConnectionApiService ApiService { get; }
            private string AppId{ get; }
            /// <summary>
            /// Set only after a successful fetch, so the Performing message built before the fetch
            /// lacks version details that the Performed message then includes.
            /// </summary>
            private ELTENOR.Model.SoftwareUpdate Result { get; set; }
            public override string Info
            {
                get
                {
                    var info = "Software update check for " + AppId;
                    // E.g. version 2.1 appends " - Update version 2.1, " followed by the release
                    // date.
                    if (Result != null) info += string.Format(" - Update version {0}, {1}", Result.Version, Result.ReleaseDate);
                    return info;
                }
            }

            public SoftwareUpdateRequest(BaseConnectionApiService apiService, string appId)
                : base(ApiRequestContext.NoRetry)
            {
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
                AppId = appId;
            }

            public override async Task<ClientResult<ELTENOR.Model.SoftwareUpdate>> ExecuteAsync()
            {
                using (var updater = Updater?.SnapshotCount("Performing " + Info))
                {
                    try
                    {
                        // The DTO is returned where ELTENOR.Model.SoftwareUpdate is expected, so
                        // this DTO type must be assignable or convertible to it.
                        LorreTra.ApiServices.Dto.SoftwareUpdate result = await ApiService.Context.GetSoftwareUpdate(AppId, RequestContext).ConfigureAwait(false);
                        // A null reply counts as a failure rather than a successful empty result.
                        if (result == null) throw new ApiException($"No update details returned for " + AppId);
                        Result = result;
                        updater?.Success($"Performed " + Info);
                        return new ClientResult<ELTENOR.Model.SoftwareUpdate>(result);
                    }
                    catch (Exception ex)
                    {
                        updater?.Exception($"Failed to perform " + Info, ex);
                        return new ClientResult<ELTENOR.Model.SoftwareUpdate>(ex);
                    }
                }
            }
        }

        private ClientResult _Initialise(IProgressUpdater updater)
        {
            try
            {
                updater?.Count($"Initialising web service");

                // Checked before the context is touched, so no initialisation runs without a
                // location.
                if (Location == null) throw new ApiTraceException($"Invalid location");

                Context.Initialise();
                // An Initialise call that returns without leaving the context initialised is
                // treated as a failure.
                if (!Context.IsInitialised) throw new ApiException($"Not initialised");

                // Read after Context.Initialise, so the message reflects the region, version and
                // status the context holds at that point.
                var uri = UriNameRegion;
                if (!string.IsNullOrWhiteSpace(uri))
                {
                    updater?.Value($"Web service at {uri}");
                }
                else
                {
                    updater?.Value($"Web service initialised, no URI set");
                }

                // The success path reports through Value rather than Success.
                return new ClientResult();
            }
            catch (Exception ex)
            {
                updater?.Exception($"Web service initialisation failed", ex);
                return new ClientResult(ex);
            }
        }

        private ClientResult _Close(IProgressUpdater updater)
        {
            try
            {
                // UriNameRegion is read before and after Context.Close, so the two messages can
                // differ if Close changes the context's region, version or status.
                updater?.Count($"Closing web service at {UriNameRegion}");

                Context.Close();

                updater?.Success($"Closed web service at {UriNameRegion}");

                return ClientResult.Ok;
            }
            catch (Exception ex)
            {
                updater?.Exception($"Web service close failed", ex);
                return new ClientResult(ex);
            }
        }

        protected async Task<ClientResult> _IsAvailableAsync(IProgressUpdater updater, ICancel cancel)
        {
            try
            {
                updater?.Count($"Checking availability");

                // Unavailability surfaces as an exception from the context, which the catch below
                // converts into a failed result.
                await Context.CheckAvailableAsync(cancel).ConfigureAwait(false);

                var uri = UriNameRegion;
                if (!string.IsNullOrWhiteSpace(uri))
                {
                    updater?.Success($"Web service at {uri}");
                }
                else
                {
                    updater?.Success($"Web service initialised, no URI set");
                }

                return ClientResult.Ok;

            }
            catch (Exception ex)
            {
                updater?.Exception($"Web service not available at {UriNameRegion}", ex);
                return new ClientResult(ex);
            }
        }

        protected async Task<ClientResult> _LoginAsync(IProgressUpdater updater, ICancel cancel, bool isInitial)
        {
            try
            {
                // The user name is read before login only for the opening message and may still be
                // blank here.
                var userName = Context.ApiState.AuthenticationContext?.UserName;
                updater?.Count(string.IsNullOrWhiteSpace(userName) ? $"Logging in" : $"Logging in as {userName}");

                await Context.LoginAsync(cancel, isInitial).ConfigureAwait(false);

                // Re-read after login because the login can fill it in, e.g. blank before and
                // "user1" after gives "Logged in as user1".
                if (string.IsNullOrWhiteSpace(userName)) userName = Context.ApiState.AuthenticationContext?.UserName;
                updater?.Success(string.IsNullOrWhiteSpace(userName) ? $"Logged in" : $"Logged in as {userName}");

                return ClientResult.Ok;

            }
            catch (Exception ex)
            {
                updater?.Exception($"Web service login failed", ex);
                return new ClientResult(ex);
            }
        }
    }
}
