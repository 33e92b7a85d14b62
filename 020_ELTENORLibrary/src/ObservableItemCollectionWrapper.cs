/*
 * Wraps a list of property-changing items and turns both changes to the list itself and changes to
 * item properties into one set of notifications. The constructor subscribes to the list's own
 * change events, either INotifyCollectionChanged or IBindingList or both. Init then hands the
 * items to a helper that relays each item's PropertyChanged. A change to the list relinks the
 * helper and raises CollectionChanged, Changed and a PropertyChanged for Count. An item change
 * raises ItemPropertyChanged, and raises Changed only for property names allowed by the optional
 * comma-separated filter. Dispose removes every subscription, after which Count reads 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ELTENOR.Library
{
    public class ObservableItemCollectionWrapper<T> : IEnumerable<T>, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable
        where T : class, INotifyPropertyChanged
    {
        /// <summary>
        /// The list is held by reference, so indexing and enumeration see its live contents; it is
        /// set to null by Dispose.
        /// </summary>
        private IList<T> _list;
        private ObservableItemCollectionHelper<T> _helper;
        /// <summary>
        /// Property names that raise Changed; null means every item property change raises it.
        /// </summary>
        private HashSet<string> _filter;

        /// <summary>
        /// Returns 0 once Dispose has cleared the list, instead of throwing.
        /// </summary>
        public int Count => _list?.Count ?? 0;
        public T this[int index] => _list[index];

        public ObservableItemCollectionWrapper(IList<T> list, string propertyNameFilter = null)
        {
            // A list that implements both interfaces gets both handlers.
            if (list is INotifyCollectionChanged)
                ((INotifyCollectionChanged)list).CollectionChanged += List_CollectionChanged;

            if (list is IBindingList)
                (((IBindingList)list)).ListChanged += BindingList_ListChanged;

            Init(list, propertyNameFilter);
        }

        private void Init(IList<T> list, string propertyNameFilter)
        {
            _list = list;

            _helper = new ObservableItemCollectionHelper<T>();
            _helper.ItemPropertyChanged += _helper_ItemPropertyChanged;
            _helper.LinkItems(list);

            // For " Name, ,Value" the set is {"Name","Value"}, since parts are trimmed and blank
            // parts dropped; a blank or null filter leaves _filter null.
            if (!StringExtensions.IsEmptyOrWhiteSpace(propertyNameFilter))
                _filter = new HashSet<string>(propertyNameFilter.Split(",").Select(p => p?.Trim()).Where(s => !StringExtensions.IsEmptyOrWhiteSpace(s)));
        }

        public void Dispose()
        {
            if (_helper != null)
            {
                // Unhooked before disposing, so no further relayed item changes reach this
                // wrapper.
                _helper.ItemPropertyChanged -= _helper_ItemPropertyChanged;
                _helper.Dispose();
                _helper = null;
            }

            if (_list != null)
            {
                if (_list is IBindingList)
                    (((IBindingList)_list)).ListChanged -= BindingList_ListChanged;

                if (_list is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)_list).CollectionChanged -= List_CollectionChanged;

                _list = null;
            }
        }

        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_helper != null)
            {
                // A Reset carries no item lists, so every item is relinked from the current list
                // contents.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    _helper.UnlinkAll();
                    _helper.LinkItems(_list);
                }
                else 
                {
                    // A null OldItems or NewItems, such as OldItems on an Add, passes null to the
                    // helper; entries that are not T become null.
                    _helper.UnlinkItems((e.OldItems)?.SelectObject<T>(item => item as T));
                    _helper.LinkItems((e.NewItems)?.SelectObject<T>(item => item as T));
                }
            }

            // The source's own args are forwarded, so listeners see the same action and indices
            // the list raised.
            CollectionChanged?.Invoke(this, e);
            Changed?.Invoke(this, EventArgs.Empty);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        }

        private void BindingList_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Item property changes are already reported through the helper, filter included.
            if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null)
                return;
            // Every other IBindingList change is handled as a full reset: all items are relinked
            // and a Reset is raised, whatever the change type.
            if (_helper != null)
            {
                _helper.UnlinkAll();
                _helper.LinkItems(_list);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            Changed?.Invoke(this, EventArgs.Empty);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler ItemPropertyChanged;
        public event EventHandler Changed;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// For ItemPropertyChanged the sender is the item whose property changed, not this wrapper.
        /// </summary>
        private void _helper_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);

            // ItemPropertyChanged has already fired for every property; only Changed is filtered.
            if (_filter != null && !_filter.Contains(e.PropertyName))
                return;

            Changed?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
