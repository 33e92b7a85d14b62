using LorreTra.ApiServices.Interfaces;
using ELTENOR.Library.Interfaces;

namespace LorreTra.ApiServices.Requests
{
    /// <summary>
    /// Context given to methods to request cancellation and keep track of retry count
    /// </summary>
    public class ApiRequestContext : IApiRequestContext
    {
        /// <summary>
        /// No retries
        /// </summary>
        public static ApiRequestContext NoRetry { get; } = new ApiRequestContext(0, null);

        /// <summary>
        /// One retry
        /// </summary>
        public static ApiRequestContext OneRetry { get; } = new ApiRequestContext(1, null);

        /// <summary>
        /// Two retries
        /// </summary>
        public static ApiRequestContext TwoRetries { get; } = new ApiRequestContext(2, null);
        

        public static ApiRequestContext FromValue(bool isRetry, ICancel cancel) =>
            FromValue(isRetry ? 1 : 0, cancel);
        /// <summary>
        /// Contexts without a cancel token for 0 to 2 retries reuse the shared instances. A context
        /// with a cancel token is always new because it holds per-request state.
        /// </summary>
        public static ApiRequestContext FromValue(int retryCount, ICancel cancel)
        {
            if ((cancel != null)) return new ApiRequestContext(retryCount, cancel);
            return retryCount switch
            {
                0 => NoRetry,
                1 => OneRetry,
                2 => TwoRetries,
                _ => new ApiRequestContext(retryCount, null)
            };
        }
        
        /// <summary>
        /// Default number of retries
        /// </summary>
        public const int DefaultRetryCount = 1;

        /// <summary>
        /// Maximum number of retries
        /// </summary>
        public const int MaxRetryCount = 2;

        /// <summary>
        /// Default number of retries
        /// </summary>
        public static ApiRequestContext DefaultRetries { get; } = FromValue(DefaultRetryCount, null);
        
        /// <summary>
        /// Max number of retries
        /// </summary>
        public static ApiRequestContext MaxRetries { get; } = FromValue(MaxRetryCount, null);

        /// <summary>
        /// No retry cancellable
        /// </summary>
        public static ApiRequestContext NoRetryCancel(ICancel cancel) => FromValue(0, cancel);

        /// <summary>
        /// One retry cancellable
        /// </summary>
        public static ApiRequestContext OneRetryCancel(ICancel cancel) => FromValue(1, cancel);

        /// <summary>
        /// Two retries cancellable
        /// </summary>
        public static ApiRequestContext TwoRetriesCancel(ICancel cancel) => FromValue(2, cancel);

        /// <summary>
        /// Default retries cancellable
        /// </summary>
        public static ApiRequestContext DefaultRetriesCancel(ICancel cancel) => FromValue(1, cancel);

        /// <summary>
        /// Max retries cancellable
        /// </summary>
        public static ApiRequestContext MaxRetriesCancel(ICancel cancel) => FromValue(2, cancel);

        /// <summary>
        /// Returns the number of retry attempts for this request.
        /// </summary>
        public int RetryCount { get; }

        /// <summary>
        /// Allow a request to be cancelled
        /// </summary>
        public ICancel Cancel { get; }

        /// <summary>
        /// Initialise cancellable
        /// </summary>
        private ApiRequestContext(int retryCount, ICancel cancel)
        {
            // Retries are clamped to the range 0 to MaxRetryCount.
            RetryCount = retryCount <= 0 ? 0 : retryCount > MaxRetryCount ? MaxRetryCount : retryCount;
            Cancel = cancel;
        }

        /// <summary>
        /// ToString override
        /// </summary>
        public override string ToString()
        {
            return (RetryCount == 0 ? "No Retries" : RetryCount == 1 ? "One Retry" : $"{RetryCount} Retries") +
                   ((Cancel != null) ? ", Cancellable" : "");
        }
    }
}
