/*
 * Adds a Contains check that reports whether any update in a sequence matches both a given entity
 * type and a given id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ELTENOR.Model;

namespace ELTENOR.Data
{
    public static class DatabaseUpdateExtensions
    {
        public static bool Contains(this IEnumerable<DatabaseUpdate> collection, EntityType entity, Guid id)
        {
            // Stops at the first match; an empty sequence gives false.
            return collection.Where(u => (u.Entity == entity) && (u.Id == id)).Any();
        }
    }
}
