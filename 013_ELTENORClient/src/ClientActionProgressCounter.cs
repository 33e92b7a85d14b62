/*
 * Tracks progress per entity type. Each type has a fixed total count, set once from the
 * constructor's dictionary, and a running value that callers step forward one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;




using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public class ClientActionProgressCounter : IClientActionProgress
    {
        private Dictionary<EntityType, Item> _TypeCounter;

        public ClientActionProgressCounter(Dictionary<EntityType, int> counts)
        {
            // The input is copied into private items, so later changes to the caller's dictionary
            // have no effect. A null dictionary throws.
            _TypeCounter = counts?.ToDictionary(v => v.Key, v => new Item() { Count = v.Value }) ?? throw new ArgumentNullException(nameof(counts));
        }

        public int EntityProgressCount(EntityType entity)
        {
            // A type that is not tracked reports 0.
            return _TypeCounter.FindValue(entity)?.Count ?? 0;
        }

        public int EntityProgressValue(EntityType entity, bool incValue = true)
        {
            Item item = _TypeCounter.FindValue(entity);
            // Types not given at construction return 0 and are never added.
            if (item == null) return 0;

            //~~ Get current item value, and increment
            if (incValue) item.Value++;
            // With incValue set, the value is incremented before it is read. For a type with Count
            // 3, the first three calls return 1, 2 and 3. The value is not capped at Count.
            return item.Value;
        }

        private class Item
        {
            public int Count { get; set; }

            public int Value { get; set; }
        }
    }
}
