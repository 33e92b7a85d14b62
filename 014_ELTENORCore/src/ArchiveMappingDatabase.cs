using ELTENOR.ImportExport;
using ELTENOR.Model;
using System;
using System.Threading.Tasks;
using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.Core
{
    /// <summary>
    /// Maps archive entities onto the records in the IDataShim store, matching on id first and on
    /// name after. Each Find method returns null when nothing matches, so the caller can add the
    /// entity.
    /// </summary>
    class ArchiveMappingDatabase : IMappingTableDatabase
    {
        public ArchiveMappingDatabase(IDataShim db)
        {
            _db = db;
        }
        public async Task<AttributeType> FindAttributeTypeAsync(AttributeType attribType, AttributeValue attribValue)
        {
            // First check the match on the attribute value as it will be the most specific (barring an fk match on the attribute type) - if its
            // present just return the matching attribute type
            AttributeValue db_value = await _db.GetAttributeValueAsync(attribValue.Id).ConfigureAwait(false);
            if(db_value == null) // Wasn't found by fk so try to find a value by name within the attribute type (if it exists)
            {
                // The name lookup is scoped by the incoming type's scope and name. A value with
                // the same name under a different type is not matched.
                Guid db_id = await _db.GetAttributeValueIdByTypeValueNamesAsync(attribType.Scope, attribType.Name, attribValue.Name).ConfigureAwait(false);
                if (db_id != Guid.Empty)
                    db_value = await _db.GetAttributeValueAsync(db_id).ConfigureAwait(false);
            }
            AttributeType result = null;
            if (db_value != null)
            {
                // A value match takes priority over the type's own id. The returned type is the
                // one that owns the matched value, which may differ from attribType.Id.
                result = await _db.GetAttributeTypeAsync(db_value.TypeId).ConfigureAwait(false);
                if (result != null)
                    return result;
            }
            // Next check for the type by fk
            result = await _db.GetAttributeTypeAsync(attribType.Id).ConfigureAwait(false);
            if (result != null)
                return result;
            // and finally by name if not present
            Guid db_type_id = await _db.GetAttributeTypeIdByNameAsync(attribType.Scope, attribType.Name).ConfigureAwait(false);
            if (db_type_id == Guid.Empty)
                return null;
            result = await _db.GetAttributeTypeAsync(db_type_id).ConfigureAwait(false);
            return result;
        }
        public Task<Guid> AddAttributeTypeAsync(AttributeType attribType)
        {
            return _db.AddAttributeTypeAsync(attribType);
        }
        public async Task<AttributeValue> FindAttributeValueAsync(AttributeValue attribValue, Guid dbTypeId)
        {
            // First check if it's present by fk
            if (dbTypeId == Guid.Empty) // If no provided type to check against fail early...
                return null;
            AttributeValue result = await _db.GetAttributeValueAsync(attribValue.Id).ConfigureAwait(false);
            // An id match counts only if the value belongs to the given type. Otherwise the search
            // falls through to the name match within that type.
            if (result != null && result.TypeId == dbTypeId)
                return result;
            // If not attempt to get it by name within the provided attribute type
            Guid db_id = await _db.GetAttributeValueIdByNameAsync(dbTypeId, attribValue.Name).ConfigureAwait(false);
            if (db_id == Guid.Empty)
                return null;
            result = await _db.GetAttributeValueAsync(db_id).ConfigureAwait(false);
            return result;
        }
        public Task<Guid> AddAttributeValueAsync(AttributeValue attribValue)
        {
            return _db.AddAttributeValueAsync(attribValue);
        }
        public async Task<Athlete> FindAthleteAsync(Athlete athlete)
        {
            // First match on fk
            Athlete result = await _db.GetAthleteByIdAsync(athlete.Id).ConfigureAwait(false);
            if (result != null)
                return result;
            // Next match on the source id
            result = await _db.GetAthleteBySourceIdAsync(athlete.Id).ConfigureAwait(false);
            if (result != null)
                return result;
            // and finally the name
            if (string.IsNullOrWhiteSpace(athlete.Name))
                return null;
            result = await _db.GetAthleteByNameAsync(athlete.Name).ConfigureAwait(false);
            return result;
        }
        public Task<Guid> AddAthleteAsync(Athlete athlete)
        {
            return _db.AddAthleteAsync(athlete);
        }
        public Task<Guid> AddRecordingAsync(Recording recording)
        {
            return _db.AddRecordingAsync(recording, EntityParts.Core | EntityPart.Data);
        }
        public Task<Guid> AddJumpAsync(Jump jump)
        {
            return _db.AddJumpAsync(jump);
        }
        /// <summary>
        /// Returns the type and value for the given names, creating either one that is missing.
        /// Returns null if an add reports Guid.Empty or the re-read finds nothing.
        /// </summary>
        public async Task<Attribute> GetCreateAttributeAsync(AttributeScope scope, string typeName, string valueName)
        {
            Guid id = await _db.GetAttributeTypeIdByNameAsync(scope, typeName).ConfigureAwait(false);
            AttributeType at = id == Guid.Empty ? null : await _db.GetAttributeTypeAsync(id).ConfigureAwait(false);
            if(at == null)
            {
                // New types are created with a fresh Guid and a false flag.
                id = await _db.AddAttributeTypeAsync(new AttributeType(Guid.NewGuid(), scope, typeName, false)).ConfigureAwait(false);
                at = id == Guid.Empty ? null : await _db.GetAttributeTypeAsync(id).ConfigureAwait(false);
            }
            if (at == null)
                return null;
            id = await _db.GetAttributeValueIdByNameAsync(at.Id, valueName).ConfigureAwait(false);
            AttributeValue value = id == Guid.Empty ? null : await _db.GetAttributeValueAsync(id).ConfigureAwait(false);
            if (value == null)
            {
                id = await _db.AddAttributeValueAsync(new AttributeValue(Guid.NewGuid(), at.Id, valueName)).ConfigureAwait(false);
                value = id == Guid.Empty ? null : await _db.GetAttributeValueAsync(id).ConfigureAwait(false);
            }
            if (value == null)
                return null;
            return new Attribute(at, value);
        }

        IDataShim _db;
    }
}
