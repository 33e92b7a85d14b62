using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A GroupSelectViewModel whose selection can also be read and set by item id, as settings
    /// store it. The unknown item is what ItemFromId gives for an id it does not know; its id
    /// stands for no selection.
    /// </summary>
    public abstract class GroupSelectIdViewModel<T, I, G> : GroupSelectViewModel<T, G> where T : class
    {
        public T UnknownItem { get; }

        protected GroupSelectIdViewModel(IEnumerable<T> source, T selectedItem, bool isGrouped, T forcedItem, bool hasCommands, T unknownItem)
            : base(source, selectedItem, isGrouped, forcedItem, hasCommands)
        {
            UnknownItem = unknownItem;
        }

        protected abstract I IdFromItem(T item);

        protected abstract T ItemFromId(I id);

        /// <summary>
        /// Setting takes the offered item with that id, else the item ItemFromId makes; an
        /// unknown id clears the selection.
        /// </summary>
        public I SelectedId
        {
            get => IdFromItem(SelectedItem);
            set
            {
                T item = ItemsSource.FirstOrDefault(i => Equals(IdFromItem(i), value)) ?? ItemFromId(value);
                SelectedItem = (item == null || Equals(item, UnknownItem)) ? null : item;
            }
        }

        /// <summary>
        /// A change of SelectedItem is also announced as a change of SelectedId.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(SelectedItem))
            {
                base.OnPropertyChanged(nameof(SelectedId));
            }
        }
    }
}
