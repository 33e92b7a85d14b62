using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ELTENOR.Library
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Add a range of values to a collection
        /// </summary>
        /// <typeparam name="T">
        /// Item type
        /// </typeparam>
        /// <param name="collection">
        /// Destination collection
        /// </param>
        /// <param name="values">
        /// Items to add
        /// </param>
        public static void AddRange<T>(this ICollection<T> collection,
            IEnumerable<T> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            foreach (T value in values)
            {
                // Items are added one at a time, so an exception part way through leaves the
                // earlier items added.
                collection.Add(value);
            }
        }

        /// <summary>
        /// Add a range of values to a collection
        /// </summary>
        /// <typeparam name="T">
        /// Item type
        /// </typeparam>
        /// <param name="queue">
        /// Destination queue
        /// </param>
        /// <param name="values">
        /// Items to add
        /// </param>
        public static void AddRange<T>(this Queue<T> queue,
            IEnumerable<T> values)
        {
            // Queue<T> does not implement ICollection<T>, so it needs its own overload.
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            foreach (T value in values)
            {
                queue.Enqueue(value);
            }
        }

        /// <summary>
        /// Add a value to a collection only if it doesn't already contain
        /// the value
        /// </summary>
        /// <typeparam name="T">
        /// Item type
        /// </typeparam>
        /// <param name="collection">
        /// Collection
        /// </param>
        /// <param name="value">
        /// Value to add if not already present
        /// </param>
        public static void AddDistinct<T>(this ICollection<T> collection,
            T value)
        {
            // Contains is a linear scan for lists, so each add costs time proportional to the
            // collection size.
            if (!collection.Contains(value))
            {
                collection.Add(value);
            }
        }

        /// <summary>
        /// Add a range of values to a collection if it doesn't already contain
        /// one of the values
        /// </summary>
        /// <typeparam name="T">
        /// Item type
        /// </typeparam>
        /// <param name="collection">
        /// Collection
        /// </param>
        /// <param name="values">
        /// Values to add if not already present
        /// </param>
        public static void AddRangeDistinct<T>(this ICollection<T> collection,
            IEnumerable<T> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            foreach (T value in values)
            {
                // Each value is added before the next one is checked, so duplicates within values
                // are also added only once.
                if (!collection.Contains(value))
                {
                    collection.Add(value);
                }
            }
        }

        /// <summary>
        /// Add a value to a collection only if it is not the default
        /// (ignored) value
        /// </summary>
        /// <typeparam name="T">
        /// Item type
        /// </typeparam>
        /// <param name="collection">
        /// Collection
        /// </param>
        /// <param name="value">
        /// Value to add if not the default value
        /// </param>
        public static void AddCheck<T>(this ICollection<T> collection, T value)
        {
            // For value types the default is zero or false, so 0 is never added to an int
            // collection.
            if (Object.Equals(value, default(T)))
            {
                // Don't add the default value
                return;
            }
            collection.Add(value);
        }

        /// <summary>
        /// Add a range of values to a collection if the value's not default
        /// </summary>
        /// <typeparam name="T">
        /// Item type
        /// </typeparam>
        /// <param name="collection">
        /// Collection
        /// </param>
        /// <param name="values">
        /// Values to add
        /// </param>
        public static void AddRangeCheck<T>(this ICollection<T> collection,
            IEnumerable<T> values)
        {
            // Unlike the other range methods, a null values argument is ignored instead of
            // throwing.
            if (values == null)
            {
                return;
            }
            foreach (T value in values)
            {
                if (Object.Equals(value, default(T)))
                {
                    continue;
                }
                collection.Add(value);
            }
        }

        /// <summary>
        /// Copy a range of values to a collection (default equal comparer used)
        /// </summary>
        /// <typeparam name="T">
        /// Item type
        /// </typeparam>
        /// <param name="collection">
        /// Target list
        /// </param>
        /// <param name="values">
        /// Values to copy
        /// </param>
        public static void CopyRange<T>(this ICollection<T> collection,
            IEnumerable<T> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            // Clearing happens before values is read. If values is the same collection or a lazy
            // query over it, the result is empty.
            if (collection.Count > 0)
            {
                collection.Clear();
            }
            foreach (T value in values)
            {
                collection.Add(value);
            }
        }

        /// <summary>
        /// Move an object from one place (index) to another
        /// </summary>
        /// <param name="collection">
        /// Collection
        /// </param>
        /// <param name="source">
        /// What to move
        /// </param>
        /// <param name="destination">
        /// Destination relative to other objects
        /// </param>
        /// <returns>
        /// True if the object was found and moved
        /// </returns>
        public static bool MoveObject<T>(this ObservableCollection<T> collection,
            T source, T destination)
        {
            if (source == null ||
                destination == null)
            {
                return false;
            }
            // Equal items count as the same object, so nothing moves.
            if (source.Equals(destination))
            {
                return false;
            }
            // IndexOf finds the first equal item, so with duplicates the first occurrence is
            // moved.
            int sourceIndex = collection.IndexOf(source);
            if (sourceIndex < 0)
            {
                return false;
            }
            int destIndex = collection.IndexOf(destination);
            if (destIndex < 0)
            {
                return false;
            }
            if (sourceIndex == destIndex)
            {
                return false;
            }
            // Move removes the item, then inserts it at destIndex. An item moved down therefore
            // lands after the destination, and one moved up lands before it: moving A to C in [A,
            // B, C] gives [B, C, A].
            collection.Move(sourceIndex, destIndex);
            return true;
        }
    }
}
