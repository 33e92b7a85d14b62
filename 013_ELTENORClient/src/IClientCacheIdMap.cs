/*
 * Internal map pairing a main EntityId with a local one; removal goes by the local id.
 */
using ELTENOR.Model;

namespace ELTENOR.Client
{
    internal interface IClientCacheIdMap
    {
        void Add(EntityId mainId, EntityId localId);

        bool RemoveLocal(EntityId localId);
    }

}
