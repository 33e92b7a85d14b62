/*
 * Asynchronous Boolean check given a disconnect reason and a client location; IClientControl holds
 * one in its CheckDisconnect property.
 */
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientCheckDisconnect
    {
        Task<bool> CheckDisconnect(ClientDisconnectReason reason, LorreTra.ClientModel.ClientLocation location);

    }

}
