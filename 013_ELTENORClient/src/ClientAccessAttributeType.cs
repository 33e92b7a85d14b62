/*
 * Gives task-based attribute type lookups by id or by scope and name, scoped lists and usage
 * counts, all forwarded to the client service. The generic base supplies create, modify and
 * delete, with the service's observable attribute type getter as its collection source.
 */
using System;
using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;




namespace ELTENOR.Client
{
    /// <summary>
    /// Reads return plain AttributeType, while the observable collections hold AttributeTypeExtra
    /// items that carry usage counts.
    /// </summary>
    public class ClientAccessAttributeType : ClientAccessEntity<AttributeType, AttributeTypeExtra>, IClientAccessAttributeType
    {
        public ClientAccessAttributeType(ClientService service) : base(service, service.GetObservableAttributeTypes)
        {
        }

        public Task<AttributeType> GetByIdAsync(Guid id, RegisterType register = RegisterType.Data)
        {
            return TaskUtils.FromFunc(() => Service.GetAttributeType(id, register));
        }

        public Task<AttributeType> GetByNameAsync(AttributeScope scope, string name, RegisterType register = RegisterType.Data)
        {
            return TaskUtils.FromFunc(() => Service.GetAttributeTypeByName(scope, name, register));
        }

        public Task<IList<AttributeType>> GetCollectionAsync(AttributeScope scope, RegisterType register = RegisterType.Data)
        {
            // Passes false for the service's second parameter, where the observable overload below
            // passes the caller's filter flag.
            return TaskUtils.FromFunc(() => Service.GetAttributeTypes(scope, false, register));
        }

        public ObservableCollectionEx<AttributeTypeExtra> GetObservableCollection(AttributeScope scope, bool isFilterUnused = false)
        {
            // This scoped overload sits beside the base's parameterless GetObservableCollection,
            // and callers choose a scope and whether unused types are filtered.
            return Service.GetObservableAttributeTypes(scope, isFilterUnused);
        }

        //~~

        public int GetUsageCount(Guid id)
        {
            // The raw Guid is wrapped as an AttributeType EntityId before the service looks up the
            // count.
            return Service.GetAttributeUsageCount(EntityId.FromValue(EntityType.AttributeType, id));
        }
    }
}
