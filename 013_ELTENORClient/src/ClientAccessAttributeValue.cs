/*
 * Gives task-based access to attribute values through the client service: lookups by id, name or
 * scope, collections per scope or attribute type, and usage counts. Most queries call a
 * synchronous service method inside TaskUtils.FromFunc, while the observable collection and the
 * usage count are returned directly.
 */
using System;
using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public class ClientAccessAttributeValue : ClientAccessEntity<AttributeValue, AttributeValueExtra>, IClientAccessAttributeValue
    {
        /// <summary>
        /// Hands the service's observable attribute-value method group to the base class.
        /// </summary>
        public ClientAccessAttributeValue(ClientService service) : base(service, service.GetObservableAttributeValues)
        {
        }

        public Task<AttributeValue> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetAttributeValue(id, register));
        }

        public Task<AttributeValue> GetByNameAsync(Guid attributeTypeId, string name, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetAttributeValueByName(attributeTypeId, name, register));
        }

        public Task<AttributeValue> GetByNamesAsync(AttributeScope scope, string typeName, string valueName, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetAttributeValueByNames(scope, typeName, valueName, register));
        }

        public Task<IList<AttributeValue>> GetCollectionAsync(AttributeScope scope, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetAttributeValues(scope, register));
        }

        public Task<IList<AttributeValue>> GetCollectionAsync(Guid attributeTypeId, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetAttributeValues(attributeTypeId, false, register));
        }

        /// <summary>
        /// Returns the service's collection for the attribute type directly, with no task, passing
        /// isFilterUnused through.
        /// </summary>
        public ObservableCollectionEx<AttributeValueExtra> GetObservableCollection(Guid attributeTypeId, bool isFilterUnused = false)
        {
            return Service.GetObservableAttributeValues(attributeTypeId, isFilterUnused);
        }

        public int GetUsageCount(Guid id)
        {
            // Runs synchronously on the caller's thread and wraps the raw id in an EntityId of
            // type AttributeValue, the form the usage count query takes.
            return Service.GetAttributeUsageCount(EntityId.FromValue(EntityType.AttributeValue, id));
        }
    }
}
