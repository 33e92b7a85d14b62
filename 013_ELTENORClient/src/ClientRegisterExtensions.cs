using ELTENOR.Model;
using System.Collections.Generic;

namespace ELTENOR.Client
{

    /// <summary>
    /// Client register extension methods
    /// </summary>
    public static class ClientRegisterExtensions
    {
        /// <summary>
        /// register the entity
        /// </summary>
        /// <param name="self">the entity</param>
        /// <param name="service">the service</param>
        /// <param name="register">the register</param>
        public static bool ClientRegister(this IEntity self, IClientRegister service, RegisterType register)
        {
            // A missing service means nothing was registered, so the method returns false rather
            // than throwing.
            if (service == null)
                return false;

            // The entity is passed on as given; any null handling is left to the service.
            return service.RegisterEntity(self, register);
        }

        /// <summary>
        /// register the entities
        /// </summary>
        /// <param name="self">the entities</param>
        /// <param name="service">the service</param>
        /// <param name="register">the register</param>
        public static void ClientRegister(this IEnumerable<IEntity> self, IClientRegister service, RegisterType register)
        {
            // With no service the call does nothing and reports nothing; the entities go to the
            // service as one batch.
            if (service == null)
                return;

            service.RegisterEntities(self, register);
        }
    }
}
