/*
 * Reasons handed to IClientCheckDisconnect.CheckDisconnect; None is zero and the rest count up
 * from one.
 */
namespace ELTENOR.Client
{
    public enum ClientDisconnectReason
    {
        None = 0,

        Connect,
        ConnectOnline,
        ConnectOffline,

        Online,
        Offline,

        Logout,
        Disconnect

    }
}
