/*
 * Lifecycle states of the client, from connecting and login through online, offline and local work
 * to logout, error and disposal.
 */
namespace ELTENOR.Client
{
    /// <summary>
    /// Numbering is implicit, so None is 0 and Disposed is 23, and inserting a member renumbers
    /// every member after it.
    /// </summary>
    public enum ClientStateEnum
    {
        None,
        Initial,
        Connecting,
        Upgrading,
        Repairing,
        Maintenance,
        Connected,
        LicenceRequired,
        LoginRequired,
        LoggingIn,
        Loading,
        Offline,
        Dropped,
        Online,
        Direct,
        Local,
        Working,
        Cancel,
        Disconnecting,
        Disconnected,
        LoggingOut,
        LoggedOut,
        Error,
        Disposed
    }
}
