/*
 * Copies location, identity and authentication values into one immutable snapshot at construction,
 * so later changes to the source objects are not seen. Any of the three sources may be null, and
 * then its strings become null, its Guids Guid.Empty and its times DateTime.MinValue.
 */
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel.Interfaces;
using System;

namespace LorreTra.ApiServices.Internal
{
    public class ClientIdentity : IClientIdentity
    {
        public ClientIdentity(IApiLocation apiLocation, IApiIdentity apiIdentity, IApiAuthenticationContext apiAuthenticationContext)
        {
            DataUri = apiLocation?.DataUri;
            TeamId = apiLocation?.TeamId ?? Guid.Empty;
            UserId = apiLocation?.UserId ?? Guid.Empty;
            IdentityUri = apiIdentity?.Uri;
            ClientId = apiIdentity?.ClientId;
            ClientSecret = apiIdentity?.ClientSecret;
            Scope = apiIdentity?.Scope;
            UserName = apiAuthenticationContext?.UserName;
            AccessToken = apiAuthenticationContext?.AccessToken;
            RefreshToken = apiAuthenticationContext?.RefreshToken;
            // With no authentication context, ExpiresUTC and UpdatedUTC are DateTime.MinValue, a
            // time already past, while AccessToken and RefreshToken are null.
            ExpiresUTC = apiAuthenticationContext?.ExpiresUTC ?? DateTime.MinValue;
            UpdatedUTC = apiAuthenticationContext?.UpdatedUTC ?? DateTime.MinValue;
        }

        public string DataUri { get; }
        public Guid TeamId { get; }
        public Guid UserId { get; }
        public string IdentityUri { get; }
        public string ClientId { get; }
        public string ClientSecret { get; }
        public string Scope { get; }
        public string UserName { get; }
        public string AccessToken { get; }
        public string RefreshToken { get; }
        public DateTime ExpiresUTC { get; }
        public DateTime UpdatedUTC { get; }
    }
}
