/*
 * Deep-copy helpers for collections of IDeepCopyable items. DeepCopy builds a new collection of
 * the same kind holding each item's DeepCopy. DeepCopyFrom refills an existing collection from a
 * source through CopyRange.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ELTENOR.Library
{
    public static class DeepCopyableExtensions
    {
        public static List<T> DeepCopy<T>(this List<T> source) where T : IDeepCopyable<T>
        {
            var newcollection = new List<T>();
            newcollection.AddRange(source.Select(v => v.DeepCopy()));
            return newcollection;
        }

        public static ObservableCollection<T> DeepCopy<T>(this ObservableCollection<T> source) where T : IDeepCopyable<T>
        {
            var newcollection = new ObservableCollection<T>();
            newcollection.AddRange(source.Select(v => v.DeepCopy()));
            return newcollection;
        }

        public static void DeepCopyFrom<T>(this ICollection<T> dest, IEnumerable<T> source) where T : IDeepCopyable<T>
        {
            // Copying a collection into itself returns at once and leaves it unchanged.
            if(ReferenceEquals(dest, source))
            {
                return;
            }
            // A null source empties dest rather than throwing.
            if(source is null)
            {
                dest.Clear();
                return;
            }
            // Select is lazy, so each item is copied only as CopyRange enumerates it.
            dest.CopyRange(source.Select(v => v.DeepCopy()));
        }

        public static ObservableCollectionEx<T> DeepCopy<T>(this ObservableCollectionEx<T> source) where T : IDeepCopyable<T>
        {
            var newcollection = new ObservableCollectionEx<T>();
            newcollection.AddRange(source.Select(v => v.DeepCopy()));
            return newcollection;
        }

        /// <summary>
        /// Follows the same rules as the ICollection overload: the same instance is a no-op, and a
        /// null source clears dest.
        /// </summary>
        public static void DeepCopyFrom<T>(this ObservableCollectionEx<T> dest, IEnumerable<T> source) where T : IDeepCopyable<T>
        {
            if(ReferenceEquals(dest, source))
            {
                return;
            }
            if(source is null)
            {
                dest.Clear();
                return;
            }
            dest.CopyRange(source.Select(v => v.DeepCopy()));
        }
    }
}
