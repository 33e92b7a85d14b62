/*
 * Changes the inner Items list directly, which raises no per-item events, then sends one Reset
 * with Count and indexer property changes, so listeners refresh once per range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ELTENOR.Library
{
    /// <summary>
    /// ObservableCollection with range operations that raise a single Reset notification.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));
            // This throws when a CollectionChanged handler changes the collection while other
            // handlers are listening.
            CheckReentrancy();
            foreach (T value in values)
                Items.Add(value);
            NotifyCollectionReset();
        }

        /// <summary>
        /// Replace the contents with the given values.
        /// </summary>
        public void CopyRange(IEnumerable<T> values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));
            CheckReentrancy();
            // The values are copied before Clear, so passing this collection itself is not emptied
            // before it is read.
            var list = new List<T>(values);
            Items.Clear();
            foreach (T value in list)
                Items.Add(value);
            NotifyCollectionReset();
        }

        public void RemoveRange(int index, int count)
        {
            CheckReentrancy();
            // A List<T> removes the range in one step; any other list removes at the same index
            // count times, since each removal shifts the next item down.
            var list = Items as List<T>;
            if (list != null)
                list.RemoveRange(index, count);
            else
                for (int i = 0; i < count; i++)
                    Items.RemoveAt(index);
            NotifyCollectionReset();
        }

        /// <summary>
        /// Tell listeners that the whole collection may have changed.
        /// </summary>
        public void NotifyCollectionReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
