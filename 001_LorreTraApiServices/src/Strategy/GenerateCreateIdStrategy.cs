using System;
using System.Threading.Tasks;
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
	public class GenerateCreateIdStrategy : IApiCreateIdStrategy
	{
		public static IApiCreateIdStrategy Instance { get; } = new GenerateCreateIdStrategy();
        
		private GenerateCreateIdStrategy()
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
			// Callers must check IsFetchIdRequired first, because fetching is not supported and
			// the task comes back faulted.
			return Task.FromException<ClientResult<EntityId>>(new InvalidOperationException("ID fetch not required"));
		}

		/// <summary>
		/// We always genreate an ID
		/// </summary>
		public EntityId GenerateId(EntityType entityType, EntityId recordId)
		{
			// The recordId argument is ignored, so every call gives a new ID even when the record
			// already has one.
			return EntityId.NewId(entityType);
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
