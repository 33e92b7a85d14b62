using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorreTra.ClientModel
{
    /// <summary>
    /// Represents a Client Jump with explicit attribute values
    /// </summary>
    public class ClientJump : Jump
    {
        /// <summary>
        /// Set by callers; no copy method here transfers it.
        /// </summary>
        public bool IsTrialsDefined { get; set; }

        public List<Guid> AttributeValueIds { get; } = new List<Guid>();

        public ClientJump(Guid id) : base(id) { }

        /// <summary>
        /// Create a deep copy of this jump.
        /// This class deep copies everything and is suitable for ToClient.
        /// </summary>
        /// <returns>A deep copy of this jump.</returns>
        public override IEntity CopyEntity(EntityPart part = EntityParts.All)
        {
            return CopyToEntity(new ClientJump(Id), part);
        }

        protected override IEntity CopyToEntity(
            IEntity entity,
            EntityPart part = EntityParts.All)
        {
            // Ids are replaced, not appended, on the target jump.
            if (part.HasFlag(EntityPart.Attributes))
            {
                (entity as ClientJump)?.AttributeValueIds.CopyRange(AttributeValueIds);
            }
            return base.CopyToEntity(entity, part);
        }

        /// <summary>
        /// Copy this jump from entity
        /// </summary>
        /// <param name="entity">The jump.</param>
        public override bool CopyFromEntity(
            IEntity entity,
            EntityPart part = EntityParts.All)
        {
            // A client jump copies its own ids onto this one, then its base data; false only if
            // that copy returns null.
            if (entity is ClientJump clientJump)
            {
                return (clientJump.CopyToEntity(this, part) != null);
            }
            else if (entity is Jump strJump)
            {
                // A plain jump has no explicit id list, so ids are rebuilt from its attribute
                // objects.
                if (part.HasFlag(EntityPart.Attributes))
                {
                    AttributeValueIds.CopyRange(strJump.Attributes.Select(a => a.ValueId));
                }
                return base.CopyFromEntity(entity, part);
            }
            // Any entity that is not a jump is rejected with false.
            return false;
        }

        public override void SetAttributes(IEnumerable<ELTENOR.Model.Attribute> src)
        {
            base.SetAttributes(src);
            // Keeps the explicit ids matching the attributes just set.
            AttributeValueIds.CopyRange(Attributes.Select(a => a.ValueId));
        }
    }

    public static class ClientJumpExtensions
    {
        /// <summary>
        /// Same merge as for athletes: attribute ids first, then explicit ids, with duplicates
        /// dropped.
        /// </summary>
        public static List<Guid> GetAttributeValueIds(this Jump jump)
        {
            var ids = new List<Guid>();
            ids.AddRangeDistinct(jump.Attributes.Select(a => a.ValueId));
            if (jump is ClientJump clientJump)
            {
                ids.AddRangeDistinct(clientJump.AttributeValueIds);
            }
            return ids;
        }
    }
}
