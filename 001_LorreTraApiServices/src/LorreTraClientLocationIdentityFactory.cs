using System;
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices
{
    /// <summary>
    /// The identity to sign in with for a cloud client location: the preset of its environment,
    /// and for a customer location the identity server, scope and client from its Extra string
    /// (which reads as its Server when no Extra is set).
    /// </summary>
    public class LorreTraClientLocationIdentityFactory : IApiIdentityFactory
    {
        public ClientLocation ClientLocation { get; }

        public LorreTraClientLocationIdentityFactory(ClientLocation location)
        {
            ClientLocation = location ?? throw new ArgumentNullException(nameof(location));
        }

        public IApiIdentity CreateIdentity()
        {
            var extra = ClientLocation.ExtractedExtra;
            var serverType = ClientLocation.Type switch
            {
                ClientLocationType.WebService => ClientLocationServerType.Production,
                ClientLocationType.StagingWebService => ClientLocationServerType.Staging,
                ClientLocationType.DevelopmentWebService => ClientLocationServerType.Development,
                _ => extra?.ServerType ?? ClientLocationServerType.None,
            };

            // A customer service without its own identity server uses the staging one.
            var identity = (serverType switch
            {
                ClientLocationServerType.Production => ApiIdentity.PrirarelProduction,
                ClientLocationServerType.Development => ApiIdentity.PrirarelDevelopment,
                _ => ApiIdentity.PrirarelStaging,
            }).Copy();

            if (extra != null)
            {
                identity.Uri = extra.IdentityServer ?? identity.Uri;
                identity.Scope = extra.Scope ?? identity.Scope;
                identity.ClientId = extra.ClientId ?? identity.ClientId;
                identity.ClientSecret = extra.ClientSecret ?? identity.ClientSecret;
            }
            return identity;
        }
    }
}
