/*
 * Event data that carries one client action log item to handlers.
 */
using System;

using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public class ClientActionLogEventArgs : EventArgs
    {
        public ClientActionLogItem Item { get; }

        public ClientActionLogEventArgs(ClientActionLogItem item)
        {
            // The item is stored as given, and null is not rejected.
            Item = item;
        }
    }
}
