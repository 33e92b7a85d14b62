using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorreTra.ClientModel
{
    /// <summary>
    /// Represents a 'Client' Athlete with explicit attribute values
    /// </summary>
    public class ClientAthlete :  Athlete
    {
        /// <summary>
        /// Value ids kept beside the base attributes so they survive copies made without full
        /// attribute objects.
        /// </summary>
        public List<Guid> AttributeValueIds { get; } = new List<Guid>();

        /// <summary>
        /// Create some derived Athlete with the given identifier.
        /// </summary>
        /// <param name="id">The identifier of the athlete.</param>
        public ClientAthlete(Guid id) : base(id) { }

        /// <summary>
        /// Create a deep copy of this athlete.
        /// This class deep copies everything and is suitable for ToClient.
        /// </summary>
        /// <returns>A deep copy of this athlete.</returns>
        public override IEntity CopyEntity(EntityPart part = EntityParts.All)
        {
            return CopyToEntity(new ClientAthlete(Id), part);
        }

        protected override IEntity CopyToEntity(
            IEntity entity,
            EntityPart part = EntityParts.All)
        {
            // Ids are appended, so copying into an entity that already holds ids adds to them.
            if (part.HasFlag(EntityPart.Attributes))
            {
                (entity as ClientAthlete)?.AttributeValueIds.AddRange(AttributeValueIds);
            }
            // Base copy runs after the ids, so base attribute handling can still touch the target.
            return base.CopyToEntity(entity, part);
        }

        public override void SetAttributes(IEnumerable<ELTENOR.Model.Attribute> src)
        {
            base.SetAttributes(src);
            // Rebuilds the ids from the attributes just set, keeping the two lists in step.
            AttributeValueIds.CopyRange(Attributes.Select(a => a.ValueId));
        }
    }

    public static class ClientAthleteExtensions
    {
        /// <summary>
        /// Merges ids from Attributes and, for client athletes, the explicit list, without
        /// duplicates; attribute ids come first.
        /// </summary>
        public static List<Guid> GetAttributeValueIds(this Athlete athlete)
        {
            var ids = new List<Guid>();
            ids.AddRangeDistinct(athlete.Attributes.Select(a => a.ValueId));
            if (athlete is ClientAthlete clientAthlete)
            {
                ids.AddRangeDistinct(clientAthlete.AttributeValueIds);
            }
            return ids;
        }
    }
}
