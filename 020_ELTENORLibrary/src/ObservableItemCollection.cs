/*
 * Links a helper to the items in the collection, updating the links on every collection change
 * before listeners are told, and forwards each linked item's PropertyChanged as
 * ItemPropertyChanged with that item as sender.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ELTENOR.Library
{
    /// <summary>
    /// Observable collection that also reports property changes of its items through ItemPropertyChanged.
    /// </summary>
    public class ObservableItemCollection<T> : ObservableCollectionEx<T> where T : INotifyPropertyChanged
    {
        private readonly ObservableItemCollectionHelper<T> _helper = new ObservableItemCollectionHelper<T>();

        public event PropertyChangedEventHandler ItemPropertyChanged;

        public ObservableItemCollection()
        {
            _helper.ItemPropertyChanged += (sender, e) => OnItemPropertyChanged(sender, e);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no old or new items, so all links are dropped and the current
            // contents linked again; the range operations of the base class raise only Reset and
            // rely on this.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _helper.UnlinkAll();
                _helper.LinkItems(this);
            }
            else
            {
                _helper.UnlinkItems(e.OldItems?.Cast<T>());
                _helper.LinkItems(e.NewItems?.Cast<T>());
            }
            base.OnCollectionChanged(e);
        }

        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
