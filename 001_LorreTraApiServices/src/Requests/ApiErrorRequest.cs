/*
 * A request that performs no call and only reports a fixed error: it logs Message through the
 * updater and returns a ClientResult built from that message.
 */
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using ELTENOR.Library;
using System;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Requests
{
    public class ApiErrorRequest<TResult> : ApiRequest<TResult> where TResult : class
    {
        /// <summary>
        /// Uses ApiRequestContext.DefaultRetries as the request context.
        /// </summary>
        public ApiErrorRequest(string info, string message) : this(info, message, ApiRequestContext.DefaultRetries)
        { }

        public ApiErrorRequest(string info, string message, IApiRequestContext requestContext) : base(requestContext)
        {
            Info = info;
            Message = message;
        }

        private string Message { get; }

        public override string Info { get; }

        /// <summary>
        /// Runs synchronously; anything thrown by the updater is returned as a faulted task rather
        /// than thrown to the caller directly.
        /// </summary>
        public override Task<ClientResult<TResult>> ExecuteAsync()
        {
            try
            {
                using (var updater = Updater?.SnapshotCount())
                {
                    updater?.Error(Message);
                    return Task.FromResult(new ClientResult<TResult>(Message));
                }
            }
            catch (Exception ex)
            {
                return Task.FromException<ClientResult<TResult>>(ex);
            }
        }
    }
}
