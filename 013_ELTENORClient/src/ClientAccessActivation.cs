/*
 * Exposes activation, software update and client identity queries as tasks by forwarding each one
 * to the client service.
 */
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;




namespace ELTENOR.Client
{
    public class ClientAccessActivation : IClientAccessActivation
    {
        protected ClientService Service { get; }

        public ClientAccessActivation(ClientService service)
        {
            Service = service;
        }

        //~~

        public Task<IList<Activation>> GetCollectionAsync()
        {
            // The synchronous activation list is wrapped into a task by TaskUtils.FromFunc. The
            // other two calls already return tasks and are passed straight through.
            return TaskUtils.FromFunc(() => Service.GetActivations());
        }

        public Task<SoftwareUpdate> GetSoftwareUpdateAsync(string appId)
        {
            return Service.GetSoftwareUpdateAsync(appId);
        }

        public Task<IClientIdentity> GetClientIdentityAsync()
        {
            return Service.GetClientIdentityAsync();
        }
    }
}
