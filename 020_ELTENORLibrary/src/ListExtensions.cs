/*
 * Gathers extension helpers for indexed lists and a small lock wrapper. The list helpers work
 * directly on the caller's list. Reads by index return default(T) instead of throwing when out of
 * range, searches return -1 when nothing matches, equality and hashing go element by element, and
 * the removal helpers edit the list in place and report how many items went. Locker holds only a
 * name, and StaticLocker uses the Locker instance itself as the Monitor object. Lock returns an
 * IDisposable built around an action that exits that monitor, so each Lock call is paired with one
 * dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Library
{
    public static class ListExtensions
    {
        public static IReadOnlyList<T> AsReadOnlyList<T>(this IList<T> list)
        {
            // Uses an 'as' cast, so the result is the same list object when it also implements
            // IReadOnlyList<T> (as List<T> and arrays do) and null otherwise; no copy is made.
            return list as IReadOnlyList<T>;
        }

        public static void ReplaceAt<T>(this IList<T> list, int index, T item)
        {
            if (index < 0 || index >= list.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // When the same object is set again, the reference check skips the indexer write, so a
            // list that reacts to set operations sees nothing. Value types are boxed separately
            // for this call, so for them the check does not match and the write happens.
            if (Object.ReferenceEquals(list[index], item))
            {
                return; // No need to replace existing item
            }

            list[index] = item;
        }

        /// <summary>
        /// Moves by removing then inserting, so indexTo is the item's final position after the
        /// move; e.g. in [a,b,c,d] moving 0 to 2 removes a to give [b,c,d], then inserts at 2 to
        /// give [b,c,a,d]. Both indexes must be valid positions before the move.
        /// </summary>
        public static void MoveItemAt<T>(this IList<T> list, int indexFrom, int indexTo)
        {
            if (indexFrom < 0 || indexFrom >= list.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(indexFrom));
            }

            if (indexTo < 0 || indexTo >= list.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(indexTo));
            }

            if (indexFrom == indexTo)
            {
                // Item is already in the correct position
                return;
            }

            // Perform the move
            var itemToMove = list[indexFrom];

            // Remove the item from its original position
            list.RemoveAt(indexFrom);

            // Insert the item at the new position
            list.Insert(indexTo, itemToMove);
        }

        /// <summary>
        /// Returns default(T) for an empty list, so for reference types a null result does not tell
        /// an empty list from a null first item.
        /// </summary>
        public static T FirstItem<T>(this IList<T> list)
        {
            int count = list.Count;
            if (count > 0)
            {
                return list[0];
            }

            return default(T);
        }

        /// <summary>
        /// Same empty-list rule as FirstItem; a non-empty list is read at index Count - 1.
        /// </summary>
        public static T LastItem<T>(this IList<T> list)
        {
            int count = list.Count;
            if (count > 0)
            {
                return list[count - 1];
            }

            return default(T);
        }

        /// <summary>
        /// Linear scan from index 0 that returns the first match, so with duplicates the lowest
        /// index wins; the predicate is called once per item up to the match.
        /// </summary>
        public static int FindItemIndex<T>(this IList<T> list, Func<T, bool> predicate)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            // Iterate through the list and use the predicate to find a matching item
            for (int i = 0; i < list.Count; i++)
            {
                if (predicate(list[i]))
                {
                    return i; // Return the index of the found item
                }
            }

            // Return -1 if no item was found
            return -1;
        }

        /// <summary>
        /// Same search as FindItemIndex but for IReadOnlyList&lt;T&gt;, which IList&lt;T&gt; does
        /// not inherit, so the two overloads cover both interfaces.
        /// </summary>
        public static int FindItemIndexReadOnly<T>(this IReadOnlyList<T> list, Func<T, bool> predicate)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }
            else  if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            // Iterate through the list and use the predicate to find a matching item
            for (int i = 0; i < list.Count; i++)
            {
                if (predicate(list[i]))
                {
                    return i; // Return the index of the found item
                }
            }

            // Return -1 if no item was found
            return -1;
        }

        /// <summary>
        /// Lets items be passed as separate arguments; they arrive as an array and
        /// List&lt;T&gt;.AddRange appends them in order.
        /// </summary>
        public static void AddRange<T>(this List<T> list, params T[] items)
        {
            list.AddRange(items);
        }

        /// <summary>
        /// Reversed form of Add with the item as the receiver, so an expression can end with
        /// .AddInto(list).
        /// </summary>
        public static void AddInto<T>(this T item, IList<T> list)
        {
            list.Add(item);
        }

        /// <summary>
        /// A negative or too-large index yields default(T) rather than an exception; e.g. index 3
        /// on a 3-item list returns default.
        /// </summary>
        public static T IndexedItem<T>(this IList<T> list, int index)
        {
            if (list.Count > 0 && (index >= 0 && index < list.Count))
            {
                return list[index];
            }

            return default(T);
        }

        /// <summary>
        /// Read-only twin of IndexedItem with the same out-of-range rule.
        /// </summary>
        public static T IndexedItemReadOnly<T>(this IReadOnlyList<T> list, int index)
        {
            if (list.Count > 0 && (index >= 0 && index < list.Count))
            {
                return list[index];
            }

            return default(T);
        }

        /// <summary>
        /// The reference check makes two nulls equal, and one null alone gives false. Items are
        /// compared with object.Equals, which handles null items and uses each item's Equals
        /// override. Order matters, so [1,2] and [2,1] differ.
        /// </summary>
        public static bool ContentEquals<T>(this IReadOnlyList<T> self, IReadOnlyList<T> other)
        {
            if (object.ReferenceEquals(self, other)) // early exit they are the same
            {
                return true;
            }

            if (self == null || other == null)
            {
                return false;
            }

            int count = self.Count;
            if (count != other.Count)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                if (!object.Equals(self[i], other[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same checks as the other ContentEquals, but each pair at the same index goes to
        /// equalsComparer, with self's item as the first argument.
        /// </summary>
        public static bool ContentEquals<T>(this IReadOnlyList<T> self, IReadOnlyList<T> other, Func<T, T, bool> equalsComparer)
        {
            if (object.ReferenceEquals(self, other)) // early exit they are the same
            {
                return true;
            }

            if (self == null || other == null)
            {
                return false;
            }

            int count = self.Count;
            if (count != other.Count)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                if (!equalsComparer(self[i], other[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public static int ContentHash<T>(this IReadOnlyList<T> self)
        {
            // Summing item hashes ignores order, so [1,2] and [2,1] hash alike, and equal lists
            // still give equal hashes. Adding Count separates lists whose sums match, e.g. int
            // lists [0] and [0,0] both sum to 0 but their counts are 1 and 2.
            return self.Aggregate(0, (acc, v) => acc + v.GetHashCode()) + self.Count.GetHashCode();
        }

        /// <summary>
        /// Walks forward and advances i only when the item stays, because RemoveAt shifts the
        /// following items down into slot i; e.g. removing even numbers from [2,4,5] removes at
        /// index 0 twice, keeps 5 and returns 2. ElementAt on an IList&lt;T&gt; reads through the
        /// indexer.
        /// </summary>
        public static int RemoveWhere<T>(this IList<T> self, Func<T, bool> predicate)
        {
            int count = self.Count;
            if (count == 0)
            {
                return 0;
            }

            int initCount = count;
            int i = 0;
            while (i < count)
            {
                var item = self.ElementAt(i);
                if (predicate(item))
                {
                    self.RemoveAt(i);
                    count--;
                }
                else
                {
                    i++;
                }
            }

            return (initCount - count);
        }

        /// <summary>
        /// The callback gets i as it stands after the removal, which is the index the item held
        /// when it was removed. It is skipped when removed is null.
        /// </summary>
        public static int RemoveWhere<T>(this IList<T> self, Func<T, bool> predicate, Action<int,T> removed)
        {
            int count = self.Count;
            if (count == 0)
            {
                return 0;
            }

            int initCount = count;
            int i = 0;
            while (i < count)
            {
                var item = self.ElementAt(i);
                if (predicate(item))
                {
                    self.RemoveAt(i);
                    count--;
                    if (removed != null)
                    {
                        removed(i, item);
                    }
                }
                else
                {
                    i++;
                }
            }

            return (initCount - count);
        }

        /// <summary>
        /// Walks from the end, so a removal only shifts items already visited and i can simply
        /// decrement. The number removed is the drop in Count.
        /// </summary>
        public static int RemoveWhereReverse<T>(this IList<T> self, Func<T, bool> predicate)
        {
            int count = self.Count;
            if (count == 0)
            {
                return 0;
            }

            for (int i = count - 1; i >= 0; i--)
            {
                var item = self.ElementAt(i);
                if (predicate(item))
                {
                    self.RemoveAt(i);
                }
            }

            return (count - self.Count);
        }

        /// <summary>
        /// Here the index passed to removed is also the item's position in the list before any
        /// removal, since only later positions have shifted. Callbacks run from the highest index
        /// down.
        /// </summary>
        public static int RemoveWhereReverse<T>(this IList<T> self, Func<T, bool> predicate, Action<int, T> removed)
        {
            int count = self.Count;
            if (count == 0)
            {
                return 0;
            }

            for (int i = count - 1; i >= 0; i--)
            {
                var item = self.ElementAt(i);
                if (predicate(item))
                {
                    self.RemoveAt(i);
                    if (removed != null)
                    {
                        removed(i, item);
                    }
                }
            }

            return (count - self.Count);
        }

        /// <summary>
        /// Returns null for an empty list and the same list otherwise, so callers can write
        /// list.NullIfEmpty() ?? fallback; Count cannot be negative, so the test is the empty case.
        /// </summary>
        public static IList<T> NullIfEmpty<T>(this IList<T> src)
        {
            if (src.Count <= 0)
            {
                return null;
            }

            return src;
        }

        /// <summary>
        /// The List&lt;T&gt; overload keeps the concrete type in the result instead of widening it
        /// to IList&lt;T&gt;.
        /// </summary>
        public static List<T> NullIfEmpty<T>(this List<T> src)
        {
            if (src.Count <= 0)
            {
                return null;
            }

            return src;
        }

        /// <summary>
        /// Runs action as many times as the longer list has items, padding the shorter list, or a
        /// null list, with default values; e.g. lists of 3 and 1 items give calls (a0,b0),
        /// (a1,default), (a2,default). Only a null action throws.
        /// </summary>
        public static void ForEachDual<T1, T2>(this IReadOnlyList<T1> list1, IReadOnlyList<T2> list2, Action<T1, T2> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            int count1 = list1?.Count ?? 0;
            int count2 = list2?.Count ?? 0;
            int count = Math.Max(count1, count2);

            for (int i = 0; i < count; i++)
            {
                T1 item1 = list1 != null ? list1.ElementAtOrDefault(i) : default(T1);
                T2 item2 = list2 != null ? list2.ElementAtOrDefault(i) : default(T2);
                action(item1, item2);
            }
        }


        /// <summary>
        /// Appends every item of source to list without clearing it first. It awaits Task.Delay(1)
        /// before the first item and then once every delayCount + 1 items, which lets other work
        /// run during a long copy. With delayCount 2 the pauses come before items 1, 4, 7 and so
        /// on.
        /// </summary>
        public static async Task CopyTask<T>(this IList<T> list, IEnumerable<T> source, int delayCount = 1000)
        {
            // Starting at delayCount makes the very first item trigger a pause.
            int count = delayCount;

            foreach (T item in source)
            {

                if (count >= delayCount)
                {
                    await Task.Delay(1);
                    count = 0;
                }
                else
                {
                    count++;
                }

                list.Add(item);
            }
        }


    }

    public static class StaticLocker
    {
        public static void Initialise()
        {
            // Does nothing except force construction of class. Forces initialisation of class.
        }

        /// <summary>
        /// Monitor.Enter with the ref flag sets lockTaken only once the lock is held, so the catch
        /// path exits the monitor only if it was entered. Monitor.Exit must run on the thread that
        /// entered, so the returned object is disposed on that thread, typically in a using block.
        /// </summary>
        public static IDisposable Lock(Locker locker)
        {
            bool lockTaken = false;
            try
            {
                // Allow for re-entrant locks, but we still need to unlock one for each lock.
                System.Threading.Monitor.Enter(locker, ref lockTaken);
                return new DisposeAction(() => { Unlock(locker, lockTaken); });
            }
            catch (Exception)
            {
                Unlock(locker, lockTaken);
                throw;
            }
        }

        /// <summary>
        /// The taken flag guards Exit because Monitor.Exit throws when the current thread does not
        /// hold the lock.
        /// </summary>
        private static void Unlock(Locker locker, bool taken)
        {
            if (taken)
            {
                System.Threading.Monitor.Exit(locker);
            }
        }

        public static void Report(TraceSource trace)
        {
        }
    }

    /// <summary>
    /// The instance itself is the monitor object; Name only feeds ToString.
    /// </summary>
    public class Locker
    {
        public string Name { get; }

        public Locker(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Each call takes the monitor once more, so nested calls on the same thread succeed and
        /// each needs its own disposal.
        /// </summary>
        public IDisposable Lock()
        {
            return StaticLocker.Lock(this);
        }

        public override string ToString()
        {
            return (this.Name + " Locker");
        }
    }


}
