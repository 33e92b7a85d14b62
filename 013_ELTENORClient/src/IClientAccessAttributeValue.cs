/*
 * Attribute value access. Values belong to an attribute type, so lookups and collections take
 * either that type's id or a scope, and a value can also be resolved from a type name and a value
 * name together.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessAttributeValue : IClientAccessEntity<AttributeValue, AttributeValueExtra>
    {
        Task<AttributeValue> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic);

        Task<AttributeValue> GetByNameAsync(Guid attributeTypeId, string name, RegisterType register = RegisterType.Basic);

        /// <summary>
        /// Needs no type id, unlike GetByNameAsync, because the type is given by name within the
        /// scope.
        /// </summary>
        Task<AttributeValue> GetByNamesAsync(AttributeScope scope, string typeName, string valueName, RegisterType register = RegisterType.Basic);

        Task<IList<AttributeValue>> GetCollectionAsync(AttributeScope scope, RegisterType register = RegisterType.Basic);

        /// <summary>
        /// Overloads of GetCollectionAsync differ only in the first parameter's type,
        /// AttributeScope versus Guid, so calls that rely on the default register stay unambiguous.
        /// </summary>
        Task<IList<AttributeValue>> GetCollectionAsync(Guid attributeTypeId, RegisterType register = RegisterType.Basic);     

        ObservableCollectionEx<AttributeValueExtra> GetObservableCollection(Guid attributeTypeId, bool isFilterUnused = false);

        int GetUsageCount(Guid id);

    }
}
