/*
 * Read-only event data that pairs a client location with a team selection, both set once in the
 * constructor.
 */
using System;

using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public class ClientTeamUpdateEventArgs : EventArgs
    {
        public ClientLocation Location { get; }
        public ClientTeamSelect TeamSelect { get; }

        public ClientTeamUpdateEventArgs(ClientLocation location, ClientTeamSelect teamSelect)
        {
            Location = location;
            TeamSelect = teamSelect;
        }
    }
}
