/*
 * Represents an attribute value: a named entity that points to its AttributeType through an
 * EntityLink and reports that link as its owner. The link can be set directly, from an id, or from
 * a resolved type, and the Type setter rejects links of any other entity kind. TypeName, TypeScope
 * and FullName are read from the linked type on demand, falling back to empty or None when there
 * is no link. SetAccess and DeepCopyTo both rebuild the link through UpdateCopy with the access of
 * the instance that holds it. Equality needs both Id and TypeId to match.
 */
using System;
using System.ComponentModel.DataAnnotations;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    public class AttributeValue : BindableBase, IEntity, INotifyRemoved
    {
        private EntityId _entityId;
        private EntityLink<AttributeType> _type;
        private string _name = "";

        private EntityInfo _info;


        #region Properties

        public EntityId EntityId
        {
            get { return _entityId; }
            private set { SetPropertyWithDependants(ref _entityId, value, nameof(Id), nameof(EntityId)); }
        }
        public EntityType Entity => EntityType.AttributeValue;
        public Guid Id
        {
            get { return EntityId?.Id ?? Guid.Empty; }
            set { EntityId = EntityId.FromValue(Entity, value); }
        }


        public IEntityAccess Access { get; private set; }

        public void SetAccess(IEntityAccess access, bool keepDirect)
        {
            Access = access;
            // The type link is replaced with a copy made for the new access, with keepDirect
            // passed through, so the value and its link are rebuilt against the same access.
            Type = Type?.UpdateCopy(access, keepDirect, false);
        }


        public Guid TypeId
        {
            get { return Type?.Id ?? Guid.Empty; }
            set
            {
                // Skipping an unchanged id keeps the existing link object instead of swapping in a
                // bare one; for example, with no link, assigning Guid.Empty matches the Guid.Empty
                // getter and changes nothing.
                if (value == TypeId) return;

                // Builds a fresh link from the id alone, replacing whatever link was held before.
                Type = EntityLink<AttributeType>.FromId(EntityType.AttributeType, value);
            }
        }

        public EntityLink<AttributeType> Type
        {
            get { return _type; }
            set
            {
                // A null link is allowed and clears the type; any link whose Entity is not
                // AttributeType throws before the field changes.
                if (value != null && value.Entity != EntityType.AttributeType) throw new ArgumentException(ModelResources.EntityType.AttributeValue.Capital + " " + ModelResources.EntityType.AttributeType.Lower + " link cannot be of type '" + value.Entity.ToValueString() + "'");

                // TypeId, TypeName and TypeScope are passed as dependants because all three are
                // read from this link.
                SetPropertyWithDependants(ref _type, value, nameof(TypeId) + "," + nameof(TypeName) + "," + nameof(TypeScope), nameof(Type));
            }
        }

        /// <summary>
        /// Reads the linked type inside LockedFunction; a missing link or a null resolved type
        /// gives an empty string, and TypeScope likewise falls back to AttributeScope.None.
        /// </summary>
        public string TypeName => Type?.LockedFunction(at => at?.Name ?? "") ?? "";
        public AttributeScope TypeScope => Type?.LockedFunction(at => at?.Scope ?? AttributeScope.None) ?? AttributeScope.None;


        public string Name
        {
            get { return _name;  }
            set { SetPropertyWithDependants(ref _name, value, nameof(FullName) + "," + nameof(InfoName), nameof(Name)); }
        }

        /// <summary>
        /// Prefixes the link's full name only when a link exists and is named: a link named Color
        /// with Name Red gives "Color - Red", otherwise the result is just Red.
        /// </summary>
        public string FullName => Type == null || !Type.IsNamed ? Name : Type.FullName + " - " + Name;

        public string InfoName => FullName;


        public override string ToString()
        {
            return this.EntityToString(incId: true);
        }


        #endregion

        #region Constructors

        protected AttributeValue()
        { }

        public AttributeValue(Guid id, Guid typeId, string name)
        {
            Id = id;
            TypeId = typeId;
            Name = name;
        }

        /// <summary>
        /// A null type yields a null link rather than throwing, leaving TypeId at Guid.Empty.
        /// </summary>
        public AttributeValue(Guid id, AttributeType type, string name)
        {
            Id = id;
            Type = type?.GetEntityLink();
            Name = name;
        }

        public AttributeValue(Guid id, EntityLink<AttributeType> type, string name)
        {
            Id = id;
            Type = type;
            Name = name;
        }


        public override bool Equals(object obj)
        {
            // Unlike AttributeType, matching Ids are not enough: TypeId must match too, so the
            // same Id under two types counts as two different values.
            return obj is AttributeValue other && (ReferenceEquals(obj, this) || (other.Id == Id && other.TypeId == TypeId));
        }

        public override int GetHashCode()
        {
            // Combines both Ids with XOR, so values that are equal under Equals share a hash.
            return Id.GetHashCode() ^ TypeId.GetHashCode();
        }


        #endregion

        #region IEntity Implementation

        public virtual IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Fills a blank instance from the protected constructor; only the Members flag decides
            // whether Type and Name are copied.
            return CopyToEntity(new AttributeValue(), part);
        }

        private IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            return DeepCopyTo(entity as AttributeValue, part.HasFlag(EntityPart.Members));
        }

        public virtual bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Returns false when the source is null or not an AttributeValue.
            return (entity as AttributeValue)?.CopyToEntity(this, part) != null;
        }



        public IEntityLink Owner => Type;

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

        private AttributeValue DeepCopyTo(AttributeValue copy, bool copyMembers = true)
        {
            if (copy == null) return null;

            copy.EntityId = EntityId; // Meant to set, not to copy
            copy.Access = Access;

            if (copyMembers)
            {
                // TypeId is set first, then Type overwrites it with a copy of the source link made
                // with the source's Access and keepDirect true; a null source link leaves
                // copy.Type null.
                copy.TypeId = TypeId;
                copy.Type = Type?.UpdateCopy(Access, true, false);
                copy.Name = Name;
            }

            // Info is shared by reference with the source rather than duplicated.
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
