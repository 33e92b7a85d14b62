/*
 * Keeps a list of linked items with its own handler on each one's PropertyChanged and re-raises
 * those events; unlinking removes the handler only from items on that list, so each subscription
 * is undone once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ELTENOR.Library
{
    /// <summary>
    /// Subscribes to PropertyChanged of linked items and raises ItemPropertyChanged with the item as sender.
    /// </summary>
    public class ObservableItemCollectionHelper<T> : IDisposable where T : INotifyPropertyChanged
    {
        private readonly List<T> _linked = new List<T>();

        public event PropertyChangedEventHandler ItemPropertyChanged;

        public void LinkItems(IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (T item in items)
            {
                if (item == null)
                    continue;
                item.PropertyChanged += Item_PropertyChanged;
                // An item linked twice is listed twice and holds two handlers, so it raises twice
                // until it is unlinked twice.
                _linked.Add(item);
            }
        }

        public void UnlinkItems(IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (T item in items)
            {
                if (item != null && _linked.Remove(item))
                    item.PropertyChanged -= Item_PropertyChanged;
            }
        }

        public void UnlinkAll()
        {
            // Dispose calls this, so no handler is left on any linked item.
            foreach (T item in _linked)
                item.PropertyChanged -= Item_PropertyChanged;
            _linked.Clear();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }

        public void Dispose()
        {
            UnlinkAll();
        }
    }
}
