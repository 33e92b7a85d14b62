using System;
using System.Linq;
using System.Threading.Tasks;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ApiServices.Strategy
{
    /// <summary>
    /// Client IDs follow the create ID strategy
    /// </summary>
    public class ClientCreateIdStrategy : IApiCreateIdStrategy
    {
        public static IApiCreateIdStrategy Instance { get; } = new ClientCreateIdStrategy();
        
        private ClientCreateIdStrategy()
        {
        }

        /// <summary>
        /// Do we need to fetch an ID from the server.
        /// </summary>
        public bool IsFetchIdRequired(EntityType entityType) => false;

        /// <summary>
        /// Do we need to fetch an ID from the server.
        /// </summary>
        public Task<ClientResult<EntityId>> FetchIdAsync(EntityType entityType, LorreTraApiContext apiContext,
            IApiRequestContext requestContext,
            IProgressUpdater updater)
        {
            // Callers must check IsFetchIdRequired first, because this strategy never fetches and
            // returns a faulted task instead of throwing synchronously.
            return Task.FromException<ClientResult<EntityId>>(new InvalidOperationException("ID fetch not required"));
        }

        /// <summary>
        /// We can still generate an ID as a backup (else create should fail anyway)
        /// </summary>
        public EntityId GenerateId(EntityType entityType, EntityId recordId)
        {
            // A record ID the caller already has is kept, and a fresh ID is made only when none is
            // given.
            return recordId ?? EntityId.NewId(entityType);
        }

        /// <summary>
        /// No IDs to pre fetch
        /// </summary>
        public int PreCreateCount(ClientTransferInput input) => 0;

        /// <summary>
        /// No IDs to queue
        /// </summary>
        public void QueueIds(ClientTransferInput input)
        {
        }
    }
}
