/*
 * Abstract base that stores the client and debug services given to client view models and exposes
 * them read-only.
 */
using ELTENOR.Client;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class ClientBaseViewModel
        : BaseViewModel
    {
        public IClientService ClientService { get; }
        public IClientDebugService DebugService { get; }

        public ClientBaseViewModel(IClientService clientService, IClientDebugService debugService)
        {
            ClientService = clientService;
            DebugService  = debugService;
        }
    }
}
