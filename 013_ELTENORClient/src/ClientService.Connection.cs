/*
 * Manages the client's connection lifecycle. It launches a location by disconnecting, connecting,
 * loading and then running a manual update, and it also disconnects or logs out. It connects
 * directly to a single provider, with optional login and team selection, and disconnects from it.
 * Exceptions are classified to mark the service Dropped or to restore it, and provider state and
 * team events are forwarded onto the dispatcher. Entity create and modify requests and transfer
 * actions run through a provider and come back as result objects. The launch methods share
 * LiveServiceState, _locationActionLogGrouper and the location mutexes. Each launch first cancels
 * the current context, then creates a new one, then locks the bulk Location mutex before
 * _locationMutex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FrontInterfaces = ELTENOR.Library.Interfaces;
using CoreModel = ELTENOR.Model;
using CoreImportExport = ELTENOR.ImportExport;
using CoreLibrary = ELTENOR.Library;
using CoreEvaluation = ELTENOR.Evaluation;

using ClientModel = LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using System.Runtime.CompilerServices;
using LorreTra.ClientModel;

namespace ELTENOR.Client {
	public partial class ClientService : BaseService, IClientService {

		/// <summary>
		/// Returns true only when the exception shows a drop and the service is still available and
		/// not already Dropped. In that case the online state becomes Error, and the service state
		/// becomes Error when there is no MasterProvider, or Dropped when there is one.
		/// </summary>
		private bool _checkDropped(ICancel context, Exception ex, IProgressUpdater launch = null) {
			if (!ex.ContainsIsDroppedOrSystemDropped()) return false;
			
			// With IsIgnoreDropped set, plain dropped exceptions are ignored, but system-dropped
			// ones are still handled.
			if (Config.IsIgnoreDropped && !ex.ContainsSystemDroppedException()) return false;
			
			// Stops a drop from being handled again while the service is already Dropped or
			// unavailable.
			if (LiveServiceState == ClientStateEnum.Dropped || !LiveServiceState.IsAvailable()) return false;
			
			var message = $"Dropped connection to {Location.Description} - {ex.CompositeMessage()}";
			
			_setOnlineState(ClientStateEnum.Error);
			
			// An updater is created here only when the caller supplied none, and only that one is
			// disposed when the block ends.
			bool manageLaunch = launch == null;
			if (manageLaunch) launch = new ClientUpdater(LaunchSequence);
			using (new DisposeAction(() => { 
				if (manageLaunch) launch.Dispose();
			})) {
				// Without a master provider the drop is logged as an error problem; with one it is
				// logged as a connection problem, and _updateSkip is set.
				if (MasterProvider == null) {
					_setServiceState(ClientStateEnum.Error);
					launch.Update(message, ProgressState.Warning);
					_notifyErrorProblem(_appendActionLogItem(ProgressState.Warning, message, _locationActionLogGrouper));
				} else {
					_setServiceState(ClientStateEnum.Dropped);
					launch.Update(message, ProgressState.Warning);
					_notifyConnectionProblem(_appendActionLogItem(ProgressState.Warning, message, _locationActionLogGrouper));
					_updateSkip = true;
				}
				return true;
			}
		}
		/// <summary>
		/// Counterpart to _checkDropped: returns true only when the service is Dropped and the
		/// exception is null or not a drop. It restores the Working online state and the Online
		/// service state, and it reports the success item through the same connection-problem
		/// notification.
		/// </summary>
		private bool _checkUndropped(Exception ex, IProgressUpdater updater) {
			if (ex != null && ex.ContainsIsDroppedOrSystemDropped()) 
				return false;
			
			if (LiveServiceState != ClientStateEnum.Dropped) 
				return false;

			var message = $"Reconnected dropped connection to {Location.Description}";
			
			_setOnlineState(ClientStateEnum.Working);
			_setServiceState(ClientStateEnum.Online);
			
			if (updater != null) {
				updater.Update(message, ProgressState.Success);
			}
			var item = _appendActionLogItem(ProgressState.Success, message, _locationActionLogGrouper);

			_notifyConnectionProblem(item);
			return true;
		}

		/// <summary>
		/// Only the Upgrading, Repairing and Maintenance states are passed through to the online
		/// and service state; every other state is ignored here.
		/// </summary>
		private void OnlineProvider_State(object sender, ClientStateEnumEventArgs e) {
			switch (e.State) {
			case ClientStateEnum.Upgrading:
			case ClientStateEnum.Repairing:
			case ClientStateEnum.Maintenance:
				_setOnlineState(e.State);
				_setServiceState(e.State);
				break;
			}
		}

		/// <summary>
		/// Same filter as the online handler, but it updates the local state instead of the online
		/// state.
		/// </summary>
		private void LocalProvider_State(object sender, ClientStateEnumEventArgs e) {
			switch (e.State) {
			case ClientStateEnum.Upgrading:
			case ClientStateEnum.Repairing:
			case ClientStateEnum.Maintenance:
				_setLocalState(e.State);
				_setServiceState(e.State);
				break;
			}
		}

		/// <summary>
		/// Marshalled to the dispatcher; the error flag is reset at the start of each update.
		/// </summary>
		private void Provider_TeamsUpdateStart(object sender, EventArgs e) {
			DispatcherService.BeginInvoke(
				() => {
					IsTeamsUpdateActive = true;
					TeamsUpdateHadErrors = false;
				},
				"Provider_TeamsUpdateStart"
			);
		}

		/// <summary>
		/// The flags are set before TeamsUpdateComplete is raised, so handlers read the finished
		/// state.
		/// </summary>
		private void Provider_TeamsUpdateComplete(object sender, TeamsUpdateCompleteEventArgs e) {
			DispatcherService.BeginInvoke(
				() => {
					IsTeamsUpdateActive = false;
					TeamsUpdateHadErrors = e.HadErrors;
					TeamsUpdateComplete?.Invoke(this, e);
				},
				"Provider_TeamsUpdateComplete"
			);
		}

		private void Provider_TeamsUpdated(object sender, TeamsUpdatedEventArgs e) {
			// e.Teams is enumerated here only when state tracing is on.
			if (ClientTrace.IsTraceState) Trace.TraceVerbose($"OnlineProvider_TeamsUpdated ({e.RegionCode}, {e.Teams.Count()} teams)");
			
			// BeginInvoke delegate asynchronously
			DispatcherService.BeginInvoke(
				() => {
					TeamsUpdated?.Invoke(this, e);
				},
				"Provider_TeamsUpdated"
			);
		}

		/// <summary>
		/// The outer snapshot has one step. A null provider is reported as "Disconnect unnecessary"
		/// and returns at once, without the rate-limit delay. Otherwise the direct state moves
		/// Disconnecting to Disconnected around _closeProvider. Exceptions are not rethrown; they
		/// set the Error state and the last error and come back as the result.
		/// </summary>
		private async Task<ClientModel.ClientResult> _outerDirectDisconnect(ClientModel.Interfaces.IClientContext context, IClientProvider directProvider, IProgressUpdater parentOuter, IProgressUpdater directUpdater, IClientDirectState state) {
			using (CreateLauncher($"_outerDirectDisconnect ({directProvider?.Location?.ToString() ?? "<NULL Location>"})"))
			using (var outer = parentOuter.Snapshot(1))
			try {
				// direct provider top level
				if (directProvider == null) {
					outer.Value("Disconnect unnecessary");
					state?.SetDirectState(ClientStateEnum.Disconnected);
					return new ClientResult("Disconnect unnecessary");
				} else {
					// The location is captured before _closeProvider, because its return value
					// replaces directProvider.
					var location = directProvider?.Location;
					if (location != null) {
						outer.Update($"Directly disconnecting from {location}");
					} else {
						outer.Update("Directly disconnecting");
					}
					state?.SetDirectState(ClientStateEnum.Disconnecting);
					state?.SetDirectInfo(null);

					directProvider = await _closeProvider(directProvider, directUpdater).ConfigureAwait(false);
					
					state?.SetDirectState(ClientStateEnum.Disconnected);

					if (location != null) {
						outer.Information($"Directly disconnected from {location}");
					} else {
						outer.Information("Directly disconnected");
					}
				}
				
				// Service sync - Demand rate limit background service calls
				await Task.Delay(DemandLoadRateLimit).ConfigureAwait(false);

				// Ok
				return ClientModel.ClientResult.Ok;
			} catch (Exception ex) {
				outer.Exception("Direct disconnection error", ex);
				state?.SetDirectState(ClientStateEnum.Error);
				_setLastError(ex.CompositeMessage());
				return new ClientModel.ClientResult(ex);
			}
		}
		/// <summary>
		/// The outer snapshot has three steps: connect, login and team selection. A login or team
		/// step that does not run is marked with Skip(1), so the count stays aligned. On any
		/// failure the provider is closed and the exception is returned as the result, not thrown.
		/// </summary>
		private async Task<ClientModel.ClientResult<IClientProvider>> _outerDirectConnect(
			ClientModel.Interfaces.IClientContext context,
			ClientModel.ClientLocation location, 
			IClientSelectTeam selectTeam, EntitySourceType sourceType, 
			IProgressUpdater parentOuter, IProgressUpdater directUpdater, IClientDirectState state
		) {
			IClientProvider directProvider = null;

			using (CreateLauncher($"_outerDirectConnect ({location?.ToString() ?? "<NULL Location>"})"))
			using (var outer = parentOuter.Snapshot(3))
			try {
				// direct provider top level
				if (location == null || !location.IsSet || location.IsNone) throw new ClientException("No location specified");
				
				state?.SetDirectState(ClientStateEnum.Initial);
				state?.SetDirectInfo(null);

				outer.Update($"Directly connecting to {location.Description}");
				context.CheckCancel("_outerDirectConnect");

				try {
					// Any creation failure is wrapped in a ClientException that names the
					// location.
					directProvider = await ClientProviderRegister.CreateClient(location, Config, SettingsSource).ConfigureAwait(false);
				} catch (System.Exception ex) {
					throw new ClientException($"Unable to create provider for {location}", ex);
				}

				// The online part is taken before initialising; storage is initialised only when
				// it is not null.
				var directOnline = directProvider.GetOnline();

				state?.SetDirectState(ClientStateEnum.Connecting);

				// Assigning the context lets the provider's operations observe cancellation of
				// this launch.
				directProvider.Cancel = context;
				var result = await directProvider.Initialise(sourceType, directUpdater).ConfigureAwait(false);
				// Availability is checked only when Initialise succeeded, and Derived keeps
				// Initialise's value in the combined result.
				if (!result.IsError) result = (await directProvider.IsAvailable(directUpdater).ConfigureAwait(false)).Derived(result.Value);
				
				// The resolved ActualPath is written back to the location before success is
				// checked, so it is kept even on failure.
				var actualPath = directProvider?.Location?.ActualPath;
				if (actualPath != null) location.ActualPath = actualPath;

				if (!result.IsError) {
					state?.SetDirectState(ClientStateEnum.Connected);
					outer.Success($"Directly connected to {location.GetInfo(ClientLocationInfoFlag.Description,  " - ")}");
					
					if (directProvider.IsLoginRequired) {
						context.CheckCancel("_outerDirectConnect");
						state?.SetDirectState(ClientStateEnum.LoggingIn);
						outer.Update($"Logging in to {location.Description}");

						var loginResult = await directProvider.Login(directUpdater).ConfigureAwait(false);
						if (loginResult.IsError) throw new ClientException($"Failed to log in to {location}", loginResult.Exception);

						// The logged-in user id comes from the first item of the login result.
						location.UserId = loginResult.Value.Item1;
						outer.Success($"Logged in to {location.Description}", 1);
						_setUserLogin(location);
					} else {
						outer.Skip(1);
					}

					// Teams are handled only when a selection callback is supplied and the
					// provider is multi-team; no initial teams raises a plain Exception.
					if (selectTeam != null && directProvider.IsMultiTeam) {
						var initTeam = await directProvider.InitUserTeamsAsync(location);
						if (initTeam == null) throw new Exception($"User has no LorreTra teams, or services unavailable");

						var loadTeam = await directProvider.SelectTeamAsync(initTeam, outer).ConfigureAwait(false);
						if (loadTeam != null) {
							// For a loaded team that is not valid but has a user, the user's name
							// is taken from the location.
							if (!loadTeam.IsValid && loadTeam.User != null) loadTeam.User.Name = location.User;
							loadTeam.CopyTo(location);
						}

						// The user is asked only when the location lists more than one team. A
						// returned team with an empty Id, or with the current TeamId, causes no
						// switch.
						if (location.TeamList != null && location.TeamList.Count > 1 && loadTeam != null) {
							outer.Update($"Getting team selection for {location.Description}");
							var newTeam = await selectTeam.GetTeamSelectionAsync(location, loadTeam, context).ConfigureAwait(false);
							outer.Success($"Retrieved team selection for {location.Description}");
							if (newTeam != null && newTeam.Id != Guid.Empty) {
								if (newTeam.Id != location.TeamId) {
									var selTeam = await directProvider.SelectTeamAsync(newTeam, outer).ConfigureAwait(false);
									if (selTeam != null) selTeam.CopyTo(location);
								}
							}
						} else {
							outer.Skip(1);
						}
					} else {
						outer.Skip(1);
					}
				} else {
					// The provider's message, when there is one, is appended after " - ".
					throw new ClientException($"Failed to connect to {location}{(result.IsMessage ? $" - {result.Message}" : "" )}");
				}

				context.CheckCancel("_outerDirectConnect");
					
				// initialise storage - only done for successful completion of Login
				if (directOnline != null) {
					// Storage is initialised only after connection, login and team selection have
					// all succeeded.
					await directOnline.InitialiseStorage(null).ConfigureAwait(false);
				}

				state?.SetDirectState(ClientStateEnum.Working);
				
				return new ClientModel.ClientResult<IClientProvider>(directProvider);
			} catch (Exception ex) {
				outer.Exception("Direct connection error", ex);
				
				state?.SetDirectState(ClientStateEnum.Error);
				
				_setLastError(ex.CompositeMessage());

				// cleanup
				if (directProvider != null) {
					// Errors while closing are swallowed, so the original connection exception is
					// what gets returned.
					try {
						directProvider = await _closeProvider(directProvider, directUpdater).ConfigureAwait(false);
					} catch (Exception) { 
					}
				}
				
				return new ClientModel.ClientResult<IClientProvider>(ex);
			}
		}

		/// <summary>
		/// Returns true when the final state is Online, Direct or Local, false when it is Offline,
		/// and null for any other state, such as Error or LoginRequired. A null location is
		/// replaced with an empty ClientLocation.
		/// </summary>
		private async Task<bool?> _launchLocation(string op, ClientLocation location, bool wantOnline) {
			if (location == null) location = new ClientLocation();
			if (_isInitialLocation) _isInitialLocation = false;

			// default cancel adding to launcher
			await CancelContext(op).ConfigureAwait(false);

			// uses context
			var context = GetCreateContext();

			// Declared outside the try so the catch can tell a WorkOffline result from other
			// failures.
			ConnectResultType connect = ConnectResultType.None;
			ClientStateEnum state;

			using (var launcher = CreateLauncherReset($"_launchLocation ({op}, {location})"))
			using (OperationLog.StartFinish("ClientLocation"))
			using (var launch = new ClientUpdater(LaunchSequence, _appendActionLogItem))
			using (var outer = new ClientUpdater(OuterSequence)) {
				try {
					_setIsLocationChangeable(false);
					launcher.Context = context;

					(await launcher.LockBulkMutex(ClientServiceBulkMutexType.Location).ConfigureAwait(false)).ThrowIfError();
					(await launcher.LockMutex(_locationMutex).ConfigureAwait(false)).ThrowIfError();

					// Storing the run grouper makes later log items, including those from
					// _checkDropped and _checkUndropped, group under this launch.
					launch.Count($"{op} - {location.Description}", 1, null, ProgressLogged.Yes);
					_locationActionLogGrouper = launch.RunGrouper;

					outer.Count(op ?? "", 37);

					// Any existing connection is closed first; false means a plain disconnect, not
					// a logout.
					await _outerDisconnect(context, outer, false).ConfigureAwait(false);

					// Offline mode is refused unless the location has a backup.
					if (!wantOnline && !location.IsBackupAvailable) throw new ClientException($"Offline mode not supported for {location}");

					// may return WorkOffline
					var connectResult = await _outerConnect(context, location, wantOnline, outer).ConfigureAwait(false);
					// The value is read before ThrowIfError, so connect is already set when the
					// catch runs.
					connect = connectResult.Value;
					connectResult.ThrowIfError();
					
					// Special cases
					if (connect == ConnectResultType.LoginRequired) {
						// A LoginRequired result skips loading; the outer progress is synced and
						// only a note is logged.
						outer.Sync();
						launch.Information($"{op} note - {location.Description} - {LiveServiceState.ToValueString()}");
					} else {
						_setServiceState(ClientStateEnum.Loading);

						var result = await _loadAll(launcher, context, outer).ConfigureAwait(false);
						// State chain, for a result that was not cancelled: an exception that is
						// not a sync exception gives Error. Otherwise, no MainProvider gives
						// Offline, and a service location gives Online only when MasterProvider is
						// set. A non-service location gives Local. For example, a service location
						// with no master gives Offline. A cancelled load leaves the state
						// unchanged.
						if (!result.IsCancelled) _setServiceState(result.IsException && !result.IsSync ? ClientStateEnum.Error : MainProvider == null ? ClientStateEnum.Offline : location.IsService ? (MasterProvider == null ? ClientStateEnum.Offline : ClientStateEnum.Online) : ClientStateEnum.Local);

						if (result.IsCancelled) {
							launch.Cancel($"{op} cancelled", 1);
							_notifyErrorProblem(launch.LastActionLogItem);
						} else if (result.IsException) {
							launch.Exception($"{op}", result.Exception);
							_setLastError(result.Exception.CompositeMessage());
							_notifyErrorProblem(launch.LastActionLogItem);
						} else if (result.IsError) {
							launch.Warning($"{op} occurred with an initial value loading failure - {location.Description} - {LiveServiceState.ToValueString()}");
						} else {
							// Example: with wantOnline set and an Offline state, isExpected is
							// false, so a warning is logged. With wantOnline false and a Local
							// state, it is true. NoLocalOnline is never expected.
							var isExpected = (!wantOnline || LiveServiceState != ClientStateEnum.Offline)
								&& (wantOnline || (LiveServiceState != ClientStateEnum.Online && LiveServiceState != ClientStateEnum.Direct))
								&& connect != ConnectResultType.NoLocalOnline;
							if (isExpected) {
								launch.Success($"{op} succeeded - {location.Description} - {LiveServiceState.ToValueString()}");
							} else if (connectResult.IsMessage) {
								launch.Warning($"{op} warning - {connectResult.Message} - {LiveServiceState.ToValueString()} instead");
							} else {
								launch.Warning($"{op} warning - {location.Description} - {LiveServiceState.ToValueString()} instead");
							}
							// The Offline notification takes precedence over the general warning
							// notification.
							if (LiveServiceState == ClientStateEnum.Offline) {
								_notifyOfflineProblem(launch.LastActionLogItem);
							} else if (!isExpected) {
								_notifyWarningProblem(launch.LastActionLogItem);
							}
							// The manual update runs only on this non-error path, including when
							// the state was unexpected.
							await _manualUpdate(launcher, context, launch).ConfigureAwait(false);
						}
					}
				} catch (Exception ex) {
					outer.Sync();
					launch.Exception($"{op} failed", ex);
					if (connect == ConnectResultType.WorkOffline) {
						_notifyWorkOfflineProblem(launch.LastActionLogItem);
					} else {
						_notifyErrorProblem(launch.LastActionLogItem);
					}
					// LicenceRequired and LoginRequired are kept, so the caller still sees that
					// action is needed instead of a generic Error.
					if (LiveServiceState != ClientStateEnum.LicenceRequired && LiveServiceState != ClientStateEnum.LoginRequired) {
						_setServiceState(ClientStateEnum.Error);
						_setLastError(ex.CompositeMessage());
					}
				}
				finally {
					// Location changes are re-enabled on every exit path.
					_setIsLocationChangeable(true);
					// Report trace errors
					_TraceReport();
				}
				// The state is captured before recording data is removed, and it decides the
				// return value.
				state = LiveServiceState;
			}
						
			// remove any recording data
			await _RemoveRecordingData().ConfigureAwait(false);
						
			switch (state) {
			case ClientStateEnum.Online:
			case ClientStateEnum.Direct:
			case ClientStateEnum.Local:
				return true;
			case ClientStateEnum.Offline:
				return false;
			default:
				return null;
			}
		}
		/// <summary>
		/// Uses the same cancel, context and mutex order as _launchLocation. Success is judged only
		/// by the resulting state: LoggedOut for a logout, Disconnected otherwise.
		/// </summary>
		private async Task _launchDisconnect(bool logout) {
			// default cancel adding to launcher
			await CancelContext(logout ? "Logging Out" : "Disconnecting").ConfigureAwait(false);
						
			// uses context
			var context = GetCreateContext();

			using (var launcher = CreateLauncherReset("_launchDisconnect"))
			using (OperationLog.StartFinish(logout ? "ClientLogout" : "ClientDisconnect"))
			using (var launch = new ClientUpdater(LaunchSequence, _appendActionLogItem))
			using (var outer = new ClientUpdater(OuterSequence)) {
				try {
					_setIsLocationChangeable(false);
					launcher.Context = context;

					(await launcher.LockBulkMutex(ClientServiceBulkMutexType.Location).ConfigureAwait(false)).ThrowIfError();
					(await launcher.LockMutex(_locationMutex).ConfigureAwait(false)).ThrowIfError();

					// The previous location is kept only for its description in the log.
					var old = Location;

					launch.Count($"{(logout ? "Logging Out" : "Disconnecting")} - {old.Description}", 1, null, ProgressLogged.Yes);
					_locationActionLogGrouper = launch.RunGrouper;
						
					outer.Count("Disconnect");

					// Any current problem notification is cleared before disconnecting.
					_notifyRemoveProblem();

					await _outerDisconnect(context, outer, logout).ConfigureAwait(false);

					if (logout && LiveServiceState == ClientStateEnum.LoggedOut) {
						launch.Success($"Logout succeeded");
					} else if (!logout && LiveServiceState == ClientStateEnum.Disconnected) {
						launch.Success($"Disconnect succeeded");
					} else {
						launch.Error($"{(logout ? "Logout" : "Disconnect")} failed");
						_notifyErrorProblem(launch.LastActionLogItem);
					}
				} catch (Exception ex) {
					outer.Sync();
					launch.Exception($"{(logout ? "Logout" : "Disconnect")} failed", ex);
					_notifyErrorProblem(launch.LastActionLogItem);
					_setServiceState(ClientStateEnum.Error);
					_setLastError(ex.CompositeMessage());
				}
				finally {
					_setIsLocationChangeable(true);
				}
			}
		}

		/// <summary>
		/// Runs provider.Actions for a transfer input and never throws; failures come back in the
		/// result's Result. Outer progress comes from a snapshot of the parent when one exists.
		/// Otherwise a new updater with one step is created, or zero steps when the count is zero,
		/// or none when createOuter is false. The drop check runs only when droppedUpdater is
		/// given.
		/// </summary>
		private async Task<ClientTransferResult> _outerActions(ICancel context,
			ClientTransferInput input, IClientProvider provider, 
			IProgressUpdater parentOuter, IProgressUpdater providerUpdater,
			bool isSync,
			string preOp, string postOp, string errorOp, IProgressUpdater droppedUpdater,
			bool internalLaunch, string action,
			bool createOuter = true, IProgressUpdater preUpdater = null
		) {
			var averageCount = input?.Count ?? 0;
			// Fallback text example: a count of 1 with the action "Update" gives "1 Update"; a
			// count of 3 gives "3 Updates".
			var info = input?.GetInfo(true, ClientTransferInfoFlag.CountInfo, ", ", false, action) ?? $"{averageCount} {action}{(averageCount == 1 ? "": "s")}";

			using (CreateLauncher($"_outerActions ({input?.ToString() ?? "<NULL Input>"})"))
			using (var outer = parentOuter?.Snapshot(1) ?? (createOuter ? new ClientUpdater(OuterSequence, averageCount != 0 ? 1 : 0) : (IProgressUpdater)null))
			using (var updater = preUpdater?.Snapshot((int)averageCount) ?? providerUpdater?.Snapshot(0) ?? CreateProviderUpdater(provider, 0)) {
				ClientTransferResult tx = null;
				try {
					if (input == null) throw new ClientException("Invalid input");
					if (provider == null) throw new ClientException("Invalid provider");
					if (input.SourceType != provider.SourceType) throw new ClientException($"Source type mismatch - {input.SourceType.ToValueString()} passed to {provider.SourceType.ToValueString()}");

					// Validation runs first, so a zero count with a bad provider still fails; a
					// valid zero count returns an empty result without calling the provider.
					if (averageCount == 0) {
						outer?.Sync();
						return new ClientTransferResult(provider.SourceType, input);
					}

					context.CheckCancel("_outerActions");

					var logged = internalLaunch ? ProgressLogged.Yes : ProgressLogged.Default;
					outer?.Update($"{preOp} - {info}", null, logged);
					
					tx = await provider.Actions(updater, input).ConfigureAwait(false);
					tx.Result.ThrowIfError();
						
					// The info is rebuilt from the provider's result, so the completion message
					// reports the counts that were actually processed.
					info = tx.GetInfo(false, ClientTransferInfoFlag.CountInfo, ", ", false, action);
					outer?.Value($"{postOp} - {info}", 1, ProgressState.Success, logged);
						
					return tx;
				} catch (Exception ex) {
					updater?.Sync();
					outer?.Exception($"{errorOp} - {info}", ex);

					// A null tx means the failure came before or during provider.Actions; Master
					// is used as the source type when there is no provider.
					if (tx == null) {
						tx = new ClientTransferResult(provider?.SourceType ?? EntitySourceType.Master, input) {
							Result = new ClientResult(ex)
						};
					} else tx.Result = new ClientResult(ex);
					
					if (droppedUpdater != null) _checkDropped(context, ex, droppedUpdater);

					return tx;
				}
			}
		}
		/// <summary>
		/// Under the cache lock, finds the cached action for the entity id and asks it for the sync
		/// for the cache's source type; returns null when nothing is cached.
		/// </summary>
		private ISync _findSourceSync(IEntity entity) {
			using (_cacheLocker.Lock()) {
				var result = _cache.GetAction(entity?.EntityId);
				if (result == null) return null;
				return result.SourceSync(_cache.Access.SourceType, false, entity);
			}
		}
		/// <summary>
		/// A create carries no entity id and no sync; the entity is unwrapped from the nested Value
		/// of the action result.
		/// </summary>
		private async Task<ClientResult<IEntity>> _launchCreateEntity(IEntity entity, EntityPart part, IProgressBarUpdate progress, LaunchFlag flags) {
			entity?.SetShowAttributes(ShowAttributes);

			if (ClientTrace.IsTraceControl) Trace.TraceVerbose($"_launchCreateEntity ({entity.GetInfo(EntityInfoFlag.Type)})");
			var input = new ClientActionInput(null, UpdateType.Created, entity, null, part);
			var result = await _launchAction(input, progress, flags).ConfigureAwait(false);
			return result.Derived<IEntity>(result.Value?.Value);
		}
		/// <summary>
		/// A modify passes the entity's id and any source sync found in the cache, so the action is
		/// tied to the cached entry.
		/// </summary>
		private async Task<ClientResult<IEntity>> _launchModifyEntity(IEntity entity, EntityPart part, IProgressBarUpdate progress, LaunchFlag flags) {
			entity?.SetShowAttributes(ShowAttributes);

			if (ClientTrace.IsTraceControl) Trace.TraceVerbose($"_launchModifyEntity ({entity.GetInfo(EntityInfoFlag.Type)})");
			var sync = _findSourceSync(entity);
			var input = new ClientActionInput(entity.EntityId, UpdateType.Modified, entity, sync, part);
			var result = await _launchAction(input, progress, flags).ConfigureAwait(false);
			return result.Derived<IEntity>(result.Value?.Value);
		}
	}
}
