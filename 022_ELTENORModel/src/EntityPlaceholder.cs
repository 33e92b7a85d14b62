/*
 * Stands in for an entity whose data isn't present. It carries the identity, names, owner, info,
 * data state and embedded count it was built with, and always reports IsPlaceholder as true. The
 * embedded list is always empty, whatever the count says. Copying gives a new placeholder with the
 * same values and access, while copying into one is refused.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;

namespace ELTENOR.Model
{
    #region Plaecholders
    public sealed class EntityPlaceholder : IEntity, IEmbeddedParentEntity
    {
        #region IEntity

        public EntityId EntityId { get; set; }
        public EntityType Entity { get; }
        /// <summary>
        /// The setter rebuilds EntityId from Entity, so Entity has to be set first.
        /// </summary>
        public Guid Id { get => EntityId?.Id ?? Guid.Empty; set => EntityId = EntityId.FromValue(Entity, value); }

        public IEntityAccess Access { get; private set; }
        /// <summary>
        /// keepDirect has no effect here.
        /// </summary>
        public void SetAccess(IEntityAccess access, bool keepDirect) => Access = access;

        public string Name { get; }
        public string FullName { get; }
        public string InfoName => FullName;
        public override string ToString() => this.EntityToString(true, true);

        public IEntityLink Owner { get; set; }
        public EntityInfo Info { get; set;  }
        public bool IsPlaceholder => true;
        public bool IsGenerated { get; }
        public RegisterType RegisterType { get; set; }
        #endregion
        public DataState DataState { get; }

        #region IEmbeddedParentEntity
        public int EmbeddedCount { get; }

        public IEnumerable<IEntity> EmbeddedContained { get; } = new List<IEntity>();
        #endregion IEmbeddedParentEntity

        public EntityPlaceholder(
            EntityType entityType,
            Guid id,
            string name,
            string fullname,
            IEntityLink owner,
            EntityInfo info,
            DataState dataState,
            int embeddedCount,
            bool isGenerated)
        {
            // Must come before Id, since the Id setter builds the EntityId from Entity.
            Entity = entityType;
            Id = id;
            // Each name falls back on the other.
            Name = name ?? fullname;
            FullName = fullname ?? name;

            Owner = owner;
            Info = info;
            DataState = dataState;
            EmbeddedCount = embeddedCount;
            IsGenerated = isGenerated;
        }

        #region ICopyEntity
        public IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // RegisterType is not carried over, so the copy starts with the default.
            var entity = new EntityPlaceholder(Entity, Id, Name, FullName, Owner, Info, DataState, EmbeddedCount, IsGenerated);
            entity.SetAccess(Access, true);
            return entity;
        }
        /// <summary>
        /// Always false; nothing is copied.
        /// </summary>
        public bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) => false;
        #endregion
    }
    #endregion Placeholder
}
