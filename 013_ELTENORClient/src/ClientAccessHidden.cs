/*
 * Lists hidden entities through the client service, either as an observable collection or as a
 * task wrapping a synchronous lookup at the given register level. It keeps its own service
 * reference instead of deriving from the entity accessor base.
 */
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public class ClientAccessHidden : IClientAccessHidden
    {
        private ClientService Service { get; }

        public ClientAccessHidden(ClientService service)
        {
            Service = service;
        }

        public ObservableCollectionEx<IEntity> GetObservableCollection()
        {
            return Service.GetObservableHiddenEntities();
        }

        public Task<IList<IEntity>> GetCollectionAsync(RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.FindHiddenEntities(register));
        }
    }
}
