/*
 * Keeps a many-to-many association between main entity ids and local entity ids, using one
 * dictionary per direction so lookups work from either side. Add writes each pair into both
 * dictionaries and keeps, per direction, a count of the distinct pairs stored. IsEmpty, IsSingular
 * and ToString compare those counts with the dictionary key counts. Lookups return the stored
 * lists or a shared empty list, and the FindOther methods walk one hop across both dictionaries to
 * collect the ids that share a partner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ELTENOR.Model;
using ELTENOR.Library;


namespace ELTENOR.Client
{
    internal class ClientCacheIdMultiMap : IClientCacheIdMap
    {
        /// <summary>
        /// Shared read-only result for lookups that find no list, so callers never receive null.
        /// </summary>
        private readonly IReadOnlyList<EntityId> _emptyList = new List<EntityId>();


        //  Properties..............................................

        private Dictionary<EntityId, List<EntityId>> _mainToLocal { get; } =
                                    new Dictionary<EntityId, List<EntityId>>();

        private Dictionary<EntityId, List<EntityId>> _localToMain { get; } =
                                    new Dictionary<EntityId, List<EntityId>>();

        /// <summary>
        /// Number of distinct pairs stored in each direction, as opposed to the number of keys
        /// given by each dictionary's Count.
        /// </summary>
        private int _mainToLocalCount;
        private int _localToMainCount;


        //  Methods.................................................

        public void Clear()
        {
            _mainToLocalCount = 0;
            _mainToLocal?.Clear();

            _localToMainCount = 0;
            _localToMain?.Clear();
        }

        public bool IsEmpty => _mainToLocalCount == 0 && _localToMainCount == 0;

        /// <summary>
        /// True when every key holds exactly one id, since a key's list is never empty. After
        /// Add(A,x) and Add(A,y), the main side has 1 key but a count of 2, so this is false.
        /// </summary>
        public bool IsSingular => _mainToLocal.Count == _mainToLocalCount &&
                                  _localToMain.Count == _localToMainCount;


        public void Add(EntityId mainId, EntityId localId)
        {
            // A pair with either id null is ignored and leaves the counts unchanged.
            if (mainId == null || localId == null)
                return;

            // The count is raised first and lowered again in the duplicate branch, so it only
            // grows when the pair is new to this direction.
            _mainToLocalCount++;
            List<EntityId> ids = _mainToLocal.FindValue(mainId);
            if (ids == null)
            {
                _mainToLocal[mainId] = (new List<EntityId> { localId });
            }
            else if (!ids.Contains(localId))
            {
                ids.Add(localId);
            }
            else
            {
                _mainToLocalCount--;
            }

            _localToMainCount++;
            ids = _localToMain.FindValue(localId);
            if (ids == null)
            {
                _localToMain[localId] = (new List<EntityId> { mainId });
            }
            else if (!ids.Contains(mainId))
            {
                ids.Add(mainId);
            }
            else
            {
                _localToMainCount--;
            }
        }

        public bool RemoveLocal(EntityId localId)
        {
            return false;
        }

        public IReadOnlyList<EntityId> FindMainIds(EntityId localId)
        {
            // Returns the stored list itself, not a copy, so it reflects later Adds to the same
            // key.
            IReadOnlyList<EntityId> ids = _localToMain.FindValue(localId);
            return (ids ?? _emptyList);
        }

        public IReadOnlyList<EntityId> FindLocalIds(EntityId mainId)
        {
            IReadOnlyList<EntityId> ids = _mainToLocal.FindValue(mainId);
            return (ids ?? _emptyList);
        }

        public List<EntityId> FindMainOtherIds(EntityId mainId)
        {
            // The starting id comes first, followed by every main id that shares any of its local
            // ids. With A→x and B→x, FindMainOtherIds(A) gives A then B. Only one hop is followed.
            List<EntityId> ids = new List<EntityId> { mainId };
            foreach (EntityId localId in FindLocalIds(mainId))
            {
                ids.AddRangeDistinct(FindMainIds(localId));
            }
            return ids;
        }

        public List<EntityId> FindLocalOtherIds(EntityId localId)
        {
            List<EntityId> ids = new List<EntityId> { localId };
            foreach (EntityId mainId in FindMainIds(localId))
            {
                ids.AddRangeDistinct(FindLocalIds(mainId));
            }
            return ids;
        }


        public override string ToString()
        {
            // With A→x and A→y the map is not singular and prints "1 --> 2 | 2 <-- 2".
            return (IsEmpty ? "Empty" :
                    IsSingular ? $"{_mainToLocalCount} <--> {_localToMainCount}" :
                    $"{_mainToLocal.Count} --> {_mainToLocalCount} | " +
                    $"{_localToMainCount} <-- {_localToMain.Count}");
        }
    }
}
