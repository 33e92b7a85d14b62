/*
 * Declares a cache set class that uses `EntityId` for both generic arguments of its base and adds
 * no members of its own.
 */
using ELTENOR.Model;

namespace ELTENOR.Client
{
    internal class ClientCacheEntityIdEntityIdSet : ClientCacheMapSet<EntityId, EntityId>
    {
    }
}
