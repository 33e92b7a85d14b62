/*
 * Wraps one item entity and an observable list of child entities so they act as a single entity.
 * Identity, naming, info and access members forward to the item, while DataState merges the item's
 * state with the state of every loadable child. Notifications flow upward: item property changes
 * are raised again under the same name, a child's DataState change raises DataState, and
 * collection edits hook or unhook child handlers and announce FirstChild and DataState. Copying
 * builds a new group from copies of the item and the children, and RegisterContained lists the
 * item first, followed by the children.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ELTENOR.Model
{
    public class EntityGroup<T, C> : BindableBase, IEntity, IEmbeddedParentEntity, IRegisterContainerEntity, INotifyRemoved where T : class, IEntity where C : class, IEntity
    {
        public T Item { get; }

        public ObservableCollectionEx<C> Children { get; } = new ObservableCollectionEx<C>();
        /// <summary>
        /// Null when the group has no children.
        /// </summary>
        public C FirstChild => Children.FirstOrDefault();
        public DataState DataState
        {
            get
            {
                // An item that isn't loadable counts as Basic and is returned at once, so children
                // are then ignored.
                var state = (Item as ILoadableEntity)?.DataState ?? DataState.Basic;
                if (state.IsBasic()) { return state; }
                bool availableMaster = state.IsAvailableOnlyMaster();
                bool notPresent = !state.IsAvailable();

                // Children that aren't ILoadableEntity are skipped; the others have their flags
                // ORed in and can mark the group as missing or master-only.
                foreach (ILoadableEntity child in Children.Select(child => child as ILoadableEntity).Where(child => child != null))
                {
                    var childState = child.DataState;
                    if (childState.IsAvailableOnlyMaster())
                    {
                        availableMaster = true;
                    }
                    if (!childState.IsAvailable())
                    {
                        notPresent = true;
                    }
                    state |= childState;
                }
                // Any missing member clears both availability bits. Otherwise any master-only
                // member clears AvailableLocal. For example, an item with Local|Master and a child
                // with Master only gives AvailableMaster.
                if (notPresent)
                {
                    state &= ~(DataState.AvailableLocal | DataState.AvailableMaster);
                }
                else if (availableMaster)
                {
                    state &= ~DataState.AvailableLocal;
                }
                // A finished outcome from any member beats an in-progress one: Loading with Loaded
                // gives Loaded, and queued loading is dropped as well.
                if (state.IsLoading() && (state.IsLoaded() || state.IsLoadingFailed()))
                {
                    state &= ~(DataState.Loading | DataState.LoadingQueued);
                }
                if (state.IsLoaded() && state.IsLoadingFailed())
                {
                    state &= ~DataState.Loading;
                }
                return state;
            }
        }
        public EntityGroup(T item)
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));

            if (Item is INotifyPropertyChanged notify) { notify.PropertyChanged += Item_PropertyChanged; }
            // Hooked here so the chained constructor's AddChildren already goes through
            // Children_CollectionChanged and each initial child gets its DataState handler.
            Children.CollectionChanged += Children_CollectionChanged;
        }
        public EntityGroup(T item, params C[] children) : this(item)
        {
            AddChildren(children);
        }

        public void AddChild(C child)
        {
            // Nulls are refused, so Children never holds null.
            if (child == null) { throw new ArgumentNullException(nameof(child)); }
            Children.Add(child);
        }
        public void AddChildren(params C[] children)
        {
            foreach (var child in children) { AddChild(child); }
        }
        private void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            e.OldItems?
                .SelectObject(item => item as INotifyPropertyChanged)
                .Where(item => item != null)
                .ForEach(item => item.PropertyChanged -= Child_PropertyChanged);
            e.NewItems?
                .SelectObject(item => item as INotifyPropertyChanged)
                .Where(item => item != null)
                .ForEach(item => item.PropertyChanged += Child_PropertyChanged);

            // Any add, remove or replace can change which child is first and the merged state, so
            // both are announced.
            OnPropertiesChanged(nameof(FirstChild) + "," + nameof(DataState));

        }
        /// <summary>
        /// The item's names are raised unchanged, so a change to the item's Name or DataState shows
        /// up as the group's own.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(e.PropertyName);
        private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Child properties other than DataState are not passed on.
            if (e.PropertyName == nameof(DataState))
            {
                OnPropertyChanged(nameof(DataState));
            }
        }

        #region IEntity
        public EntityId EntityId => Item.EntityId;
        public EntityType Entity => Item.Entity;
        public Guid Id { get => Item.Id; set => Item.Id = value; }
        public string Name => Item.Name;
        public string FullName => Item.FullName;
        public string InfoName => Item.InfoName;
        public override string ToString() => Item.ToString();

        public IEntityLink Owner => Item.Owner;
        public EntityInfo Info { get => Item.Info; set => Item.Info = value; }

        public IEntityAccess Access => Item.Access;
        public bool IsPlaceholder => Item.IsPlaceholder;
        public bool IsGenerated => Item.IsGenerated;
        /// <summary>
        /// The group's own value; unlike the members around it, it is not forwarded to the item.
        /// </summary>
        public RegisterType RegisterType { get; set; }

        public void SetAccess(IEntityAccess access, bool keepDirect) => Item.SetAccess(access, keepDirect);
        #endregion IEntity

        #region IEmbeddedParentEntity

        /// <summary>
        /// A count of 0 and an empty list (a new one on each read) are reported when the item has
        /// no embedded entities.
        /// </summary>
        public int EmbeddedCount => (Item as IEmbeddedParentEntity)?.EmbeddedCount ?? 0;

        public IEnumerable<IEntity> EmbeddedContained => (Item as IEmbeddedParentEntity)?.EmbeddedContained ?? new List<IEntity>();
        #endregion IEmbeddedParentEntity

        #region ICopyEntity
        /// <summary>
        /// The item and every child are copied with the same parts into a new group of the same
        /// generic type.
        /// </summary>
        public virtual IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) =>
            new EntityGroup<T, C>(
                Item.CopyRecord(part),
                Children.CopyRecords(part).ToArray());
        /// <summary>
        /// Returns null unless the target is an EntityGroup&lt;T, C&gt;; only the item is copied,
        /// so the target's children stay as they are.
        /// </summary>
        protected virtual IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            if (!(entity is EntityGroup<T, C> newEntity)) { return null; }

            newEntity.Item.CopyFromEntity(Item, part);
            return newEntity;
        }
        /// <summary>
        /// True whenever the source is an EntityGroup&lt;T, C&gt;; the source item is copied into
        /// this item, and the result of the item's own copy is not checked.
        /// </summary>
        public virtual bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) =>
            ((entity as EntityGroup<T, C>)?.CopyToEntity(this, part)) != null;
        #endregion
        #region IRegisterContainerEntity
        public IEnumerable<IEntity> RegisterContained
        {
            get
            {
                // A new list on each read, with the item followed by the children in collection
                // order.
                var ret = new List<IEntity> { Item };
                ret.AddRange(Children);
                return ret;
            }
        }
        #endregion
        #region INotifyRemoved
        public event EventHandler Removed;
        /// <summary>
        /// Subscribers hear of removal only through this call.
        /// </summary>
        public void NotifyRemoved() => Removed?.Invoke(this, EventArgs.Empty);
        #endregion
    }
}
