/*
 * Shared contract for typed entity access. T is the entity passed to create, modify and delete,
 * and E is the item type of the observable collection.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using LorreTra.ClientModel;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessEntity<T, E> where T : class, IEntity where E : class, IEntity
    {
        ObservableCollectionEx<E> GetObservableCollection();

        /// <summary>
        /// part defaults to EntityParts.All and progress to null on create and modify alike.
        /// </summary>
        Task<ClientResult<T>> CreateAsync(T entity, EntityPart part = EntityParts.All, IProgressBarUpdate progress = null);

        Task<ClientResult<T>> ModifyAsync(T entity, EntityPart part = EntityParts.All, IProgressBarUpdate progress = null);

        /// <summary>
        /// Delete yields an EntityId paired with a Boolean rather than the entity itself.
        /// </summary>
        Task<ClientResult<Tuple<EntityId,bool>>> DeleteAsync(T entity, IProgressBarUpdate progress = null);
    }
}
