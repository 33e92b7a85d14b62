/*
 * Groups ClientStateEnum values into named categories for checks on client state. IsAvailable
 * widens IsRunning with Working, and IsAvailableOrLoading adds Loading to that; the other checks
 * list their states directly. The groups overlap: Working and Loading are both starting states,
 * Working is also available and open, and Dropped is running but not open.
 */
using ELTENOR.Library;

namespace ELTENOR.Client {
    public static class ClientStateExtensions {
        public static bool IsRunning(this ClientStateEnum state) {
            // Dropped counts as running even though IsOpen excludes it.
            return state == ClientStateEnum.Online || state == ClientStateEnum.Direct || state == ClientStateEnum.Local || state == ClientStateEnum.Offline || state == ClientStateEnum.Dropped;
        }
        public static bool IsAvailable(this ClientStateEnum state) {
            return IsRunning(state) || state == ClientStateEnum.Working;
        }
        public static bool IsAvailableOrLoading(this ClientStateEnum state) {
            return IsAvailable(state) || state == ClientStateEnum.Loading;
        }
        public static bool IsStarting(this ClientStateEnum state) {
            return state == ClientStateEnum.Connecting || state == ClientStateEnum.Upgrading || state == ClientStateEnum.Repairing || state == ClientStateEnum.Maintenance || state == ClientStateEnum.Connected || state == ClientStateEnum.LoggingIn || state == ClientStateEnum.Loading || state == ClientStateEnum.Working;
        }
        public static bool IsLogoutAvailable(this ClientStateEnum state) {
            // Logout is also allowed while connecting, connected, logging in or loading, but not
            // during Upgrading, Repairing, Maintenance or any IsClose state.
            return IsAvailable(state) || state == ClientStateEnum.Connecting || state == ClientStateEnum.Connected || state == ClientStateEnum.LoggingIn || state == ClientStateEnum.Loading;
        }
        /// <summary>
        /// Meaning there is an authenticated and open connection to a data resource
        /// </summary>
        public static bool IsOpen(this ClientStateEnum state) {
            // Differs from IsRunning by including Working and leaving out Dropped.
            switch (state) {
                case ClientStateEnum.Offline:
                case ClientStateEnum.Online:
                case ClientStateEnum.Direct:
                case ClientStateEnum.Local:
                case ClientStateEnum.Working:
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsClose(this ClientStateEnum state) {
            // Covers error, licence and login requirements, and every stage of disconnecting or
            // logging out.
            return state == ClientStateEnum.Error || state == ClientStateEnum.LicenceRequired || state == ClientStateEnum.LoginRequired || state == ClientStateEnum.Disconnecting || state == ClientStateEnum.Disconnected || state == ClientStateEnum.LoggingOut || state == ClientStateEnum.LoggedOut;
        }
        public static bool IsErrorOrDropped(this ClientStateEnum state) {
            // Dropped is grouped with Error here although IsRunning also counts it as running.
            return state == ClientStateEnum.Error || state == ClientStateEnum.Dropped;
        }
        public static bool IsOnlineOrWorking(this ClientStateEnum state) {
            switch (state) {
                case ClientStateEnum.Online:
                case ClientStateEnum.Working:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Of the running states, only Direct and Local are left out.
        /// </summary>
        public static bool IsOnlineOrOfflineOrDropped(this ClientStateEnum state) {
            return state == ClientStateEnum.Online || state == ClientStateEnum.Offline || state == ClientStateEnum.Dropped;
        }
    }
}
