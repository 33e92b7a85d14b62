/*
 * Binds a client service to one entity kind. T is the record type used for create, modify and
 * delete, and E is the item type of the observable collection. Subclasses pass the service and a
 * collection getter to the constructor. Writes await the service's entity calls and narrow each
 * result to T.
 */
using System;
using System.Linq;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;




namespace ELTENOR.Client
{
    public class ClientAccessEntity<T, E> : IClientAccessEntity<T, E>
        where T : class, IEntity
        where E : class, IEntity
    {
        protected ClientService Service { get; }

        /// <summary>
        /// A null getter means there is no observable collection for this entity kind.
        /// </summary>
        private Func<ObservableCollectionEx<E>> _GetObservableCollection { get; }

        public ClientAccessEntity(ClientService service, Func<ObservableCollectionEx<E>> getObservableCollection)
        {
            Service = service;
            _GetObservableCollection = getObservableCollection;
        }

        public ObservableCollectionEx<E> GetObservableCollection()
        {
            // A null getter makes this call throw NotImplementedException.
            if (_GetObservableCollection == null)
                throw new NotImplementedException();

            return _GetObservableCollection();
        }

        public async Task<ClientResult<T>> CreateAsync(T entity, EntityPart part = EntityParts.All,
            IProgressBarUpdate progress = null)
        {
            // ConfigureAwait(false) lets the rest of the method run off the caller's
            // synchronisation context.
            var result = await Service.CreateEntity(entity, part, progress).ConfigureAwait(false);
            // Derived<T> turns the service's general result into one typed as T.
            return result.Derived<T>();
        }

        public async Task<ClientResult<T>> ModifyAsync(T entity, EntityPart part = EntityParts.All,
            IProgressBarUpdate progress = null)
        {
            var result = await Service.ModifyEntity(entity, part, progress).ConfigureAwait(false);
            return result.Derived<T>();
        }

        public async Task<ClientResult<Tuple<EntityId, bool>>> DeleteAsync(T entity, IProgressBarUpdate progress = null)
        {
            // Delete results are returned unchanged, holding an EntityId and a flag rather than a
            // T.
            var result = await Service.DeleteEntity(entity, progress).ConfigureAwait(false);
            return result;
        }
    }
}
