/*
 * Template for fetching one record by id: subclasses supply GetRecordAsync, and ExecuteAsync
 * checks the id and the returned action, reports progress and wraps the outcome in a ClientResult.
 */
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Requests
{
    internal abstract class GetRecordByIdRequest : BaseLorreTraApiRequest<ClientActionResult>
    {
        public GetRecordByIdRequest(BaseLorreTraApiService apiService, EntityId recordId) : base(apiService)
        {
            RecordId = recordId;
        }


        public EntityId RecordId { get; }

        public override string Info => $"Get {(RecordId?.Entity ?? default(EntityType)).ToValueString()}";

        protected abstract Task<ClientActionResult> GetRecordAsync();

        /// <summary>
        /// The updater is disposed when the method returns, after success or failure has been
        /// reported to it.
        /// </summary>
        public override async Task<ClientResult<ClientActionResult>> ExecuteAsync()
        {
            using (var updater = Updater?.SnapshotCount($"Performing {Info}"))
            {
                try
                {
                    // Both checks throw inside the try, so a null id or a null action returns a
                    // failed result instead of faulting.
                    if (RecordId == null)
                        throw new ApiTraceException("Invalid record ID");

                    var action = await GetRecordAsync().ConfigureAwait(false);
                    if (action == null)
                        throw new ApiTraceException($"No result returned for {Info}");

                    updater?.Value($"Performed {Info}", progressState: action.ResultType.ToProgressState(ProgressState.Success));

                    // The result is always Ok once an action exists; action.ResultType only
                    // affects the reported progress state.
                    return new ClientResult<ClientActionResult>(action, ClientResultType.Ok);
                }
                catch (Exception ex)
                {
                    updater?.Exception($"Failed to perform {Info}", ex);
                    return new ClientResult<ClientActionResult>(ex);
                }
            }
        }
    }
}
