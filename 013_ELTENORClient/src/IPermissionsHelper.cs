using System;
using LorreTra.ClientModel;
using ELTENOR.Model;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;

namespace ELTENOR.Client
{
    /// <summary>
    /// Helps with permissions from or within contexts.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Used so its single implementation can be shared.
    /// Various based contexts for permissions means it can't
    /// be a single fixed base implementation.
    /// </para>
    /// <para>Parameter naming conventions for permissions
    /// <list lang="ul">
    /// <item>By default applies only to athletes</item>
    /// <item>"Entity" to indicate the read permission applying to any entity type</item>
    /// <item>"Test" to indicate the read permission applying to tests only</item>
    /// </list>
    /// </para>
    /// </remarks>
    internal interface IPermissionsHelper
    {
        /// <summary>
        /// Gets the athlete read from the specified effective permissions.
        /// </summary>
        Permission ReadAthletePermission { get; set; }

        /// <summary>
        /// Gets the test read from the specified effective permissions for tests only,
        /// not athletes as that uses <see cref="ReadAthletePermission"/> instead.
        /// </summary>
        Permission ReadTestPermission { get; set; }

        /// <summary>
        /// Returns the athlete attribute ids for each can be seen (and hence the athletes tests).
        /// </summary>
        /// <param name="entityId">The athlete id for read test permissions.</param>
        /// <param name="finder">A pass through for the calling context to find entities from it's context.</param>
        /// <remarks>
        /// A default implementation is available for the normal <see cref="IClientProvider"/>.
        /// </remarks>
        List<Guid> GetAthleteAttributeValueIds(EntityId entityId, IFindEntity finder);

        /// <summary>
        /// Decide if the entity will pass the filters if safe to assume the athlete is readable.
        /// </summary>
        /// <param name="effectivePermissions">The effective permissions.</param>
        /// <param name="entity">The entity to inspect.</param>
        /// <param name="finder">A pass through for the calling context to find related entity ids and handle permissions.</param>
        /// <param name="translate">If translation should happen (if the calling context's sets will be the same
        /// as the permission.</param>
        /// <param name="translatedPermissions">The permissions should be taken from this object after translation
        /// or the passed permissions if it couldn't be used.</param>
        /// <returns>Returns true if the athlete is readable.</returns>
        bool CheckEntityReadPermission(EffectivePermissions effectivePermissions, IEntity entity,
            IFindAthleteAttributeIds finder, IFindAthleteAttributeIdsTranslateContext translate = null, EffectivePermissions translatedPermissions = null);
    }
}
