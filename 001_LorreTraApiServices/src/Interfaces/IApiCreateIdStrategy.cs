using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// How the ids of created records are made: by the client, generated, or fetched from the
    /// server.
    /// </summary>
    public interface IApiCreateIdStrategy
    {
        bool IsFetchIdRequired(EntityType entityType);
        Task<ClientResult<EntityId>> FetchIdAsync(EntityType entityType, LorreTraApiContext apiContext, IApiRequestContext requestContext, IProgressUpdater updater);
        EntityId GenerateId(EntityType entityType, EntityId recordId);
        int PreCreateCount(ClientTransferInput input);
        void QueueIds(ClientTransferInput input);
    }
}
