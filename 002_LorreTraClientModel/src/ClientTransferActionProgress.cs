/*
 * Tracks progress for a client transfer, one entity type at a time. A counter for each type,
 * created when first needed, moves up one step per call. The total for a type is the sum of the
 * transfer's counts for that type.
 */
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
    public class ClientTransferActionProgress : IClientActionProgress
    {
        private ClientTransferBase Transfer { get; }
        private bool IsIncludeRemoved { get; }
        private bool IsIncludeQueried { get; }

        #region EntityType Members

        private Dictionary<EntityType, int> _TypeCounter = null;

        public ClientTransferActionProgress(ClientTransferBase transfer, bool isIncludeRemoved = true, bool isIncludeQueried = false)
        {
            Transfer = transfer;
            IsIncludeRemoved = isIncludeRemoved;
            IsIncludeQueried = isIncludeQueried;
        }

        public int EntityProgressValue(EntityType entity, bool incValue = true)
        {
            _TypeCounter ??= new Dictionary<EntityType, int>();
            // The first call for a type returns 1. With incValue false the current value comes
            // back unchanged, but an entry of 0 is still written for a type not seen before.
            return _TypeCounter[entity] = _TypeCounter.FindValue(entity, 0) + (incValue ? 1 : 0);
        }

        public int EntityProgressCount(EntityType entity)
        {
            var entityCount = Transfer.GetCreatedCount(entity) + Transfer.GetModifiedCount(entity) +
                              Transfer.GetHiddenCount(entity) + Transfer.GetUnhiddenCount(entity) +
                              Transfer.GetOtherCount(entity);
            // Removed counts join the total unless the constructor turns them off, and queried
            // counts join only when it turns them on; with 3 created, 2 modified and 1 removed,
            // the defaults give 6.
            if (IsIncludeRemoved)
            {
                entityCount += Transfer.GetRemovedCount(entity);
            }

            if (IsIncludeQueried)
            {
                entityCount += Transfer.GetQueriedCount(entity);
            }

            return entityCount;
        }

        #endregion
    }
}
