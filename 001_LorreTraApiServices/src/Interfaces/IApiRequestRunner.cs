using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Sends a request with retries and a new login on 401, returning the body text or copying it
    /// into a stream.
    /// </summary>
    public interface IApiRequestRunner
    {
        Task<string> Request(IApiState apiState, HttpClient client, HttpRequestMessage request, Func<HttpContent> contentFunc,
            IApiRequestContext requestContext, Action<HttpResponseMessage> responseAction = null, [CallerMemberName] string caller = null);

        Task RequestStream(IApiState apiState, HttpClient client, HttpRequestMessage request, Func<HttpContent> contentFunc,
            IApiRequestContext requestContext, Stream stream, [CallerMemberName] string caller = null);
    }
}
