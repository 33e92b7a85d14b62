/*
 * Tallies entities per EntityType plus a running total; Inc and Dec always move a type's entry and
 * the total together, and Clear resets both.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System.Collections.Generic;

namespace ELTENOR.Client
{
  class ClientCacheTypeEntityCount
  {
    private Dictionary<EntityType, int> _Map { get;  } = new Dictionary<EntityType, int>();

    /// <summary>
    /// Entries are only removed by Clear, so types decremented back to zero still count here, while
    /// IsEmpty reports true.
    /// </summary>
    public int TypeCount => _Map.Count;
    public int Count { get; private set; }
    public bool IsEmpty => Count == 0;

    public int GetCount(EntityType entity) => _Map.FindValue(entity, 0);
    public void Clear() { Count = 0; _Map.Clear(); }
    public void Inc(EntityType entity) { _Map[entity] = _Map.FindValue(entity, 0) + 1; Count++; }
    public void Dec(EntityType entity) { _Map[entity] = _Map.FindValue(entity, 0) - 1; Count--; }
    public void Update(EntityType entity, bool inc) { if (inc) Inc(entity);else Dec(entity); }

    public override string ToString() => IsEmpty ? "Empty" : $"{Count} Ids, {TypeCount} Types";
  }
}
