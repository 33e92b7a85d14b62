using System;
using System.Net.Http;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Builds the HttpClient for a request, with or without the login token and team.
    /// </summary>
    public interface IApiClientFactory
    {
        HttpClient CreateClient(IApiAuthentication authentication, IApiAuthenticationContext authenticationContext, Guid teamId);
        HttpClient CreateClientNoTeam(IApiAuthentication authentication, IApiAuthenticationContext authenticationContext);
        HttpClient CreateClientNoLoginNoTeam();
    }
}
