using System;
using System.ComponentModel;
using System.Linq;

namespace ELTENOR.Library
{
    /// <summary>
    /// SelectableItem is a generic wrapper around a data object usable in a list view or other list-based component
    /// It provides boolean selected and deselected state, an item label, and associated information text for display purposes
    /// as well as being able to associate an underlying typed data object
    /// </summary>
    /// <typeparam name="T">Underlying data type encapsulated by this SelectableItem instance, if required</typeparam>
    public class SelectableItem<T> : BindableBase, ISelectableItem
    {
        #region Public Properties

        /// <summary>
        /// Item text or label - main component for display purposes
        /// </summary>
        public string ItemText
        {
            // Each setter goes through SetProperty rather than assigning the field, so bound views
            // and SelectableItemCollection hear about the change.
            get => _itemText;
            set => SetProperty(ref _itemText, value);
        }
        /// <summary>
        /// Secondary text for display under or next to the item text label, e.g. category type or country name to complement the label text
        /// </summary>
        public string InfoText
        {
            get => _infoText;
            set => SetProperty(ref _infoText, value);
        }
        /// <summary>
        /// SelectableItem instance is selected flag - typically for checkbox list or select only mode
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            // SelectableItemCollection matches the literal property name "IsSelected" to refresh
            // its counts. Renaming this property, or setting the field directly, stops those
            // counts updating.
            set => SetProperty(ref _isSelected, value);
        }
        /// <summary>
        /// Optionally store the underlying data object this SelectableItem instance represents/wraps
        /// </summary>
        public T ItemData
        {
            get => _itemData;
            set => SetProperty(ref _itemData, value);
        }

        #endregion

        #region Constructor Methods

        /// <summary>
        /// Default constructor - ItemText will be NULL so best to ensure at least that is set
        /// </summary>
        public SelectableItem()
        {
        }
        /// <summary>
        /// Construct a SelectableItem wrapper instance around an item label string and a selected boolean
        /// </summary>
        /// <param name="itemText">Label that will be displayed for this item</param>
        /// <param name="selected">Selected item flag - either checked or 'selected' for a single item select list</param>
        public SelectableItem(string itemText, bool selected)
        {
            // The constructors assign fields directly, so a new instance raises no change
            // notifications while it is being built.
            _itemText = itemText;
            _isSelected = selected;
        }
        /// <summary>
        /// Construct a SelectableItem wrapper instance around a typed item data object with an item label string and a selected boolean
        /// </summary>
        /// <param name="itemText">Label that will be displayed for this item</param>
        /// <param name="selected">Selected item flag - either checked or 'selected' for a single item select list</param>
        /// <param name="itemData">The underlying typed data object that this SelectableItem wrapper represents - may be null</param>
        public SelectableItem(string itemText, bool selected, T itemData)
        {
            _itemText = itemText;
            _isSelected = selected;
            _itemData = itemData;
        }
        /// <summary>
        /// Construct a SelectableItem wrapper instance around an item label, an info label and a selected boolean
        /// </summary>
        /// <param name="itemText">Label that will be displayed for this item</param>
        /// <param name="infoText">Label with additional information that may be displayed for this item (e.g. owner)</param>
        /// <param name="selected">Selected item flag - either checked or 'selected' for a single item select list</param>
        public SelectableItem(string itemText, string infoText, bool selected = false)
        {
            _itemText = itemText;
            _infoText = infoText;
            _isSelected = selected;
        }
        /// <summary>
        /// Construct a SelectableItem wrapper instance around a typed item data object with an item label string and an info string and a selected boolean
        /// </summary>
        /// <param name="itemText">Label that will be displayed for this item</param>
        /// <param name="infoText">Label with additional information that may be displayed for this item (e.g. owner)</param>
        /// <param name="selected">Selected item flag - either checked or 'selected' for a single item select list</param>
        /// <param name="itemData">The underlying typed data object that this SelectableItem wrapper represents - may be null</param>
        public SelectableItem(string itemText, string infoText, bool selected, T itemData)
        {
            _itemText = itemText;
            _infoText = infoText;
            _isSelected = selected;
            _itemData = itemData;
        }

        /// <summary>
        /// Creates and returns a copy of this <see cref="SelectableItem{T}"/> instance
        /// </summary>
        public SelectableItem<T> Copy()
        {
            // This is a shallow copy. When T is a reference type, the copy and the original share
            // the same ItemData object.
            return new SelectableItem<T>(_itemText, _infoText, _isSelected, _itemData);
        }

        /// <summary>
        /// Performs a copy of this <see cref="SelectableItem{T}"/> instance's properties into another
        /// </summary>
        /// <param name="copyTo">Target <see cref="SelectableItem{T}"/> to copy all properties to</param>
        public void CopyTo(SelectableItem<T> copyTo)
        {
            // Unlike the constructors, CopyTo uses the setters, so a bound target raises a
            // notification for each property. A null target throws NullReferenceException.
            copyTo.ItemText = ItemText;
            copyTo.InfoText = InfoText;
            copyTo.IsSelected = IsSelected;
            copyTo.ItemData = ItemData;
        }

        #endregion

        public override string ToString()
        {
            // Returns null for an instance made with the default constructor, since ItemText is
            // never set there.
            return _itemText;
        }

        #region Internal Fields

        private string _itemText;
        private string _infoText;
        private bool _isSelected;
        private T _itemData;

        #endregion
    }

    /// <summary>
    /// Observable collection of ISelectableItem entries, useful for binding to lists with selections that need to trigger when things change
    /// </summary>
    /// <typeparam name="T">Type of selectable item the "well-typed" collection should contain</typeparam>
    public class SelectableItemCollection<T> : ObservableItemCollection<T> where T : ISelectableItem, INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// Count of how many items are currently selected
        /// </summary>
        public int SelectedCount
        {
            // Computed by scanning every item on each read, so the cost grows with the collection
            // size. Nothing is cached.
            get { return this.Count(item => item.IsSelected); }
        }

        /// <summary>
        /// Boolean flag indicating if this collection is currently showing any selected items
        /// </summary>
        public bool HasSelection
        {
            get { return this.Any(item => item.IsSelected); }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Internal method that gets fired when this collection gets changed - used to generate property change notification for derived properties
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The base handler runs first, so collection-change listeners see the change before
            // the derived count notifications are raised.
            base.OnCollectionChanged(e);
            // Changes that carry added or removed items, such as Add, Remove, Replace and
            // Move, and Reset changes such as Clear, refresh the selection counts here.
            if (e.NewItems is object || e.OldItems is object || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                SelectionUpdate();
            }
        }

        /// <summary>
        /// Internal method that gets fired when any of the items in this collection gets changed - used to update derived properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnItemPropertyChanged(sender, e);
            // Changes to ItemText, InfoText or ItemData cannot alter the counts, so only selection
            // changes trigger a refresh.
            if (e.PropertyName == "IsSelected")
            {
                SelectionUpdate();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Internal method to generate propery change notifications for derived 'computed' properties
        /// </summary>
        private void SelectionUpdate()
        {
            // Both properties are raised together because any selection change can alter either
            // one. For example, deselecting the last selected item changes SelectedCount to 0 and
            // HasSelection to false.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedCount)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasSelection)));
        }

        #endregion
    }
}
