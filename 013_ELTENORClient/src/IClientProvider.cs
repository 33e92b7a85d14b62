using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Provides access in a client provider way to multiple LorreTra clients.
    /// </summary>
    /// <remarks>
    /// All implementations can assume single threaded access.
    /// Implementations must ensure the thread used is the correct one.
    /// </remarks>
    public interface IClientProvider : IDataProtector, IDisposable
    {
        /// <summary>
        /// An event for provider state including connection state.
        /// </summary>
        event EventHandler<ClientStateEnumEventArgs> State;

        /// <summary>
        /// An event for start of teams update in url provider.
        /// </summary>
        event EventHandler<EventArgs> TeamsUpdateStart;

        /// <summary>
        /// An event for complete of teams update in url provider.
        /// </summary>
        event EventHandler<TeamsUpdateCompleteEventArgs> TeamsUpdateComplete;

        /// <summary>
        /// An event when a teams update occurs with modifications,
        /// which normally requires a view to reload its data.
        /// </summary>
        event EventHandler<TeamsUpdatedEventArgs> TeamsUpdated;

        /// <summary>
        /// Setups up the provider with its relevant client service(s).
        /// </summary>
        /// <param name="location">The setup location.</param>
        /// <param name="config">The client configuration.</param>
        /// <param name="settings">The settings state.</param>
        /// <param name="trace">The trace forwarding.</param>
        Task SetupAsync(ClientLocation location, IClientConfig config, ISettings settings, TraceSource trace);

        /// <summary>
        /// Gets the offline service if there is one.
        /// </summary>
        IClientOffline GetOffline();

        /// <summary>
        /// Gets the online service if there is one.
        /// </summary>
        IClientOnline GetOnline();

        /// <summary>
        /// Initialise the provider as required before using.
        /// </summary>
        Task<ClientResult<ClientLocation>> Initialise(EntitySourceType sourceType, IProgressUpdater updater);

        /// <summary>
        /// Close the provider after use.
        /// </summary>
        /// <param name="updater">The update progress.</param>
        Task<ClientResult> Close(IProgressUpdater updater);

        /// <summary>
        /// Gets the current active LorreTra client location.
        /// </summary>
        ClientLocation Location { get; }

        /// <summary>
        /// Gets the query source being used (local or database).
        /// </summary>
        EntitySourceType SourceType { get; }

        /// <summary>
        /// Allow an update to be cancellable.
        /// </summary>
        ICancel Cancel { set; }

        /// <summary>
        /// Attempts to connect using the locations version information.
        /// </summary>
        /// <returns>True if the connection works.</returns>
        /// <remarks>
        /// Doesn't change the state of the connection or the contents of version.
        /// </remarks>
        Task<ClientResult> IsAvailable(IProgressUpdater updater);

        /// <summary>
        /// Gets if the athlete are split in display as first and last names.
        /// </summary>
        Task<ClientResult<bool?>> IsAthleteNameSplit(IProgressUpdater updater);

        /// <summary>
        /// Gets the available customer activations.
        /// </summary>
        Task<ClientResult<IList<Activation>>> Activations(IProgressUpdater updater);

        /// <summary>
        /// Test a location has a valid activation.
        /// </summary>
        /// <param name="act">The new location.</param>
        /// <returns>Non-null if the activation is valid.</returns>
        Task<ClientResult> TestActivationAsync(ActivationUpdate act);

        /// <summary>
        /// Gets if login is required for any team selection.
        /// </summary>
        /// <remarks>
        /// This is always true for a team selection, not a team.
        /// Multiple teams can be scanned and the selection made later.
        /// </remarks>
        bool IsLoginRequired { get; }

        /// <summary>
        /// Gets if the client has multiple team selection.
        /// </summary>
        bool IsMultiTeam { get; }

        /// <summary>
        /// Login to the Login database.
        /// </summary>
        /// <param name="updater">The update progress.</param>
        /// <returns>The user id and token.</returns>
        Task<ClientResult<(Guid userId, Token token)>> Login(IProgressUpdater updater);

        /// <summary>
        /// Recovers if possible and return the teams for the user.
        /// </summary>
        /// <param name="location">The url location using these team ids.</param>
        /// <returns>The resulting team info or null if not recovered.</returns>
        Task<ClientTeam> InitUserTeamsAsync(ClientLocation location);

        /// <summary>
        /// Dispatched for a user to select its current team.
        /// </summary>
        /// <remarks>
        /// Independent as occurs in the middle of loading.
        /// May not call team select only process.
        /// </remarks>
        Task<ClientTeamSelect> SelectTeamAsync(ClientTeam team, IProgressUpdater updater);

        /// <summary>
        /// Loads all entities.
        /// </summary>
        Task<ClientSyncResult> Load(IProgressUpdater updater, ClientSyncInput input);

        /// <summary>
        /// Updates upwards based on the newerthan data.
        /// </summary>
        Task<ClientSyncResult> Update(IProgressUpdater updater, ClientSyncInput input);

        /// <summary>
        /// Upload local entity data to an online or CSVs being an actioning.
        /// </summary>
        Task<ClientTransferResult> Actions(IProgressUpdater updater, ClientTransferInput input);

        /// <summary>
        /// The final data query of the evaluation.
        /// </summary>
        Task<ClientQueryResult> Query(IProgressUpdater updater, ClientQueryInput input);

        /// <summary>
        /// Gets if query is running per team in parallel (otherwise it's in sequence).
        /// </summary>
        bool IsParallelQuery { get; }
    }
}
