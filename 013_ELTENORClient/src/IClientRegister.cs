using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Registers entities from a client handler.
    /// </summary>
    public interface IClientRegister
    {
        /// <summary>
        /// Registers a new entity.
        /// </summary>
        /// <param name="entity">The entity to register.</param>
        /// <param name="register">What to register against.</param>
        /// <returns>True if the entity was registered.</returns>
        bool RegisterEntity(IEntity entity, RegisterType register);

        /// <summary>
        /// Registers the entities.
        /// </summary>
        /// <param name="entities">The release info entities.</param>
        /// <param name="register">What to register against.</param>
        /// <remarks>
        /// Might be called with null entites.
        /// </remarks>
        void RegisterEntities(IEnumerable<IEntity> entities, RegisterType register);
    }
}
