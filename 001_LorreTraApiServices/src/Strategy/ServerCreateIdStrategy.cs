/*
 * Supplies server-issued entity IDs for creates by caching them per entity type. QueueIds records
 * how many creates each type needs as pending demand. FetchIdAsync pops a cached ID, or on a miss
 * takes up to 32 of that demand, asks the server for that many through the api context, and caches
 * the reply with an expiry. The single shared instance holds the cache, and every read or write of
 * it is done under a lock on the dictionary. Failures come back as error results instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ApiServices.Strategy
{
    /// <summary>
    /// Server IDs follow the create ID strategy.
    /// </summary>
    public class ServerCreateIdStrategy : IApiCreateIdStrategy
    {
        /// <summary>
        /// The constructor is private, so this one instance, and the cache below, is shared by
        /// every caller of the strategy.
        /// </summary>
        public static IApiCreateIdStrategy Instance { get; } = new ServerCreateIdStrategy();

        /// <summary>
        /// Per-type state: fetched IDs paired with their expiry time, oldest first, and a count of
        /// IDs still wanted but not yet requested.
        /// </summary>
        private class CachedIdItem
        {
            public Queue<Tuple<EntityId, DateTime>> Ids { get; } = new Queue<Tuple<EntityId, DateTime>>();
            public int Remaining { get; set; } = 0;
        }

        /// <summary>
        /// Keyed by entity type; entries are added by _AddCachedIds and not removed by this class.
        /// </summary>
        private Dictionary<EntityType, CachedIdItem> _cachedIds { get; } =
            new Dictionary<EntityType, CachedIdItem>();

        private ServerCreateIdStrategy()
        {
        }

        /// <summary>
        /// Do we need to fetch an ID from the server.
        /// </summary>
        public bool IsFetchIdRequired(EntityType entityType)
        {
            // Athlete, AttributeType, AttributeValue, Recording and Test need server IDs; Trial
            // and every other type do not. _EntityFetchIdRequired holds the same table, so change
            // both together.
            return entityType switch
            {
                EntityType.Athlete => true,
                EntityType.AttributeType => true,
                EntityType.AttributeValue => true,
                EntityType.Recording => true,
                EntityType.Test => true,
                EntityType.Trial => false,
                _ => false
            };
        }

        /// <summary>
        /// Do we need to fetch an ID from the server.
        /// </summary>
        public async Task<ClientResult<EntityId>> FetchIdAsync(EntityType entityType, LorreTraApiContext apiContext,
            IApiRequestContext requestContext,
            IProgressUpdater updater)
        {
            try
            {
                // Anything that escapes _GetId is reported to the updater and returned as an error
                // result, so callers never see it thrown.
                return await _GetId(apiContext, updater, entityType, requestContext).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                updater?.Exception("Failed to retrieve IDs", ex);
                return new ClientResult<EntityId>(ex);
            }
        }

        /// <summary>
        /// Generate an ID if not otherwise necessary (shouldn't be for server create strategy but works anyway)
        /// </summary>
        public EntityId GenerateId(EntityType entityType, EntityId recordId)
        {
            // A record ID the caller already has is kept; otherwise a local ID is made without
            // asking the server.
            return recordId ?? EntityId.NewId(entityType);
        }

        /// <summary>
        /// Appends IDs with one shared expiry of now plus 3000 seconds and adds a positive
        /// remaining count to the pending demand. Passing null IDs only adds demand, as QueueIds
        /// does.
        /// </summary>
        private void _AddCachedIds(EntityType entity, List<EntityId> ids, int remaining)
        {
            lock (_cachedIds)
            {
                _cachedIds.TryInsert(entity, new CachedIdItem());
                var item = _cachedIds[entity];
                if (ids != null && ids.Count > 0)
                {
                    var expires = DateTime.UtcNow.AddSeconds(IDREQUEST_EXPIRESECONDS);
                    item.Ids.AddRange(ids.Select(id => Tuple.Create(id, expires)));
                }

                // A zero or negative remaining count leaves the demand unchanged, which also
                // absorbs a negative remainder from _FetchIds.
                if (remaining > 0) item.Remaining += remaining;
            }
        }

        /// <summary>
        /// Returns the oldest unexpired cached ID, or null when the type has none. Expired IDs met
        /// on the way are dropped for good.
        /// </summary>
        private EntityId _PopCachedId(EntityType entity)
        {
            lock (_cachedIds)
            {
                if (!_cachedIds.ContainsKey(entity)) return null;
                var item = _cachedIds[entity];
                if (item == null || item.Ids.Count == 0) return null;
                var id = item.Ids.Dequeue();

                //Lazy expiry cleanup
                var expiry = DateTime.UtcNow;
                // Example: the queue holds A (expired) then B (valid); A is discarded and B
                // returned. If every entry has expired, the queue is emptied and null is returned.
                while ((id != null) && (id.Item2 < expiry))
                    id = item.Ids.Count == 0 ? null : item.Ids.Dequeue();

                return id?.Item1;
            }
        }

        /// <summary>
        /// Takes the next chunk of pending demand. With Remaining 70, successive calls return 32
        /// (leaving 38), 32 (leaving 6), 6 (leaving 0), then 0.
        /// </summary>
        private int _PopRemainingIdCount(EntityType entity)
        {
            lock (_cachedIds)
            {
                if (!_cachedIds.ContainsKey(entity)) return 0;
                var item = _cachedIds[entity];
                if (item == null) return 0;
                if (!(item.Remaining > 0)) return 0;
                if (item.Remaining > IDREQUEST_CHUNK)
                {
                    item.Remaining -= IDREQUEST_CHUNK;
                    return IDREQUEST_CHUNK;
                }

                var last = item.Remaining;
                item.Remaining = 0;
                return last;
            }
        }

        /// <summary>
        /// ID Fetch chunk size to try and avoid a ID request bottleneck
        /// </summary>
        private const int IDREQUEST_CHUNK = 32;

        /// <summary>
        /// ID fetch expiry time (seconds) so don't pick up stale ids
        /// </summary>
        private const int IDREQUEST_EXPIRESECONDS = 3000;


        /// <summary>
        /// Do we need to fetch an ID for the entity type
        /// </summary>
        /// <param name="entity">The entity type</param>
        /// <returns>True if fetch id is required</returns>
        protected bool _EntityFetchIdRequired(EntityType entity)
        {
            // Same table as IsFetchIdRequired; this copy drives PreCreateCount and QueueIds.
            return entity switch
            {
                EntityType.Athlete => true,
                EntityType.AttributeType => true,
                EntityType.AttributeValue => true,
                EntityType.Recording => true,
                EntityType.Test => true,
                EntityType.Trial => false,
                _ => false
            };
        }

        /// <summary>
        /// Support pre-fetching of IDs (if any are required) for a transfer input block
        /// </summary>
        public int PreCreateCount(ClientTransferInput input)
            => input.Actions.Count(a => _EntityFetchIdRequired(a.Entity) 
                                        && a.Update == UpdateType.Created 
                                        && a.Sync?.EntityId == null 
                                        && !a.IsError);

        /// <summary>
        /// Queue entities into ID generation ready for transfer actions 
        /// </summary>
        public void QueueIds(ClientTransferInput input)
        {
            // A null input or one with no created records queues nothing.
            var createdCount = input?.CreatedCount ?? 0;
            if (createdCount <= 0) return;
            // Demand is counted per entity type found in the changes, so each type keeps its own
            // Remaining.
            foreach (var entity in input.Changes.ToTypeList())
            {
                if (!_EntityFetchIdRequired(entity))
                    continue;
                // Media types add no demand here, so for them a cache miss with no other queued
                // demand fetches a single ID.
                if (entity.IsMedia()) continue; //Special handling of media sets is required
                // Unlike PreCreateCount, this count also includes creates that already carry a
                // sync entity ID.
                var count = input.Actions.Count(a =>
                    (a.Entity == entity) && (a.Update == UpdateType.Created) &&
                    (!a.IsError));
                if (count == 0) continue;
                _AddCachedIds(entity, null, count);
            }
        }

        /// <summary>
        /// Fetch a block of ids for a given entity
        /// </summary>
        protected async Task<ClientResult<int>> _FetchIds(LorreTraApiContext apiContext,
            IProgressUpdater updater, EntityType entity, int count,
            IApiRequestContext requestContext)
        {
            try
            {
                // A count below one becomes an error result before any server call.
                if (count < 1)
                    throw new ApiTraceException("Invalid ID pre-fetch count for " + entity.ToValueString());
                var lcount = count;
                // At most 32 IDs are requested per call; for a count of 70, this asks for 32.
                var reqcount = (lcount > IDREQUEST_CHUNK) ? IDREQUEST_CHUNK : lcount;
                updater?.Update(
                    $"Requesting {reqcount} ID{(reqcount == 1 ? "" : "s")} for {entity.ToValueString(count == 1 ? "" : "Plural")}");

                List<Guid> ids;
                // Each supported type has its own fetch call on the api context; any other type,
                // Trial included, fails as unsupported.
                switch (entity)
                {
                    case EntityType.AttributeType:
                        ids = await apiContext.FetchAttributeTypeIds(new IdsRequest() {Count = reqcount}, requestContext)
                            .ConfigureAwait(false);
                        break;
                    case EntityType.AttributeValue:
                        ids = await apiContext.FetchAttributeValueIds(new IdsRequest() {Count = reqcount}, requestContext)
                            .ConfigureAwait(false);
                        break;
                    case EntityType.Athlete:
                        ids = await apiContext.FetchAthleteIds(new IdsRequest() {Count = reqcount}, requestContext)
                            .ConfigureAwait(false);
                        break;
                    case EntityType.Recording:
                        ids = await apiContext.FetchRecordingIds(new IdsRequest() {Count = reqcount}, requestContext)
                            .ConfigureAwait(false);
                        break;
                    case EntityType.Test:
                        ids = await apiContext.FetchTestIds(new IdsRequest() {Count = reqcount}, requestContext)
                            .ConfigureAwait(false);
                        break;
                    default:
                        throw new ApiTraceException("Unsupported ID pre-fetch for " + entity.ToValueString());
                }

                if ((ids == null) || (ids.Count == 0))
                    throw new ApiTraceException("Failed to pre-fetch IDs for " + entity.ToValueString());
                // Empty GUIDs from the server are dropped before being wrapped as entity IDs, so a
                // reply holding only empty GUIDs is an error.
                var rids = ids.Where(id => id != Guid.Empty).Select(id => EntityId.FromValue(entity, id)).ToList();
                if ((rids == null) || (rids.Count == 0))
                    throw new ApiTraceException("Failed to convert pre-fetch IDs for " + entity.ToValueString());
                var rcount = rids.Count;
                // Whatever was needed but not received goes back into pending demand. A count of
                // 70 with 32 received adds 38 to Remaining. If more than the count arrives, the
                // negative remainder is ignored.
                lcount -= rcount;
                _AddCachedIds(entity, rids, lcount);
                var message = $"Fetched {rcount} ID{(rcount == 1 ? "" : "s")} for {entity.ToValueString(count == 1 ? "" : "Plural")}";
                updater?.Information(message);
                return new ClientResult<int>(ClientResultType.Ok, message, rcount);
            }
            catch (Exception ex)
            {
                // Errors, including those thrown above, go to the updater and come back as an
                // error result that carries the exception.
                updater?.ExceptionValue(ex.Message, ex);
                return new ClientResult<int>(ex);
            }
        }

        /// <summary>
        /// Get the next available ID off the queue.
        /// </summary>
        protected async Task<ClientResult<EntityId>> _GetId(LorreTraApiContext apiContext,
            IProgressUpdater updater, EntityType entity,
            IApiRequestContext requestContext)
        {
            // Try the cache first; an unexpired queued ID means no server call.
            var id = _PopCachedId(entity);
            if (id != null) return new ClientResult<EntityId>(id, ClientResultType.Ok);
            //Implicit request
            var count = _PopRemainingIdCount(entity);
            // With no pending demand, a miss still fetches one ID.
            if (!(count > 0)) count = 1;
            updater?.Count(
                $"Requesting {count} ID{(count == 1 ? "" : "s")} for {entity.ToValueString(count == 1 ? "" : "Plural")}");
            var result = await _FetchIds(apiContext, updater, entity, count, requestContext).ConfigureAwait(false);
            // A failed fetch passes its error through as an EntityId result.
            if (result.IsError) return result.Derived<EntityId>();
            // The fetched IDs were cached, so they are popped here. If none is left by this point,
            // the error result below is returned.
            id = _PopCachedId(entity);
            if (id != null) return new ClientResult<EntityId>(id, ClientResultType.Ok);
            return new ClientResult<EntityId>(new ApiTraceException("Failed to pop a fetched ID"));
        }
    }
}
