/*
 * Holds the settings a client uses to identify itself to a security server: environment name,
 * server URI, client id, client secret and scope. Three shared static presets are built from the
 * private constants. Copy gives a separate instance that can be changed without touching a preset.
 * ToString renders the settings for display with the secret masked.
 */
using LorreTra.ApiServices.Interfaces;

namespace LorreTra.ApiServices.Context
{
    /// <summary>
    /// An API client identity context class.
    /// </summary>
    public class ApiIdentity : IApiIdentity
    {
        private const string PRIRAREL_ENVIRONMENT_PRODUCTION = "Production";
        private const string PRIRAREL_CLIENT_ID_PRODUCTION = "<production-client-id>";
        private const string PRIRAREL_CLIENT_SECRET_PRODUCTION = "<production-client-secret>";
        /// <summary>
        /// Space-separated scope list; the staging constant holds the same value, so the two match
        /// only while both are edited together.
        /// </summary>
        private const string PRIRAREL_SCOPE_PRODUCTION = "offline_access openid api.lorretra api.cloud";
        private const string PRIRAREL_ENVIRONMENT_STAGING = "Staging";
        private const string PRIRAREL_CLIENT_ID_STAGING = "<staging-client-id>";
        private const string PRIRAREL_CLIENT_SECRET_STAGING = "<staging-client-secret>";
        private const string PRIRAREL_SCOPE_STAGING = "offline_access openid api.lorretra api.cloud";
        /// <summary>
        /// Development has only its own environment name; its preset borrows every other value from
        /// the staging constants.
        /// </summary>
        private const string PRIRAREL_ENVIRONMENT_DEVELOPMENT = "Development";

        /// <summary>
        /// The presets are shared static instances whose properties have public setters, so callers
        /// needing altered settings should change a Copy instead.
        /// </summary>
        public static readonly ApiIdentity PrirarelProduction = new ApiIdentity
        {
            Environment = PRIRAREL_ENVIRONMENT_PRODUCTION,
            Uri = "https://security.example",
            ClientId = PRIRAREL_CLIENT_ID_PRODUCTION,
            ClientSecret = PRIRAREL_CLIENT_SECRET_PRODUCTION,
            Scope = PRIRAREL_SCOPE_PRODUCTION
        };
        public static readonly ApiIdentity PrirarelStaging = new ApiIdentity
        {
            Environment = PRIRAREL_ENVIRONMENT_STAGING,
            Uri = "https://security-staging.example",
            ClientId = PRIRAREL_CLIENT_ID_STAGING,
            ClientSecret = PRIRAREL_CLIENT_SECRET_STAGING,
            Scope = PRIRAREL_SCOPE_STAGING
        };
        /// <summary>
        /// Differs from the staging preset only in Environment.
        /// </summary>
        public static readonly ApiIdentity PrirarelDevelopment = new ApiIdentity
        {
            Environment = PRIRAREL_ENVIRONMENT_DEVELOPMENT,
            Uri = "https://security-staging.example",
            ClientId = PRIRAREL_CLIENT_ID_STAGING,
            ClientSecret = PRIRAREL_CLIENT_SECRET_STAGING,
            Scope = PRIRAREL_SCOPE_STAGING
        };

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string Environment { get; set; }
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string Uri { get; set; }
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string ClientSecret { get; set; }
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string Scope { get; set; }

        /// <summary>
        /// Returns a new copy of the current runtime settings.
        /// </summary>
        public ApiIdentity Copy()
        {
            // Member-wise copy of five string properties, so reassigning any property on the copy
            // leaves the source instance unchanged.
            return new ApiIdentity()
            {
                Environment = this.Environment,
                Uri = this.Uri,
                ClientId = this.ClientId,
                ClientSecret = this.ClientSecret,
                Scope = this.Scope,
            };
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // A non-empty secret prints as "***" and a null or empty one as nothing, so output
            // shows whether a secret is set without revealing it.
            return $"Environment={Environment}, Uri={Uri}, ClientId={ClientId}, ClientSecret={(string.IsNullOrEmpty(ClientSecret) ? "" : "***")}, Scope={Scope}";
        }
    }
}
