/*
 * Specialises the key-to-set map for entity ids, keying each id by its own entity type so callers
 * pass only the id. A null id maps to EntityType.None, and the base class then rejects it and
 * returns false.
 */
using ELTENOR.Model;
using ELTENOR.Library;


namespace ELTENOR.Client
{
    internal class ClientCacheTypeEntityIdSet : ClientCacheMapSet<EntityType, EntityId>
    {
        public bool Contains(EntityId entityId)
        {
            return Contains(entityId?.Entity ?? EntityType.None, entityId);
        }

        public bool Add(EntityId entityId)
        {
            return Add(entityId?.Entity ?? EntityType.None, entityId);
        }

        public bool Remove(EntityId entityId)
        {
            return Remove(entityId?.Entity ?? EntityType.None, entityId);
        }

        public bool Update(EntityId entityId, bool add)
        {
            return Update(entityId?.Entity ?? EntityType.None, entityId, add);
        }
    }
}
