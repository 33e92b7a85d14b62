using System.Net.Http;
using System.Threading.Tasks;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Where providers look for firmware updates: the cloud data server and an HTTP client signed
    /// in to it.
    /// </summary>
    public interface IProviderFirmwareSource
    {
        /// <summary>
        /// Gets the base address of the server.
        /// </summary>
        string ApiUri { get; }

        /// <summary>
        /// Creates an HTTP client that sends the current access token; the caller disposes it.
        /// </summary>
        Task<HttpClient> CreateHttpClientAsync();
    }
}
