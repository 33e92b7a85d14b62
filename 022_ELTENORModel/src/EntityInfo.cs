/*
 * Holds two types. EntityInfo is an immutable record of an entity's update type, tag, sync,
 * creation and modification times and legacy id. EntityLink refers to another entity either by
 * EntityId, resolved through an IEntityAccess, or by holding the entity directly. A link stores a
 * name and full name when it is built, filling any that are missing from the resolved entity, and
 * counts as unlinked when that entity is a placeholder. Static factories choose which constructor
 * to use, and UpdateCopy rebinds a link to another access, reusing the link when nothing would
 * change.
 */
using System;
using System.Linq;
using System.Text;
using ELTENOR.Library;

namespace ELTENOR.Model
{
    #region Entity Info
    public class EntityInfo
    {
        public UpdateType Update { get; }
        public Tag Tag { get; }
        public ISync Sync { get; }

        public DateTime? CreatedDate { get; }
        public DateTime? ModifiedDate { get; }

        public EntityId LegacyId { get; }

        public EntityInfo(
            UpdateType update,
            Tag tag,
            ISync sync,
            DateTime createdDate,
            DateTime modifiedDate,
            EntityId legacyId)
        {
            Update = update;
            Tag = tag;
            Sync = sync;

            // A date is kept only when IsRecent accepts it; otherwise the property stays null.
            if (createdDate.IsRecent()) { CreatedDate = createdDate; }
            if (modifiedDate.IsRecent()) { ModifiedDate = modifiedDate; }
            LegacyId = legacyId;
        }

        public EntityInfo(
            UpdateType update,
            Tag tag,
            ISync sync,
            DateTime? createdDate,
            DateTime? modifiedDate,
            EntityId legacyId)
        {
            Update = update;
            Tag = tag;
            Sync = sync;

            // Same rule as the non-nullable overload, and a null date stays null.
            if (createdDate.HasValue && createdDate.Value.IsRecent()) { CreatedDate = createdDate; }
            if (modifiedDate.HasValue && modifiedDate.Value.IsRecent()) { ModifiedDate = modifiedDate; }
            LegacyId = legacyId;
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Update.ToValueString() ?? "");
            // The tag is shown when present. When it is missing it is still flagged as "<NOTAG>",
            // except for Embedded and Generated updates, where no tag is expected.
            if (Tag != null || (Update != UpdateType.Embedded && Update != UpdateType.Generated))
            {
                sb.Append(Tag == null ? ", <NOTAG>" : string.Format(", {0}", Tag));
            }
            if (CreatedDate.HasValue)
            {
                if (CreatedDate.HasValue)
                {
                    sb.Append(string.Format(", Created @ {0}", CreatedDate.Value));
                }
            }
            if (ModifiedDate.HasValue)
            {
                // Omitted when equal to the creation time, so an unmodified entity prints only
                // "Created @".
                if (ModifiedDate.HasValue && !Equals(CreatedDate, ModifiedDate))
                {
                    sb.Append(string.Format(", Modified @ {0}", ModifiedDate.Value));
                }
            }
            if (Sync != null)
            {
                sb.Append(string.Format(", Sync={0}", Sync));
            }
            if (LegacyId != null)
            {
                sb.Append(string.Format(", Legacy={0}", LegacyId.Id));
            }
            return sb.ToString();
        }
    }
    #endregion

    #region Entity Link
    public class EntityLink : IEntityLink
    {
        #region members
        private EntityId _entityId;
        private string _name;
        private string _fullname;

        #endregion members
        #region properties
        /// <summary>
        /// The stored id wins; a direct link takes the id of its entity, and the result is null
        /// when there is neither.
        /// </summary>
        public EntityId EntityId => _entityId ?? Direct?.EntityId;
        public EntityType Entity => _entityId?.Entity ?? Direct?.Entity ?? EntityType.None;
        public Guid Id => _entityId?.Id ?? Direct?.Id ?? Guid.Empty;

        protected IEntityAccess Access { get; }

        public IEntity Direct { get; }
        public bool IsDirect => this?.Direct != null;

        /// <summary>
        /// Name and full name each fall back on the other, so having either one makes the link
        /// named.
        /// </summary>
        public bool IsNamed => _name != null || _fullname != null;
        public string Name => _name ?? _fullname;
        public string FullName => _fullname ?? _name;

        public bool IsLinked { get; }
        #endregion properties
        #region methods
        /// <summary>
        /// The access is asked first by EntityId, and Direct is used when there is no access or the
        /// lookup gives nothing; an id-only link without access returns null.
        /// </summary>
        public IEntity GetEntity(EntityPart copy, RegisterType register) => 
            ((this != null) ? Access?.GetEntity(EntityId, copy, register) : null) ?? (this != null ? Direct : null);

        protected EntityLink(
            EntityId entityId,
            IEntityAccess access,
            IEntity current,
            string name,
            string fullname,
            bool forceRefresh
            )
        {
            _entityId = entityId;
            Access = access;
            IsLinked = access != null;

            // A lookup happens only when no current entity was passed, an access exists, and a
            // name is missing or a refresh was asked for.
            if (current == null && access != null)
            {
                if (forceRefresh || name == null || fullname == null)
                {
                    // With a locker, the resolved entity is read inside the lock and current stays
                    // null, so the block below is skipped; without one, the entity goes to current
                    // and that block handles it.
                    var locker = access?.Locker;
                    if (locker != null)
                    {
                        using (locker.Lock())
                        {
                            if (GetEntity(EntityPart.None, RegisterType.No) is IEntity current2)
                            {
                                // A refresh replaces a known name only with a non-null one, so it
                                // never wipes a name.
                                if (name == null || (forceRefresh && current2.Name != null)) { name = current2.Name; }
                                if (fullname == null || (forceRefresh && current2.FullName != null)) { fullname = current2.FullName; }
                                // A placeholder target leaves the link unlinked even though an
                                // access was given.
                                if (current2.IsPlaceholder) { IsLinked = false; }
                            }
                        }
                    }
                    else
                    {
                        current = GetEntity(EntityPart.None, RegisterType.No);
                    }
                }
            }
            if (current != null)
            {
                if (name == null || (forceRefresh && current.Name != null)) { name = current.Name; }
                if (fullname == null || (forceRefresh && current.FullName != null)) { fullname = current.FullName; }
                if (current.IsPlaceholder) { IsLinked = false; }
            }
            // Blank or whitespace-only names are stored as null, so such a link reports IsNamed
            // false.
            _name = string.IsNullOrWhiteSpace(name) ? null : name;
            _fullname = string.IsNullOrWhiteSpace(fullname) ? null : fullname;
        }
        /// <summary>
        /// A direct link keeps no id or access; its EntityId and names come from the entity itself.
        /// </summary>
        protected EntityLink(IEntity direct)
        {
            Direct = direct;
            IsLinked = !direct.IsPlaceholder;
            var name = direct.Name;
            var fullname = direct.FullName;
            _name = string.IsNullOrWhiteSpace(name) ? null : name;
            _fullname = string.IsNullOrWhiteSpace(fullname) ? null : fullname;
        }
        public EntityLink UpdateCopy(IEntityAccess access, bool keepDirect = true, bool force = false)
        {
            // The same instance is returned when not forced, already named and bound to the same
            // access.
            if (!force && IsNamed && access == Access) { return this; }
            // A null access keeps the current one.
            return FromLink(this, access ?? Access, keepDirect, force) ?? this;
        }
        #endregion methods

        #region staticFactory
        private static EntityLink FromLink(EntityLink entityLink, IEntityAccess access, bool keepDirect, bool forceRefresh)
        {
            if (entityLink == null) { return null; }

            var entityId = entityLink.EntityId;
            // No Id and direct? create a simple copy
            // No access and direct? create a simple copy
            // No access and placeholder? Just use the Id, access will try to resolve at a later time
            if (keepDirect || access == null || entityId == null)
            {
                // if it actually is direct, create a simple copy
                if (entityLink.IsDirect)
                {
                    return new EntityLink(entityLink.Direct);
                }
            }
            // Can't link via Id, so return an unlinked link
            if (entityId == null) { return entityLink; }

            if (forceRefresh)
            {
                // Names are dropped and refresh is forced, so the constructor looks both up again
                // through the access.
                return new EntityLink(entityId, access ?? entityLink.Access, null, null, null, true);
            }
            else
            {
                // Existing names carry over; a link that was direct passes true, so its names are
                // refreshed from the access.
                return new EntityLink(entityId, access ?? entityLink.Access, null, entityLink.Name, entityLink.FullName, entityLink.IsDirect);
            }
        }
        /// <summary>
        /// With no access the link is unlinked and unnamed; a null id gives null.
        /// </summary>
        public static EntityLink FromId(EntityId entityId) =>
            entityId != null ? new EntityLink(entityId, null, null, null, null, false) : null;
        public static EntityLink FromId(EntityType entity, Guid? id) =>
            FromId(EntityId.FromValue(entity, id));

        public static EntityLink FromValue(EntityId entityId, IEntityAccess access, IEntity current) =>
            entityId != null ? new EntityLink(entityId, access, current, null, null, false) : null;
        public static EntityLink FromValues(EntityId entityId, IEntityAccess access, string name, string fullname) =>
            entityId != null ? new EntityLink(entityId, access, null, name, fullname, false) : null;
        public static EntityLink FromDirect(IEntity direct) =>
            direct != null ? new EntityLink(direct) : null;
        /// <summary>
        /// Names carry over from the source, and a direct source forces a refresh through the
        /// access.
        /// </summary>
        public static EntityLink FromTranslate(EntityId entityId, IEntityAccess access, IEntityLink source) =>
            entityId == null ? null : (source == null ? new EntityLink(entityId, access, null, null, null, false) : new EntityLink(entityId, access, null, source.Name, source.FullName, source.IsDirect));
        #endregion statics

        /// <summary>
        /// The label is Direct or Linked for linked links and Placeholder or Unlinked otherwise;
        /// for example, FromId gives "&lt;Unlinked type id&gt;".
        /// </summary>
        public override string ToString() => 
            $"<{(IsLinked ? (IsDirect ? "Direct" : "Linked") : (IsDirect ? "Placeholder" : "Unlinked"))} {Entity.ToValueString()}{(EntityId == null ? "" : " " + EntityId.Id)}>{(IsNamed ? " - " + Name : "")}";

        /// <summary>
        /// A null link contributes a null id to the comparison.
        /// </summary>
        public static bool IsEqualIds(IEntityLink lhs, IEntityLink rhs) => 
            (lhs?.EntityId) == (rhs?.EntityId);
    }
    #endregion
}
