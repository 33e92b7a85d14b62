using LorreTra.ClientModel;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Find helper entity from within a context.
    /// </summary>
    internal interface IFindEntity
    {
        /// <summary>
        /// Find entity.
        /// </summary>
        /// <param name="entityId">The entity id for the entity.</param>
        /// <returns>The entity found.</returns>
        /// <remarks>
        /// Permission read by athlete is done at a higher level.
        /// </remarks>
        IEntity GetEntity(EntityId entityId);
    }
}
