using System.Linq;
using ELTENOR.Model;
using ELTENOR.Library;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Entity access class used when deserializing entities from the JSON file.
    /// </summary>
    public class JsonFileAccess : IEntityAccess
    {
        public JsonFile JsonFile { get; set; }

        public EntitySourceType SourceType { get { return EntitySourceType.Master; } }

        public Locker Locker { get { return null; } }

        /// <summary>
        /// Resolves links found while deserializing by searching the lists already read from the
        /// file; returns null until JsonFile is set, or for a null id, a part other than Members, or
        /// an entity type it does not handle.
        /// </summary>
        public IEntity GetEntity(EntityId entityId, EntityPart copy, RegisterType register)
        {
            if (entityId == null)
                return null;
            
            // Only the entity itself is held in the file, so requests for other parts cannot be
            // answered here.
            if (copy != EntityPart.Members)
                return null;

            switch (entityId.Entity)
            {
                case EntityType.Recording:
                    return JsonFile?.Recordings?.FirstOrDefault(r => r.EntityId == entityId);
                case EntityType.Test:
                    return JsonFile?.Jumps?.FirstOrDefault(r => r.EntityId == entityId);
                case EntityType.Athlete:
                    return JsonFile?.Athletes?.FirstOrDefault(r => r.EntityId == entityId);
                case EntityType.AttributeValue:
                    return JsonFile?.AttributeValues?.FirstOrDefault(r => r.EntityId == entityId);
                case EntityType.AttributeType:
                    return JsonFile?.AttributeTypes?.FirstOrDefault(r => r.EntityId == entityId);
            }

            return null;
        }

        /// <summary>
        /// Nothing read from the file is treated as hidden.
        /// </summary>
        public bool IsHidden(EntityId entityId)
        {
            return false;
        }
    }
}
