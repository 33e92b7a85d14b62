using ELTENOR.Library;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A searchable, optionally grouped list to pick one item from. The subclass supplies the
    /// group of each item, the group and item order and the search match; one
    /// GroupSelectViewModelSourceGrouper filters, sorts and groups ItemsView with them.
    /// </summary>
    public abstract class GroupSelectViewModel<T, G> : BaseViewModel where T : class
    {
        /// <summary>
        /// The offered items: the forced item (when given) first, then the source's items.
        /// </summary>
        public ObservableCollection<T> ItemsSource { get; } = new ObservableCollection<T>();

        public ListCollectionView ItemsView { get; }

        /// <summary>
        /// An item that is always offered, whether or not the source holds it.
        /// </summary>
        public T ForcedItem { get; }

        public bool HasCommands { get; }

        private GroupSelectViewModelSourceGrouper<T, G> _Grouper;

        private T _SelectedItem;
        public T SelectedItem
        {
            get => _SelectedItem;
            set => SetProperty(ref _SelectedItem, value);
        }

        private bool _IsGrouped;
        public bool IsGrouped
        {
            get => _IsGrouped;
            set => SetPropertyWithCallback(ref _IsGrouped, value, _UpdateGroups);
        }

        private bool _IsSearch;
        public bool IsSearch
        {
            get => _IsSearch;
            set => SetPropertyWithCallback(ref _IsSearch, value, _Refresh);
        }

        private string _SearchText;
        public string SearchText
        {
            get => _SearchText;
            set => SetPropertyWithCallback(ref _SearchText, value, _Refresh);
        }

        protected GroupSelectViewModel(IEnumerable<T> source, T selectedItem, bool isGrouped, T forcedItem, bool hasCommands)
        {
            ForcedItem = forcedItem;
            HasCommands = hasCommands;

            _Grouper = new GroupSelectViewModelSourceGrouper<T, G>(this);
            ItemsView = new ListCollectionView(ItemsSource) { Filter = _Grouper.Filter, CustomSort = _Grouper };

            IsGrouped = isGrouped;
            UpdateItems(source);
            SelectedItem = selectedItem;
        }

        public abstract int CompareGroup(G left, G right);

        public abstract int CompareItem(T left, T right);

        public abstract G ItemToGroup(T item);

        /// <summary>
        /// searchText is trimmed and lower case.
        /// </summary>
        public abstract bool FilterItem(T item, string searchText);

        /// <summary>
        /// Replaces the offered items. A selection that the new items no longer offer is cleared.
        /// </summary>
        public void UpdateItems(IEnumerable<T> source)
        {
            ItemsSource.Clear();
            if (ForcedItem != null)
            {
                ItemsSource.Add(ForcedItem);
            }
            if (source != null)
            {
                foreach (T item in source)
                {
                    if (item != null && !ItemsSource.Contains(item))
                    {
                        ItemsSource.Add(item);
                    }
                }
            }
            if (SelectedItem != null && !ItemsSource.Contains(SelectedItem))
            {
                SelectedItem = null;
            }
        }

        private void _Refresh()
        {
            ItemsView?.Refresh();
        }

        private void _UpdateGroups()
        {
            if (ItemsView == null || _Grouper == null)
                return;

            if (IsGrouped && ItemsView.GroupDescriptions.Count == 0)
            {
                ItemsView.GroupDescriptions.Add(_Grouper);
            }
            else if (!IsGrouped && ItemsView.GroupDescriptions.Count != 0)
            {
                ItemsView.GroupDescriptions.Clear();
            }
        }

        /// <summary>
        /// Detaches the grouper from the view so the view no longer calls into this view model.
        /// </summary>
        protected override void Unlink()
        {
            ItemsView.GroupDescriptions.Clear();
            ItemsView.CustomSort = null;
            ItemsView.Filter = null;
            _Grouper = null;
        }
    }
}
