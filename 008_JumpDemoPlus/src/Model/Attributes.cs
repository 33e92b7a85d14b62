/*
 * Keeps a set of attribute items, each reachable under several entity ids, and tracks which of
 * them carry a loaded attribute type and value. Every id of an item is a key in one shared map,
 * and all of those keys point to the same Item object. Ids are registered first, either as bare id
 * lists or taken from a value's own id and its synced id. Type and value pairs are then loaded
 * into the matching items as copies, and the loaded items can be read back sorted as attributes.
 * Adding new keys or removing keys marks the set dirty and raises change notifications, and items
 * added through the id-list Add or through CopyFrom are reported by the ItemsAdded event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using Attribute = ELTENOR.Model.Attribute;

namespace JumpDemoPlus.Model {
    public class Attributes : BindableBase, IDeepCopyable<Attributes> {
        public class Item : IDeepCopyable<Item> {
            public IReadOnlyList<EntityId> Ids { get; }
            /// <summary>
            /// Null when the item has no ids. Otherwise it is the first id kept by the constructor,
            /// and Remove and ClearLoaded use it as the handle for the whole item.
            /// </summary>
            public EntityId EntityId => Ids.FirstOrDefault();
            public AttributeType Type { get; private set; }
            public AttributeValue Value { get; private set; }

            public bool IsValid => Ids.Count > 0;
            public bool IsLoaded => Type != null && Value != null;

            public Item(IEnumerable<EntityId> ids) {
                // Null ids are dropped and duplicates are collapsed. ToList makes Ids a List,
                // which AddIds relies on to grow it later.
                Ids = ids?.Where(id => id != null).Distinct().ToList() ?? new List<EntityId>();
            }

            public void AddIds(IEnumerable<EntityId> ids) {
                // Ids is always a List when it comes from the constructor, so this early return
                // only guards against any other list type.
                if (!(Ids is List<EntityId> list))
                    return;
                list.AddRangeDistinct(ids);
            }

            /// <summary>
            /// <para>Caller are encouraged to provide a copy of type and value.</para>
            /// <para>If you really insist of loading the same instance across attributes objects,
            /// then set copy to false.</para>
            /// </summary>
            public bool Load(AttributeType type, AttributeValue value, bool copy) {
                // A mismatched pair is rejected before anything is assigned, so a failed load
                // leaves any earlier Type and Value in place.
                if (type == null || value == null || value.TypeId != type.Id)
                    return false;
                Type = copy
                    ? type?.CopyRecord(EntityParts.All)
                    : type;
                Value = copy
                    ? value?.CopyRecord(EntityParts.All)
                    : value;
                return true;
            }

            public bool Unload() {
                // The return value tells the caller whether this call actually cleared something,
                // and Attributes.Unload counts items by it.
                bool wasLoaded = IsLoaded;
                Value = null;
                Type = null;
                return wasLoaded;
            }

            public Attribute GetAttribute() {
                if (!IsLoaded)
                    return null;
                return new Attribute(Type, Value);
            }

            public Item DeepCopy() {
                // The constructor builds a new id list, so the copy's ids grow independently of
                // this item's ids.
                var item = new Item(Ids);
                if (IsLoaded)
                    item.Load(Type, Value, copy: true);
                return item;
            }

        }

        public class ItemComparer : IComparer<Item> {
            /// <summary>
            /// Sort order is nulls first, then unloaded items, then loaded items. Loaded items are
            /// ordered by type scope (as an int), then type name, then value name. For example, two
            /// loaded items with equal scope and type names "Color" and "Size" give a negative
            /// result.
            /// </summary>
            public int Compare(Item x, Item y) {
                if (ReferenceEquals(x, y)) return 0;
                if (x == null) return -1;
                if (y == null) return 1;
                if (!x.IsLoaded) return y.IsLoaded ? -1 : 0;
                if (!y.IsLoaded) return 1;
                var xt = x.Type;
                var yt = y.Type;
                if (xt.Scope != yt.Scope) {
                    return (int)xt.Scope < (int)yt.Scope ? -1 : 1;
                }
                int r = xt.Name.CompareTo(yt.Name);
                if (r != 0)
                    return r;
                return x.Value.Name.CompareTo(y.Value.Name);
            }
        }

        public class ItemsAddedEventArgs : EventArgs {
            public List<Item> Items { get; }
            public ItemsAddedEventArgs(List<Item> items) {
                Items = items ?? new List<Item>();
            }
        }
        private Dictionary<EntityId, Item> _Map = new Dictionary<EntityId, Item>();
        public event EventHandler<ItemsAddedEventArgs> ItemsAdded;
        private void _UpdateCount() {
            // Raises notifications for every view derived from the key set. IdKeys and IdLists
            // only change when keys change, which is why this list is longer than the one in
            // _UpdateItems.
            OnPropertiesChanged("Count,IdKeys,IdLists,Items,LoadedItems,OrderedLoadedItems,LoadedCount");
        }

        private void _UpdateItems() {
            OnPropertiesChanged("Items,LoadedItems,OrderedLoadedItems,LoadedCount");
        }
        private bool _IsDirty;
        public bool IsDirty {
            get => _IsDirty;
            // Notifications fire before the flag is stored, and they fire on every true
            // assignment, even when the set was already dirty.
            set {
                if (value)
                    _UpdateCount();
                SetProperty(ref _IsDirty, value);
            }
        }
        private bool _IsLoaded;
        public bool IsLoaded {
            get => _IsLoaded;
            set => SetProperty(ref _IsLoaded, value);
        }

        /// <summary>
        /// Collects the value's own id and its sync id, in that order. Both may be the same id, and
        /// the Item constructor then keeps only one.
        /// </summary>
        private List<EntityId> _ExtractIds(AttributeValue value) {
            var list = new List<EntityId>();
            if (value == null)
                return list;

            var id = value.EntityId;
            if (id != null)
                list.Add(id);

            id = value.Info?.Sync?.EntityId;
            if (id != null)
                list.Add(id);

            return list;
        }

        private bool AddItem(Item item) {
            if (item == null || item.Ids.Count == 0)
                return false;
            bool isKeyNew = false;
            // Every id is pointed at this item. A key that already exists is overwritten, which
            // moves it away from any other item that held it.
            foreach (var id in item.Ids) {
                if (_Map.TryInsert(id, item))
                    isKeyNew = true;
                else
                    _Map[id] = item;
            }

            if (isKeyNew)
                IsDirty = true;
            // Returns true only when at least one id was not a key before. Re-adding an item under
            // keys it already has returns false and leaves the dirty flag alone.
            return isKeyNew;
        }

        public bool Add(IEnumerable<IEnumerable<EntityId>> ids, bool affectDirty = true) {
            if (ids == null)
                return false;
            var wasDirty = IsDirty;
            var addedItems = new List<Item>();
            foreach (var idlist in ids.Where(idlist => idlist != null && idlist.Any())) {
                var item = new Item(idlist);
                if (AddItem(item))
                    addedItems.Add(item);
            }
            // With affectDirty false, a set that was clean before the call is made clean again.
            // The count notifications have still been raised by the IsDirty setter.
            if (!affectDirty && !wasDirty && IsDirty)
                IsDirty = false;
            if (addedItems.Count == 0)
                return false;

            ItemsAdded?.Invoke(this, new ItemsAddedEventArgs(addedItems));
            return true;
        }

        public bool Add(AttributeType type, AttributeValue value) {
            if (type == null || value == null || value.TypeId != type.Id)
                return false;
            var ids = _ExtractIds(value);
            if (ids.Count == 0)
                return false;
            // Looks for an existing item under either extracted id. If one is found, it is loaded
            // and extended with these ids instead of a second item being created.
            var item = FindItem(ids);
            bool isNew = item == null;
            if (isNew)
                item = new Item(ids);
            if (!item.Load(type, value, copy: true))
                return false;
            if (!isNew)
                item.AddIds(ids);
            // When no key is new, AddItem raises nothing, so the loaded-item views are refreshed
            // here instead.
            if (!AddItem(item))
                _UpdateItems();
            return true;
        }

        public bool Load(AttributeType type, AttributeValue value) {
            // Unlike Add, loading never creates items. It needs ids that were registered earlier.
            if (Count == 0 || type == null || value == null || value.TypeId != type.Id)
                return false;
            var ids = _ExtractIds(value);
            var item = FindItem(ids);
            if (item == null)
                return false; // Make sure an item already exists for preexisting info.
            if (!item.Load(type, value, copy: true))
                return false;
            item.AddIds(ids);
            if (!AddItem(item))
                _UpdateItems();
            IsLoaded = true;
            return true;
        }

        public int Load(IEnumerable<Tuple<AttributeType, AttributeValue>> typeValues) {
            // Each pair is loaded as a side effect of counting, and only the successful loads are
            // counted. IsLoaded becomes true whenever pairs are supplied, even if the set is empty
            // or no pair matched.
            int loadCount = Count == 0 ? 0 : typeValues.Count(tv => Load(tv.Item1, tv.Item2));
            if (typeValues.Any())
                IsLoaded = true;
            return loadCount;
        }

        public int Unload() {
            // Counts only the items that had been loaded. Keys stay in the map, so Count does not
            // change.
            int count = Items.Count(item => item.Unload());
            IsLoaded = false;
            if (count > 0)
                _UpdateItems();
            return count;
        }

        public bool Remove(EntityId valueId) {
            if (valueId == null)
                return false;
            var item = FindItem(valueId);
            // The lookup has to come before the removal, because once valueId is gone
            // FindItem(valueId) no longer finds the item. Removing all of the item's ids makes
            // sure no key is left pointing at it.
            var ids = item?.Ids; // Properly get all ids before removing the item.
            bool existed = _Map.Remove(valueId);
            if (ids != null) {
                foreach (var id in ids) {
                    if (_Map.Remove(id))
                        existed = true;
                }
            }
            if (existed)
                IsDirty = true;
            return existed;
        }

        public int ClearLoaded()
            => LoadedItems.ToList().Count(item => Remove(item.EntityId));

        public Item FindItem(EntityId valueId) {
            if (valueId == null)
                return null;
            return _Map.FindValue(valueId);
        }

        public bool Contains(EntityId valueId)
            => FindItem(valueId) != null;

        public Item FindItem(IEnumerable<EntityId> ids) {
            if (ids == null)
                return null;
            foreach (var id in ids) {
                var item = FindItem(id);
                if (item != null)
                    return item;
            }
            return null;
        }

        public bool Contains(IEnumerable<EntityId> ids)
            => FindItem(ids) != null;

        public int Count => _Map.Count;

        public IEnumerable<EntityId> IdKeys => _Map.Keys;

        /// <summary>
        /// Several keys share one Item, and Item does not override equality, so Distinct leaves
        /// each item once.
        /// </summary>
        public IEnumerable<Item> Items => _Map.Values.Distinct();

        public IEnumerable<Item> LoadedItems => Items.Where(item => item.IsLoaded);

        public IEnumerable<Item> OrderedLoadedItems => LoadedItems.OrderBy(item => item, new ItemComparer());


        public List<Attribute> GetLoadedAttributes() {
            return OrderedLoadedItems.Select(item => item.GetAttribute())
                .Where(attr => attr != null).ToList();
        }

        public int LoadedCount => LoadedItems.Count();

        /// <summary>
        /// Returns new lists, so callers can change them without touching the items.
        /// </summary>
        public List<List<EntityId>> IdLists => Items.Select(item => item.Ids.ToList())
            .ToList();

        public void CopyFrom(Attributes source) {
            if (ReferenceEquals(this, source))
                return;
            var addedItems = new List<Item>();
            foreach (var item in source.Items.Where(item => item != null && item.IsValid)) {
                var myitem = FindItem(item.Ids);
                // The new item combines the source ids with the ids of the matching local item, so
                // AddItem repoints every old key to it.
                var newitem = new Item(item.Ids);
                if (myitem != null)
                    newitem.AddIds(myitem.Ids);
                // Local loaded data takes priority and is reused without copying. Otherwise the
                // source's data is copied in.
                if (myitem != null && myitem.IsLoaded)
                    newitem.Load(myitem.Type, myitem.Value, copy: false);
                else if (item.IsLoaded)
                    newitem.Load(item.Type, item.Value, copy: true);
                if (AddItem(newitem))
                    addedItems.Add(newitem);
            }
            var seen = source.Items.SelectMany(item => item.Ids).ToHash();
            // Drops local items that share no id with the source, which leaves this set matching
            // the source's items.
            var removish = Items.Where(item => !seen.ContainsAny(item.Ids)).ToList();
            foreach (var item in removish)
                Remove(item.EntityId);
            if (addedItems.Count > 0)
                ItemsAdded?.Invoke(this, new ItemsAddedEventArgs(addedItems));
        }

        public bool IsSame(Attributes other) {
            if (ReferenceEquals(this, other))
                return true;
            var comp = new EntityIdComparer();
            // Compares only the sorted key sets. Loaded types and values do not take part in the
            // comparison.
            var mylist = IdKeys.OrderBy(k => k, comp).ToList();
            var otherlist = other.IdKeys.OrderBy(k => k, comp).ToList();
            return mylist.ContentEquals(otherlist);
        }

        public Attributes DeepCopy() {
            var attrs = new Attributes();
            foreach (var item in Items)
                attrs.AddItem(item?.DeepCopy());
            attrs._IsLoaded = IsLoaded;
            attrs._IsDirty = IsDirty;
            return attrs;
        }
    }
}
