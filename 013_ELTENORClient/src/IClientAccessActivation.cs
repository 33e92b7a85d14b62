/*
 * Asynchronous read-only queries for activations, a software update for a given app id, and the
 * client identity.
 */
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{

    public interface IClientAccessActivation
    {
        Task<IList<Activation>> GetCollectionAsync();

        Task<SoftwareUpdate> GetSoftwareUpdateAsync(string appId);

        Task<IClientIdentity> GetClientIdentityAsync();
    }

}
