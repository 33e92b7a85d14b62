/*
 * Event data for an accepted disconnect: the source text, whether the client wants to be online,
 * and the old and new locations. All four are set once in the constructor and are read-only
 * afterwards.
 */
using System;

using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public class ClientDisconnectAcceptedEventArgs : EventArgs
    {
        public string Source { get; }
        public bool IsWantOnline { get; }
        public ClientLocation OldLocation { get; }
        public ClientLocation NewLocation { get; }

        public ClientDisconnectAcceptedEventArgs(string source, bool isWantOnline, ClientLocation oldLocation, ClientLocation newLocation)
        {
            Source = source;
            IsWantOnline = isWantOnline;
            OldLocation = oldLocation;
            NewLocation = newLocation;
        }
    }
}
