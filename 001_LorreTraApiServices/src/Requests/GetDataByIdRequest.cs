/*
 * Template for fetching data by record id: subclasses supply GetDataAsync, and ExecuteAsync adds
 * the id check, progress reporting and conversion of any failure into a failed ClientResult.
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
    internal abstract class GetDataByIdRequest<TResult> : BaseLorreTraApiRequest<TResult> where TResult : class
    {

        public GetDataByIdRequest(BaseLorreTraApiService apiService, EntityId recordId) : base(apiService)
        {
            RecordId = recordId;
        }


        public EntityId RecordId { get; }

        /// <summary>
        /// With no RecordId, the default EntityType names the text.
        /// </summary>
        public override string Info => $"Get {(RecordId?.Entity ?? default(EntityType)).ToValueString()} Data";

        protected abstract Task<ClientResult<TResult>> GetDataAsync();

        public override async Task<ClientResult<TResult>> ExecuteAsync()
        {
            using (var updater = Updater?.SnapshotCount($"Performing {Info}", 1, null, ProgressLogged.No))
            {
                try
                {
                    // A null id throws inside the try, so it comes back as a failed result, not a
                    // faulted task.
                    if (RecordId == null)
                        throw new ApiTraceException("Invalid record ID");

                    var result = await GetDataAsync().ConfigureAwait(false);

                    // Whatever ThrowIfErrorOrNoValue throws also lands in the catch and becomes a
                    // failed result.
                    result.ThrowIfErrorOrNoValue();

                    updater?.Value($"Performed {Info}", progressState: result.Result.ToProgressState(ProgressState.Success));

                    return result;
                }
                catch (Exception ex)
                {
                    updater?.Exception($"Failed to perform {Info}", ex);
                    return new ClientResult<TResult>(ex);
                }
            }
        }
    }
}
