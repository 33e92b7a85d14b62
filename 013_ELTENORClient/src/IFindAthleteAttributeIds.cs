using System;
using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Finds the valid attribute ids for an athlete.
    /// </summary>
    internal interface IFindAthleteAttributeIds
    {
        /// <summary>
        /// Find option for an athlete.
        /// </summary>
        /// <param name="entityId">The entity id for the athlete.</param>
        /// <returns>The attributes found.</returns>
        /// <remarks>
        /// Permission read by athlete is done at a higher level.
        /// </remarks>
        List<Guid> GetAthleteAttributeValueIds(EntityId entityId);
    }

    /// <summary>
    /// Finds the valid attribute ids for an athlete in a context that can be translated.
    /// </summary>
    internal interface IFindAthleteAttributeIdsTranslateContext
    {
        /// <summary>
        /// Gets if transltion has been called (or reset afterwards).
        /// </summary>
        /// <remarks>
        /// This tracks when sets are either the same or require translation.
        /// </remarks>
        bool IsTranslated { get; set; }

        /// <summary>
        /// Gets a method to give access to the translation once required (so far as
        /// for effective permissions this is lazy).
        /// </summary>
        Func<EntityId, IClientTranslate, EntityId> Translate { get; }
    }
}
