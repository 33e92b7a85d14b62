using System;
using System.ComponentModel;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Provides live status of the object after <see cref="StaticView.IScreenService.Receive"/>.
    /// </summary>
    public interface IClientStatus : INotifyPropertyChanged
    {
        // Observed by outer panel.

        /// <summary>
        /// The next location to connect to.
        /// </summary>
        /// <remarks>
        /// Observed by outer panel to connect.
        /// </remarks>
        ClientLocation ConnectLocation { get; }

        /// <summary>
        /// True if connect wants (or is) online not local.
        /// </summary>
        /// <remarks>
        /// Observed by outer panel to connect.
        /// </remarks>
        bool IsConnectWantOnline { get; }

        /// <summary>
        /// The current service location.
        /// </summary>
        ClientLocation Location { get; }

        /// <summary>
        /// True if the <see cref="Location"/> is LocationLocal.
        /// </summary>
        bool IsLocationLocal { get; }

        /// <summary>
        /// True if the <see cref="Location"/> is LocationRemote.
        /// </summary>
        bool IsLocationRemote { get; }

        /// <summary>
        /// True if the location can be changed.
        /// </summary>
        bool IsLocationChangeable { get; }

        /// <summary>
        /// True if the offline mode is online (false for local).
        /// </summary>
        bool IsOnlineMode { get; }

        /// <summary>
        /// True if the offline mode can be changed.
        /// </summary>
        bool IsOnlineModeChangeable { get; }

        /// <summary>
        /// True if the offline mode is for using offline.
        /// </summary>
        bool IsOfflineMode { get; }

        /// <summary>
        /// True if the offline service is enabled.
        /// </summary>
        bool IsOfflineAvailable { get; }

        /// <summary>
        /// The locally embedded file service.
        /// </summary>
        /// <remarks>
        /// Used for IDData property change and IDData generation
        /// only when this client is offline.
        /// </remarks>
        ClientLocation LocalLocation { get; }

        /// <summary>
        /// The current location.
        /// </summary>
        ClientLocation CurrentLocation { get; }

        /// <summary>
        /// The current state of the service.
        /// </summary>
        /// <remarks>
        /// When IDLE and closing, stop changing locations
        /// until ready.
        /// </remarks>
        ClientStateEnum ServiceState { get; }

        /// <summary>
        /// The last state notified.
        /// </summary>
        ClientStateEnum CurrentState { get; }

        /// <summary>
        /// The last state notified of online location.
        /// </summary>
        ClientStateEnum OnlineState { get; }

        /// <summary>
        /// The last state notified of local location.
        /// </summary>
        /// <remarks>
        /// Used for IDData property change and IDData generation
        /// when only this client is offline.
        /// </remarks>
        ClientStateEnum LocalState { get; }

        /// <summary>
        /// Gets what activation has been received with the current state.
        /// </summary>
        /// <remarks>
        /// For return out near Update event.
        /// </remarks>
        ActivationUpdate CurrentActivation { get; }

        /// <summary>
        /// Gets what software update is available.
        /// </summary>
        SoftwareUpdate SoftwareUpdateAvailable { get; }

        /// <summary>
        /// Gets if the current state suggests logging on,
        /// as there is no service combination available
        /// to make possible like Idle.
        /// </summary>
        bool IsLicenceRequired { get; }

        /// <summary>
        /// Gets a string of very short cache info or empty if there is none.
        /// </summary>
        /// <remarks>
        /// For the user to know a cache is in use.
        /// </remarks>
        string CacheInfo { get; }

        /// <summary>
        /// Gets a string of the last error for display or "" if no error.
        /// </summary>
        string LastError { get; }

        /// <summary>
        /// The current progress state, throughout any sync.
        /// </summary>
        IProgressBarState OverallProgress { get; }

        /// <summary>
        /// The current progress state, throughout any launch.
        /// Used for views themselves to initialise.
        /// </summary>
        IProgressBarState LaunchProgress { get; }

        /// <summary>
        /// The current progress state, throughout any background.
        /// Used for views as background updates.
        /// </summary>
        IProgressBarState BackgroundProgress { get; }

        /// <summary>
        /// The current progress state, throughout any outer.
        /// </summary>
        IProgressBarState OuterProgress { get; }

        /// <summary>
        /// The current progress state, throughout any extra (only used by client
        /// container).
        /// </summary>
        IProgressBarState OnlineProgress { get; }

        /// <summary>
        /// The current progress state, throughout any extra (only used by client
        /// container).
        /// </summary>
        IProgressBarState LocalProgress { get; }

        /// <summary>
        /// Gets if a teams update is currently in progress.
        /// </summary>
        /// <remarks>
        /// When not, it's intial load.
        /// </remarks>
        bool IsTeamsUpdateActive { get; }

        /// <summary>
        /// Gets if the client is currently active.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets if an upload is pending.
        /// </summary>
        bool IsUploadPending { get; }

        /// <summary>
        /// Gets the streaming log.
        /// </summary>
        ObservableCollectionEx<ObservableTraceItem> Log { get; }

        /// <summary>
        /// An event when the cache needs forcing to reload next available.
        /// </summary>
        event EventHandler Flush;

        /// <summary>
        /// An event on a failed first login attempt.
        /// the event for login.
        /// </summary>
        event EventHandler LoginRequired;

        /// <summary>
        /// An event when the client is available.
        /// </summary>
        event EventHandler Available;

        /// <summary>
        /// An event when the client is unavailable.
        /// </summary>
        event EventHandler Unavailable;

        /// <summary>
        /// The event for teams being updated.
        /// </summary>
        event EventHandler<TeamsUpdatedEventArgs> TeamsUpdated;

        /// <summary>
        /// The event for teams update has been completed and a log tree or so can be finalised.
        /// </summary>
        event EventHandler<TeamsUpdateCompleteEventArgs> TeamsUpdateComplete;

        /// <summary>
        /// The event when a new customer activation is available.
        /// </summary>
        event EventHandler<ActivationUpdate> Activation;

        /// <summary>
        /// An event when the state changes in the Service.
        /// </summary>
        event EventHandler<ClientStateEnumEventArgs> LiveState;

        /// <summary>
        /// The event for update.
        /// </summary>
        event EventHandler<UpdateEventArgs> Update;

        /// <summary>
        /// The event when athlete tests are loaded (ie athlete success with tests after are likely).
        /// </summary>
        event EventHandler<EntityIdHashSetEventArgs> AthleteTestsLoaded;

        /// <summary>
        /// Gets if a login is expected.
        /// </summary>
        bool IsLoginExpected { get; }

        /// <summary>
        /// Gets if login is required for any team selection.
        /// </summary>
        /// <remarks>
        /// This is always true for a team selection, not a team.
        /// </remarks>
        bool IsLoginRequired { get; }

        /// <summary>
        /// Gets if the offline service is currently available for use.
        /// </summary>
        /// <remarks>
        /// A user could allow to be in the config but the service can be
        /// still unavailable.
        /// </remarks>
        bool IsAvailable { get; }

        /// <summary>
        /// True if logout (and selection information) is allowed by the login settings.
        /// </summary>
        bool IsLogoutAvailable { get; }

        /// <summary>
        /// True if logout (and selection information) is possible at this time.
        /// Actual logout is <see cref="IsLoginRequired"/>.
        /// </summary>
        /// <remarks>
        /// Independent as can be offline but show logout always.
        /// </remarks>
        bool IsLogoutShown { get; }

        /// <summary>
        /// Gets if the attribute overview is checkable (and hence resync may be requested
        /// for attribute changes made out of range).
        /// </summary>
        /// <remarks>
        /// This doesn't mean it's always enabled, that depends 
        /// upon its filter status.
        /// </remarks>
        bool IsAttributeOverviewCheckable { get; }

        /// <summary>
        /// Gets the local summary data availability for attribute overview (old name was show attributes).
        /// </summary>
        IShowAttributes ShowAttributes { get; }

        /// <summary>
        /// The event used to show recent logs of actions taken.
        /// </summary>
        event EventHandler<ClientActionLogEventArgs> ActionLog;

        /// <summary>
        /// The event used for problems which must be reported twoards client use.
        /// </summary>
        event EventHandler<ClientProblemEventArgs> Problem;

        // User settings.

        /// <summary>
        /// Gets value for if the athlete are split in display as first and last names.
        /// </summary>
        bool IsAthleteNameSplit { get; }

        /// <summary>
        /// Gets value for if the height should be shown.
        /// </summary>
        bool IsShowAthleteHeight { get; }
    }
}
