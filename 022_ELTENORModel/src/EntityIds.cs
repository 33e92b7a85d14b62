/*
 * Event argument types carry one EntityId or a set of them, and a comparer orders EntityId values
 * by their Entity value first and then by Id.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;

namespace ELTENOR.Model
{
    public class EntityIdEventArgs : EventArgs
    {
        public EntityId EntityId { get; }

        public EntityIdEventArgs(EntityId entityId)
        {
            EntityId = entityId;
        }
    }

    public class EntityIdHashSetEventArgs : EventArgs
    {
        public HashSet<EntityId> EntityIds { get; }

        public EntityIdHashSetEventArgs(IEnumerable<EntityId> entityIds)
        {
            // A null sequence gives an empty set, so handlers never receive a null EntityIds.
            EntityIds = entityIds?.ToHash() ?? new HashSet<EntityId>();
        }
    }

    /// <summary>
    /// Class used for efficiently ordering EntityId values.
    /// </summary>
    public class EntityIdComparer: IComparer<EntityId>
    {
        public int Compare(EntityId x, EntityId y)
        {
            // This also covers two nulls, which compare equal; a single null sorts first.
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            if (x == y)
                return 0;
            // The Entity enum is compared by its numeric value, and Id only breaks ties within the
            // same Entity.
            if (x.Entity != y.Entity)
                return (int)x.Entity < (int)y.Entity ? -1 : 1;
            return x.Id.CompareTo(y.Id);
        }
    }
}
