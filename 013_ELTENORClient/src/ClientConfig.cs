/*
 * Adapts the client service to IClientConfig and reads IsIgnoreDropped from the service on each
 * access rather than caching it.
 */
using System;
using LorreTra.ClientModel.Interfaces;




namespace ELTENOR.Client
{
    internal class ClientConfig : IClientConfig
    {
        private ClientService _service;

        public bool IsIgnoreDropped { get { return _service?.IsIgnoreDropped ?? false; } }

        public ClientConfig(ClientService service)
        {
            // A null service throws at construction.
            _service = service ?? throw new ArgumentNullException(nameof(service));
        }
    }
}
