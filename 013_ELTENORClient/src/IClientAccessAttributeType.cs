/*
 * Attribute type access scoped by AttributeScope. It offers lookups by id or by name within a
 * scope, collections per scope, and an observable view of AttributeTypeExtra items.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessAttributeType : IClientAccessEntity<AttributeType, AttributeTypeExtra>
    {
        Task<AttributeType> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic);

        Task<AttributeType> GetByNameAsync(AttributeScope scope, string name, RegisterType register = RegisterType.Basic);

        Task<IList<AttributeType>> GetCollectionAsync(AttributeScope scope, RegisterType register = RegisterType.Basic);

        /// <summary>
        /// isFilterUnused defaults to false; GetUsageCount below answers synchronously for a single
        /// id.
        /// </summary>
        ObservableCollectionEx<AttributeTypeExtra> GetObservableCollection(AttributeScope scope, bool isFilterUnused = false);

        int GetUsageCount(Guid id);

    }
}
