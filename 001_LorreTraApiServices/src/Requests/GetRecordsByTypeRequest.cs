/*
 * Template for fetching all records of one entity type: subclasses supply GetRecordsAsync, and
 * ExecuteAsync reports progress and wraps the transfer result or any exception in a ClientResult.
 */
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Requests
{
    internal abstract class GetRecordsByTypeRequest : BaseLorreTraApiRequest<ClientTransferResult>
    {
        public GetRecordsByTypeRequest(BaseLorreTraApiService apiService, EntityType entityType) : base(apiService)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; }

        public override string Info => $"Get {EntityType.ToValueString("Plural")}";

        protected abstract Task<ClientTransferResult> GetRecordsAsync();

        public override async Task<ClientResult<ClientTransferResult>> ExecuteAsync()
        {
            using (var updater = Updater?.SnapshotCount($"Performing {Info}"))
            {
                try
                {
                    var tx = await GetRecordsAsync().ConfigureAwait(false);

                    // The progress state comes from tx.Result.Result; a null tx throws here inside
                    // the try and returns a failed result.
                    updater?.Value($"Performed {Info}", progressState: tx.Result.Result.ToProgressState(ProgressState.Success));

                    // Returned as Ok regardless of the transfer's inner result, which only shapes
                    // the progress state.
                    return new ClientResult<ClientTransferResult>(tx, ClientResultType.Ok);
                }
                catch (Exception ex)
                {
                    updater?.Exception($"Failed to perform {Info}", ex);
                    return new ClientResult<ClientTransferResult>(ex);
                }
            }
        }
    }
}
