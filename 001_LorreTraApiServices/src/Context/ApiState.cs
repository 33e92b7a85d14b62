using System;
using System.Diagnostics;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using TraceSource = ELTENOR.Library.TraceSource;

namespace LorreTra.ApiServices.Context
{
    /// <summary>
    /// The API state context.
    /// </summary>
    public class ApiState : IApiState
    {
        /// <summary>
        /// API call trace source.
        /// </summary>
        public TraceSource Trace { get; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public Guid? TeamId { get => __TeamId; set => __TeamId = value; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public Guid? UserId { get => __UserId; set => __UserId = value; }
        /// <summary>
        /// The API client identity context.
        /// </summary>
        public IApiAuthentication Authentication { get; }
        /// <summary>
        /// The API client authentication context.
        /// </summary>
        public IApiAuthenticationContext AuthenticationContext { get; }
        /// <summary>
        /// The API client identity context factory.
        /// </summary>
        public IApiIdentityFactory ApiIdentityFactory { get; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public IApiLocation Location { get; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public IClientConfig Config { get; }
        /// <summary>
        /// Whether the scoped authentication and location have both been initialised.
        /// </summary>
        public bool IsInitialised
        {
            // Setting true is not enough; both Location and Authentication must also be set before
            // requests can build URIs.
            get => __IsInitialised && Location != null && Authentication != null;
            set => __IsInitialised = value;
        }
        /// <summary>
        /// If this API is allowed to make server requests - ie is online and configured.
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public string DataUri => Location?.DataUri;

        private bool __IsInitialised = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid? __TeamId = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid? __UserId = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="authentication">The API client identity context.</param>
        /// <param name="authenticationContext">The API client authentication context.</param>
        /// <param name="apiIdentityFactory">The optional API client identity context factory.</param>
        /// <param name="location">The location context.</param>
        /// <param name="config">The configuration instance</param>
        /// <param name="trace">Optional API call trace source</param>
        public ApiState(IApiAuthentication authentication, IApiAuthenticationContext authenticationContext, IApiIdentityFactory apiIdentityFactory, IApiLocation location, IClientConfig config, TraceSource trace = null)
        {
        this.Authentication = authentication;
            this.AuthenticationContext = authenticationContext;
            this.ApiIdentityFactory = apiIdentityFactory;
            this.Location = location;
            this.Config = config;
            // Without a trace source the shared API trace source is used, so Trace is never null.
            this.Trace = trace ?? ApiTrace.Source;
        }
    }
}
