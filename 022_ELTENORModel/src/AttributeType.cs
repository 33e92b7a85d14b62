/*
 * Represents a named attribute type entity with a scope and an overview flag. It is identified by
 * an EntityId built from its Guid and the fixed AttributeType entity kind. Property setters go
 * through the BindableBase helpers, and Name lists FullName and InfoName as dependants because
 * both simply echo it. Copying runs from CopyEntity or CopyFromEntity into the private DeepCopyTo,
 * which always carries identity, access and Info but copies the editable members only when the
 * Members flag is set. Equality and hashing rest on Id alone.
 */
using System;
using System.ComponentModel.DataAnnotations;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    public class AttributeType : BindableBase, IEntity, INotifyRemoved
    {
        private EntityId _entityId;
        private string _name = "";
        private bool _showInOverview = false;

        private EntityInfo _info;


        #region Properties

        public EntityId EntityId
        {
            get { return _entityId; }
            private set { SetPropertyWithDependants(ref _entityId, value, nameof(Id), nameof(EntityId)); }
        }
        public EntityType Entity => EntityType.AttributeType;
        public Guid Id
        {
            // Yields Guid.Empty while no EntityId has been set, as after the protected
            // constructor.
            get { return EntityId?.Id ?? Guid.Empty; }
            // The entity kind is fixed, so assigning any Guid produces an AttributeType
            // identifier.
            set { EntityId = EntityId.FromValue(Entity, value); }
        }


        public IEntityAccess Access { get; private set; }

        /// <summary>
        /// Stores the access that DeepCopyTo later hands on to copies.
        /// </summary>
        public void SetAccess(IEntityAccess access, bool keepDirect)
        {
            Access = access;
        }


        public AttributeScope Scope { get; private set; }


        public string Name
        {
            get { return _name;  }
            set { SetPropertyWithDependants(ref _name, value, nameof(FullName) + "," + nameof(InfoName), nameof(Name)); }
        }

        public string FullName => Name;

        public string InfoName => FullName;

        public override string ToString()
        {
            return this.EntityToString(incId: true);
        }


        public bool ShowInOverview
        {
            get { return _showInOverview; }
            set { SetProperty(ref _showInOverview, value, nameof(ShowInOverview)); }
        }



        #endregion

        #region Constructors

        protected AttributeType()
        { }

        public AttributeType(Guid id, AttributeScope scope, string name, bool showInOverview = false)
        {
            Id = id;
            Scope = scope;
            Name = name;
            ShowInOverview = showInOverview;
        }

        public override bool Equals(object obj)
        {
            // Two distinct instances are equal when their Ids match, so two instances that never
            // received an EntityId both report Guid.Empty and compare equal.
            return obj is AttributeType other && (ReferenceEquals(obj, this) || (other.Id == Id));
        }

        /// <summary>
        /// Hashes the same Id that Equals compares, so equal instances share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }


        #endregion

        #region IEntity Implementation

        /// <summary>
        /// Starts from a blank instance made with the protected constructor and fills it through
        /// DeepCopyTo; of the part flags only Members is consulted.
        /// </summary>
        public virtual IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            return CopyToEntity(new AttributeType(), part);
        }

        private IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            return DeepCopyTo(entity as AttributeType, part.HasFlag(EntityPart.Members));
        }

        public virtual bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Returns false when the source is null or not an AttributeType, because the as-cast
            // then yields null and no copy runs.
            return (entity as AttributeType)?.CopyToEntity(this, part) != null;
        }


        /// <summary>
        /// Attribute types have no owning link, unlike AttributeValue, whose owner is its type
        /// link.
        /// </summary>
        public IEntityLink Owner => null;

        public EntityInfo Info
        {
            get { return _info; }
            set { SetPropertyOnReferenceChange(ref _info, value, nameof(Info)); }
        }

        public bool IsPlaceholder => false;

        public bool IsGenerated => false;


        public RegisterType RegisterType { get; set; }


        public DataState DataState => DataState.Basic;


        #endregion


        #region Copy and Update

        /// <summary>
        /// Identity, access and Info are always transferred, while Scope, Name and ShowInOverview
        /// move only when copyMembers is true; Info is assigned as the same reference, so source
        /// and copy share one EntityInfo object.
        /// </summary>
        private AttributeType DeepCopyTo(AttributeType copy, bool copyMembers = true)
        {
            if (copy == null) return null;

            copy.EntityId = EntityId; // Meant to set, not to copy
            copy.Access = Access;

            if (copyMembers)
            {
                copy.Scope = Scope;
                copy.Name = Name;
                copy.ShowInOverview = ShowInOverview;
            }

            copy.Info = Info;
            
            return copy;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by NotifyRemoved with empty event args; nothing fires when no handler is
        /// attached.
        /// </summary>
        public event EventHandler Removed;
        public void NotifyRemoved()
        {
            Removed?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
