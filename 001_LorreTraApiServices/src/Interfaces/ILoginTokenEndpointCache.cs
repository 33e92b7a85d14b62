using System.Threading;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// The token and user-info endpoints of an identity server, from its discovery document.
    /// </summary>
    public interface ILoginTokenEndpointCache
    {
        Task<string> GetLoginTokenEndpointAsync(string uri, CancellationToken cancellationToken);
        Task<string> GetUserInfoEndpointAsync(string uri, CancellationToken cancellationToken);
    }
}
