/*
 * Maps each key to a set of distinct values and keeps a running Count of all values across keys.
 * Add creates a key's set on first use, and Remove drops the key once its set empties, so KeyCount
 * only counts keys that hold values. Null keys or values are rejected with false rather than
 * stored. Update chooses Add or Remove from a flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ELTENOR.Library;


namespace ELTENOR.Client
{
    internal class ClientCacheMapSet<K,V>
    {
        //  Properties..............................................

        private Dictionary<K, HashSet<V>> _Map { get; } = new Dictionary<K, HashSet<V>>();

        public int KeyCount => _Map.Count;

        /// <summary>
        /// Total number of values across all keys. Each successful Add raises it by one, Remove
        /// lowers it by one, and RemoveKey lowers it by the size of the removed set.
        /// </summary>
        public int Count { get; private set; }
        public bool IsEmpty => Count == 0;


        //  Methods.................................................

        public bool ContainsKey(K key)
        {
            return (key == null ? false : _Map.ContainsKey(key));
        }

        public int GetCount(K key)
        {
            HashSet<V> values = _Map.FindValue(key);
            return (values == null ? 0 : values.Count);
        }

        public IEnumerable<V> GetValues(K key)
        {
            HashSet<V> values = _Map.FindValue(key);
            // Returns a list copy, so a caller's enumeration is not disturbed by later Add or
            // Remove calls on this key.
            IEnumerable<V> enumerable = (values == null ? null : values.ToList());
            return enumerable ?? Enumerable.Empty<V>();
        }

        public bool Contains(K key, V value)
        {
            if (key == null || value == null) return false;
            HashSet<V> values = _Map.FindValue(key);
            return (values == null ? false : values.Contains(value));
        }


        public bool RemoveKey(K key)
        {
            if (key == null) return false;
            HashSet<V> values = _Map.FindValue(key);
            if (values == null) return false;
            
            // The whole set is subtracted at once before the key is dropped.
            Count -= values.Count;
            return (_Map.Remove(key) || values.Count > 0);
        }

        public void Clear()
        {
            Count = 0;
            _Map.Clear();
        }


        public bool Add(K key, V value)
        {
            if (key == null || value == null) return false;

            HashSet<V> values = _Map.FindValue(key);
            if (values == null)
                values = _Map[key] = new HashSet<V>();

            // A value already in the set adds nothing and leaves Count unchanged.
            if (!values.Add(value)) return false;

            Count++;
            return true;
        }

        public bool Remove(K key, V value)
        {
            if (key == null || value == null) return false;
            HashSet<V> values = _Map.FindValue(key);
            if (values == null) return false;
            
            if (!values.Remove(value)) return false;

            // Removing the key along with its last value keeps KeyCount and ContainsKey in step
            // with the keys that still hold values.
            if (values.Count == 0) _Map.Remove(key);

            Count--;
            return true;
        }

        public bool Update(K key, V value, bool add)
        {
            if (add)
                return Add(key, value);
            else
                return Remove(key, value);
        }


        public override string ToString()
        {
            int keyCount = KeyCount;
            int valueCount = Count;
            // For example, one key holding three values prints "1 Key, 3 Values".
            return (keyCount == 0 && valueCount == 0) ? "Empty" :
                    $"{keyCount} Key{(keyCount == 1 ? "" : "s")}, " +
                    $"{valueCount} Value{(valueCount == 1 ? "" : "s")}";
        }
    }
}
