/*
 * Groups ClientDisconnectReason values into categories, and some values belong to two of them.
 * Connect and ConnectOnline are both connects and online, ConnectOffline is a connect that is also
 * offline, and Online and Offline also count for IsOnlineOffline. Logout and Disconnect count only
 * as disconnects, and any value not named returns false from every method.
 */
namespace ELTENOR.Client
{
    public static class ClientDisconnectReasonExtensions
    {
        public static bool IsConnect(this ClientDisconnectReason reason)
        {
            return (reason == ClientDisconnectReason.Connect ||
                    reason == ClientDisconnectReason.ConnectOnline ||
                    reason == ClientDisconnectReason.ConnectOffline);
        }

        public static bool IsOnline(this ClientDisconnectReason reason)
        {
            return (reason == ClientDisconnectReason.Connect ||
                    reason == ClientDisconnectReason.ConnectOnline ||
                    reason == ClientDisconnectReason.Online);
        }

        public static bool IsOffline(this ClientDisconnectReason reason)
        {
            return (reason == ClientDisconnectReason.ConnectOffline ||
                    reason == ClientDisconnectReason.Offline);
        }

        public static bool IsDisconnect(this ClientDisconnectReason reason)
        {
            return (reason == ClientDisconnectReason.Logout ||
                    reason == ClientDisconnectReason.Disconnect);
        }

        /// <summary>
        /// Only the plain Online and Offline values count here, not their connect variants.
        /// </summary>
        public static bool IsOnlineOffline(this ClientDisconnectReason reason)
        {
            return (reason == ClientDisconnectReason.Online ||
                    reason == ClientDisconnectReason.Offline);
        }
    }
}
