using ELTENOR.Library.Interfaces;
using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Retry count and cancel given to a request.
    /// </summary>
    public interface IApiRequestContext
    {
        int RetryCount { get; }
        ICancel Cancel { get; }
    }

    /// <summary>
    /// A client request run against the API, with its request context.
    /// </summary>
    public interface IApiRequest<TResult> : IClientRequest<TResult>
    {
        IApiRequestContext RequestContext { get; }
        int RetryCount { get; set; }
    }
}
