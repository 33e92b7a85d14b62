/*
 * Event data carrying a single client state value, set in the constructor and read-only
 * afterwards.
 */
using System;

using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public class ClientStateEnumEventArgs : EventArgs
    {
        public ClientStateEnum State { get; }

        public ClientStateEnumEventArgs(ClientStateEnum state)
        {
            State = state;
        }
    }
}
