/*
 * Items count as equal when one selected property holds equal values by the default comparer of
 * its type, and the hash comes from that same property so equal items share a hash.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.Library
{
    /// <summary>
    /// Equality of items by one of their properties.
    /// </summary>
    public class GenericPropertyComparer<T, TKey> : IEqualityComparer<T>
    {
        private readonly Func<T, TKey> _property;

        public GenericPropertyComparer(Func<T, TKey> property)
        {
            _property = property ?? throw new ArgumentNullException(nameof(property));
        }

        public bool Equals(T x, T y) => EqualityComparer<TKey>.Default.Equals(_property(x), _property(y));

        public int GetHashCode(T obj)
        {
            TKey key = _property(obj);
            // A null key hashes to 0.
            return key == null ? 0 : key.GetHashCode();
        }
    }
}
