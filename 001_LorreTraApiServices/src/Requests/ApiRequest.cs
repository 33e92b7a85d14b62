using System;
using System.Threading.Tasks;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel.Requests;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

namespace LorreTra.ApiServices.Requests
{
    /// <summary>
    /// General concrete version of a ClientRequest for a generic async Task function
    /// </summary>
    public abstract class ApiRequest<TResult> : ClientRequest<TResult>, IApiRequest<TResult>
    {
        /// <summary>
        /// Access the retry count
        /// </summary>
        public IApiRequestContext RequestContext { get; private set; }

        /// <summary>
        /// Create with the default retries
        /// </summary>
        public ApiRequest() => RequestContext = ApiRequestContext.DefaultRetries;

        /// <summary>
        /// Create with the request context
        /// </summary>
        public ApiRequest(IApiRequestContext requestContext) =>
            RequestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));

        /// <summary>
        /// Abstract inheritor for access to request cancellation
        /// </summary>
        public override ICancel Cancel
        {
            // Each context is immutable, so setting Cancel or RetryCount swaps in a new context
            // that keeps the other value.
            get => RequestContext?.Cancel;
            // If RequestContext is missing, the retry count falls back to 1, the same as
            // DefaultRetryCount.
            set => RequestContext = ApiRequestContext.FromValue(RequestContext?.RetryCount ?? 1, value);
        }

        /// <summary>
        /// Access the retry count
        /// </summary>
        public int RetryCount
        {
            get => RequestContext?.RetryCount ?? 1;
            set => RequestContext = ApiRequestContext.FromValue(value, RequestContext?.Cancel);
        }
    }
}
