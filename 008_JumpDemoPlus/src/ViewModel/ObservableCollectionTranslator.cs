/*
 * The constructor fills the mirror from the source and only then subscribes to CollectionChanged.
 * Each change is replayed on the inner list by index, so translate runs once per added or replaced
 * item and never for a move. Removal goes through _RemoveAt or _Clear, which take an item out of
 * the list before disposing it, so the view never shows a disposed item. Dispose unsubscribes
 * first and then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace JumpDemoPlus.ViewModel
{
    /// <summary>
    /// A read-only mirror of a source collection: one item made by translate for each source item,
    /// kept at the same index as the source changes. Items that leave are disposed when they are
    /// disposable, and all are on Dispose.
    /// </summary>
    public class ObservableCollectionTranslator<TSource, TTarget> : ReadOnlyObservableCollection<TTarget>, IDisposable
    {
        private readonly IList<TSource> _Source;
        private readonly Func<TSource, TTarget> _Translate;
        private readonly ObservableCollection<TTarget> _Items;
        private bool _IsDisposed;

        public ObservableCollectionTranslator(ObservableCollection<TSource> source, Func<TSource, TTarget> translate)
            : this(source, translate, new ObservableCollection<TTarget>())
        {
        }

        /// <summary>
        /// The inner list is passed to the base, so the read-only view wraps the same list this
        /// class edits.
        /// </summary>
        private ObservableCollectionTranslator(ObservableCollection<TSource> source, Func<TSource, TTarget> translate, ObservableCollection<TTarget> items)
            : base(items)
        {
            _Source = source;
            _Translate = translate;
            _Items = items;
            _Reset();
            source.CollectionChanged += Source_CollectionChanged;
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < e.NewItems.Count; i++)
                        _Items.Insert(e.NewStartingIndex + i, _Translate((TSource)e.NewItems[i]));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Each removal uses the same starting index because the items after it shift
                    // down; removing 2 items from index 3 takes index 3 twice.
                    for (var i = 0; i < e.OldItems.Count; i++)
                        _RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    _Items.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // The old item at the index is disposed and replaced by a fresh translation of
                    // the new one; only the first new item is used.
                    _RemoveAt(e.NewStartingIndex);
                    _Items.Insert(e.NewStartingIndex, _Translate((TSource)e.NewItems[0]));
                    break;
                default:
                    // Reset and any other action rebuild the whole mirror from the source.
                    _Reset();
                    break;
            }
        }

        private void _RemoveAt(int index)
        {
            var item = _Items[index];
            _Items.RemoveAt(index);
            (item as IDisposable)?.Dispose();
        }

        private void _Clear()
        {
            var items = _Items.ToList();
            _Items.Clear();
            foreach (var item in items)
                (item as IDisposable)?.Dispose();
        }

        private void _Reset()
        {
            _Clear();
            foreach (var item in _Source)
                _Items.Add(_Translate(item));
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (_IsDisposed) return;
            _IsDisposed = true;
            ((INotifyCollectionChanged)_Source).CollectionChanged -= Source_CollectionChanged;
            _Clear();
        }
    }
}
