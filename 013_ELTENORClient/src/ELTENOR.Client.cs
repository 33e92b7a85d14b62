/*
 * Connects the service to a main online data source and, where the location allows it, a local
 * offline copy, and reports every stage through progress updaters and state setters. It first
 * derives the local location from the main one. It then creates, initialises, logs in and
 * licence-checks the online provider and selects its team, and does the same for the local
 * provider. If the local side fails while the main provider is a Master source, it reconnects the
 * main provider alone. The MainProvider and LocalProvider properties are the shared result; both
 * must be null on entry. The final flags are folded into one ConnectResultType, and any exception
 * becomes an Error result.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
	public partial class ClientService : ELTENOR.Library.BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
	{
		#region Connect

		/// <summary>
		/// Connection - Small part; here to allow disposal on exception
		/// </summary>
		private async Task<ClientResult<ConnectResultType>> _outerConnect(IClientContext context, ClientLocation location, bool wantOnline, IProgressUpdater parentOuter)
		{
			// The disposable from CreateLauncher spans the whole attempt, including the catch
			// block, and is labelled with the location text or a fixed placeholder when location
			// is null.
			using (CreateLauncher("_outerConnect (" + (location?.ToString() ?? "<NULL Location>") + ")"))
			{
				// The snapshot is sized 6. The online and local phases each account for three
				// steps, as shown by the Error(...,3) and Skip(3) calls, and the Success, Skip and
				// Count calls below spend from that budget.
				using (IProgressUpdater outer = parentOuter.Snapshot(6))
					try
					{
						// This check sits inside the try, so connecting twice does not propagate
						// the exception: it is caught below and returned as an Error result.
						if (MainProvider != null || LocalProvider != null)
							throw new ClientException("Cannot connect without disconnecting first.");

						// Merge location options
						ClientLocation mainLocation = (location ?? new ClientLocation()),
							localLocation = (mainLocation.IsBackupAvailable && (IsLocalCopyNeeded ?? (mainLocation.IsBackupWanted || !wantOnline)) && mainLocation.GetServiceRefs() != null ? (!mainLocation.IsLogin ? new ClientLocation() { Type = ClientLocationType.Offline } :  // Load from serviceRefs
								new ClientLocation() { Type = ClientLocationType.OfflineLogin, User = mainLocation.User, Pwd = mainLocation.Pwd }) : new ClientLocation());
						// The local location above is real only when the main location has a
						// backup, has service refs, and a local copy is needed. IsLocalCopyNeeded
						// decides that when set, and otherwise backup-wanted or an offline request
						// does. It is Offline when the main location is not a login one, or
						// OfflineLogin carrying the same user and password. Example: backup
						// available, IsLocalCopyNeeded null, backup not wanted, wantOnline true
						// gives the empty fallback, so hasLocal is false.
						bool hasLocal = !localLocation.IsNone;
						// Sync options are carried over only for an online connect; an offline
						// connect always clears refill and full sync, and _isFullSync mirrors the
						// value given to the local location.
						if (wantOnline)
						{
							localLocation.IsRefillSync = mainLocation.IsRefillSync;
							localLocation.IsFullSync = (_isFullSync = mainLocation.IsFullSync);
						}
						else
						{
							localLocation.IsRefillSync = false;
							localLocation.IsFullSync = (_isFullSync = false);
						}
						// Sync is re-enabled on every connect attempt.
						_isSyncDisabled = false;
						// The local location starts with a copy of the main location's teams, so
						// team data is available even if online team selection never runs.
						if (hasLocal)
							mainLocation.DeepCopyTeamsTo(localLocation);

						// Each location gets its own updater, and both are disposed when this
						// block ends, on every return path.
						using (IProgressUpdater mainUpdater = CreateLocationUpdater(mainLocation))
						using (IProgressUpdater localUpdater = CreateLocationUpdater(localLocation))
						{
							// Connect
							_setIsOfflineMode(!wantOnline);
							// The location pair is published before any provider exists and is
							// republished whenever a path, file path or team changes below, so
							// observers always see the latest values.
							_setLocation(mainLocation, localLocation);
							(ShowAttributes as _ShowAttributes).IsShowAllAttributesInOverview = !mainLocation.Type.IsAttributeOverviewAvailable();
							// Service state is Connecting until the single final _setServiceState
							// call near the end.
							_setServiceState(ClientStateEnum.Connecting);
							// These flags and messages accumulate across both phases and are only
							// turned into state, last error and the returned result at the end.
							string mainError = null, localError = null, onlineMessage = null;
							bool loginFailed = false, licenceFailed = false, licenceChecked = false, loginSuccess = false, loginNotSet = false;
							// Online
							bool hasOnline = !mainLocation.IsNone,
							attemptOnline = (wantOnline && hasOnline);
							// A main location without credentials is not tried. loginNotSet then
							// blocks the local attempt and makes the result LoginRequired.
							if (attemptOnline && !mainLocation.IsCredentialsSet)
							{
								attemptOnline = false;
								loginNotSet = true;
							}
							// Null means no provider has answered yet; the local phase queries
							// only while it is still null.
							bool? isAthleteNameSplit = null;
							IClientOnline mainOnline = null;
							// Records whether online storage was already given the local uploader
							// storage, so the fallback near the end initialises it without local
							// storage only when that did not happen.
							bool isMainOnlineStorageInitialised = false;
							if (attemptOnline)
							{
								// Main Connection (Online)
								_setOnlineState(ClientStateEnum.Initial);
								outer.Update("Connecting to " + mainLocation.Description);
								IClientProvider mainProvider = null;
								try
								{
									// A creation failure leaves mainProvider null and keeps its
									// message in onlineMessage for the "Failed to connect" text in
									// the error branch.
									mainProvider = await ClientProviderRegister.CreateClient(mainLocation, this.Config, this.SettingsSource).ConfigureAwait(false);
								}
								catch (Exception err) { onlineMessage = err.Message; }  // Catch and report error
								// mainOnline is null when there is no provider or the provider has
								// no online service. It gates team selection, the software update
								// check and storage initialisation.
								mainOnline = mainProvider?.GetOnline();
								if (mainProvider != null)
								{
									// The provider's Cancel is the same context that CheckCancel
									// uses between phases, and the handlers are attached before
									// initialisation so its early progress and team updates are
									// seen.
									_setOnlineState(ClientStateEnum.Connecting);
									mainProvider.Cancel = context;
									// Trace initial progress
									mainProvider.State += OnlineProvider_State;
									mainProvider.TeamsUpdateStart += Provider_TeamsUpdateStart;
									mainProvider.TeamsUpdateComplete += Provider_TeamsUpdateComplete;
									mainProvider.TeamsUpdated += Provider_TeamsUpdated;
								}
								// A result that is not OK but carries a message still has its
								// message kept, even when it is not an error. Only IsError decides
								// failure.
								ClientResult initialiseresult = await _providerInitialise(mainProvider, mainUpdater, (hasLocal ? EntitySourceType.Master : EntitySourceType.Master)).ConfigureAwait(false);
								if (!initialiseresult.IsOk && initialiseresult.IsMessage)
									onlineMessage = initialiseresult.Message;
								string path = mainProvider?.Location?.ActualPath;  // Get path that was actually used for server - used to re-construct the location so the local path is relative to the server path
								if (path != null)
								{
									// The server path actually used is written back so the local
									// location can be rebuilt relative to it.
									mainLocation.ActualPath = path;
									_setLocation(mainLocation, localLocation);
								}
								// Success here includes warnings, because only IsError sends
								// control to the failure branch.
								if (!initialiseresult.IsError)
								{
									_setOnlineState(ClientStateEnum.Connected);
									outer.Success("Connected to " + mainLocation.GetInfo(ClientLocationInfoFlag.Description), 1);
									// The cache is built for the provider's source type before any
									// data queries such as IsAthleteNameSplit.
									_CreateCache(mainProvider.SourceType);
									// An error from this query is ignored and leaves
									// isAthleteNameSplit null for the local phase to try.
									ClientResult<bool?> athleteresult = await mainProvider.IsAthleteNameSplit(mainUpdater).ConfigureAwait(false);
									if (!athleteresult.IsError)
										isAthleteNameSplit = athleteresult.Value;
									// Login
									if (mainProvider.IsLoginRequired)
									{
										_setOnlineState(ClientStateEnum.LoggingIn);
										_setServiceState(ClientStateEnum.LoggingIn);
										outer.Update("Logging in to " + mainLocation.Description);
										// Only the user id from the login result is used here; the
										// token is not read.
										ClientResult<(Guid UserId, Token Token)> loginresult = await mainProvider.Login(mainUpdater).ConfigureAwait(false);
										if (loginresult.IsError)
										{
											// On a failed login the provider is closed and
											// mainOnline cleared, so licence, team and storage
											// steps are skipped. Skip(1) accounts for the licence
											// step that will not run.
											_setOnlineState(ClientStateEnum.LoginRequired);
											mainError = string.Format("Failed to log in to {0}", mainLocation);
											outer.ExceptionValue(mainError, loginresult.Exception, 1);
											if (loginresult.IsMessage)
												mainError += " - " + loginresult.Message;
											mainOnline = null;
											mainProvider = await _closeProvider(mainProvider, mainUpdater).ConfigureAwait(false);
											loginFailed = true;
											outer.Skip(1);
											_log.Error(loginresult.Exception, "Login failed for {ConnectionType} - {Error}", mainLocation.Type, (loginresult?.Exception?.Message ?? ""));  // logging
										}
										else
										{
											// The user id is stored on the location before
											// _setUserLogin publishes it. loginSuccess later stops
											// the local provider from logging in again.
											mainLocation.UserId = loginresult.Value.UserId;
											outer.Success("Logged in to " + mainLocation.Description);
											_log.Information("Login succeeded for {ConnectionType}", mainLocation.Type);  // logging
											loginSuccess = true;
											_setUserLogin(mainLocation);
										}
									}
									else
									{
										outer.Skip(1);
										_log.Information("Connection succeeded for {ConnectionType}", mainLocation.Type);  // logging
									}
									// Licence check runs only while the provider survived login.
									// Success is the only place in this phase where MainProvider
									// is assigned, and licenceChecked stops the local phase from
									// checking again.
									if (mainProvider != null)
									{
										// Licence check
										ClientResult licenceresult = await _outerConnectLicence(context, mainProvider, outer, mainUpdater, mainLocation).ConfigureAwait(false);
										if (licenceresult.IsError)
										{
											if (licenceresult.IsMessage)
												mainError = "Activation code required - " + licenceresult.Message;
											mainOnline = null;
											mainProvider = await _closeProvider(mainProvider, mainUpdater).ConfigureAwait(false);
											_setOnlineState(ClientStateEnum.LicenceRequired);
											licenceFailed = true;
											_log.Error(licenceresult.Exception, "Activation failed for {ConnectionType} - {Error}", mainLocation.Type, (licenceresult.Message));  // logging
										}
										else
										{
											MainProvider = mainProvider;
											_setOnlineState(ClientStateEnum.Working);
										}
										licenceChecked = true;
									}
									// Teams and updates are fetched only while an online service
									// is still usable. A null team throws, and the catch at the
									// bottom turns that into an Error result.
									if (mainOnline != null)
									{
										ClientTeam wantTeam = await mainProvider.InitUserTeamsAsync(mainLocation);
										if (wantTeam == null)
											throw new Exception("User has no LorreTra teams, or services unavailable");
										ClientTeamSelect mainTeams = await mainProvider.SelectTeamAsync(wantTeam, mainUpdater).ConfigureAwait(false);
										if (mainTeams != null)
										{
											if (!mainTeams.IsValid && mainTeams.User != null)
												mainTeams.User.Name = mainLocation.User;  // Username may be modified if not valid - so copy back what the user entered
											mainTeams.CopyTo(mainLocation);
											if (hasLocal)
												mainTeams.CopyTo(localLocation);
											_setTeamUpdate(mainLocation, mainTeams);
											_setLocation(mainLocation, localLocation);
										}

										// Get software version online
										SoftwareUpdate softwareUpdate = await this._getSoftwareUpdateAsync(context, AppInfo.ValidAppId, mainOnline, mainUpdater).ConfigureAwait(false);
										// An update is announced only when the online version is
										// strictly later than the running one; a null update
										// compares as not later.
										if (softwareUpdate?.IsLaterThan(AppInfo.Info.AppVersion) == true)
											this._setSoftwareUpdateAvailable(softwareUpdate);
									}
								}
								else
								{
									// Example message: "Failed to connect to <location> -
									// <onlineMessage>", with the suffix dropped when no message
									// was captured. Error(...,3) spends all three online steps.
									_setOnlineState(ClientStateEnum.Error);
									mainError = string.Format("Failed to connect to {0}{1}", mainLocation, (string.IsNullOrWhiteSpace(onlineMessage) ? "" : " - " + onlineMessage));
									outer.Error(mainError, 3);
									mainOnline = null;
									mainProvider = await _closeProvider(mainProvider, mainUpdater).ConfigureAwait(false);
									_log.Error("Connection failed for {ConnectionType} - {Error}", mainLocation.Type, (onlineMessage ?? ""));  // logging
								}
								// From here on the main connection is reachable only through
								// MainProvider, which is null unless the licence check passed.
								mainProvider = null;
							}
							else
							{
								// Not attempted: LoginRequired when credentials were missing,
								// otherwise None, with three progress steps skipped.
								_setOnlineState(loginNotSet ? ClientStateEnum.LoginRequired : ClientStateEnum.None);
								mainUpdater?.Update(loginNotSet ? "Login not attempted" : "Unused data source", ProgressState.None, ProgressLogged.Yes);
								outer.Skip(3);
							}

							// Check for cancellation
							context.CheckCancel("_outerConnect");

							// Local Connection
							// Check credentials
							bool attemptLocal = (hasLocal && hasOnline && !loginFailed && !loginNotSet && !licenceFailed && (!wantOnline || this.IsAutoOffline || MainProvider != null));
							// Local is tried only when both locations exist, no login or licence
							// problem arose, and offline was requested, auto-offline is allowed,
							// or the main provider connected. Example: wantOnline true,
							// IsAutoOffline false and online failed means MainProvider is null, so
							// local is not tried. Missing local credentials also set loginNotSet.
							if (attemptLocal && !localLocation.IsCredentialsSet)
							{
								attemptLocal = false;
								loginNotSet = true;
							}
							if (attemptLocal)
							{
								_setLocalState(ClientStateEnum.Initial);
								outer.Update("Connecting to " + localLocation.Description);
								string localMessage = "";
								// Within this phase mainProvider holds the local provider, and
								// localOffline its offline service.
								IClientProvider mainProvider = null;
								IClientOffline localOffline = null;
								try
								{
									mainProvider = await ClientProviderRegister.CreateClient(localLocation, this.Config, this.SettingsSource).ConfigureAwait(false);
								}
								catch (Exception err) { localMessage = err.Message; }  // Catch and report error
								if (mainProvider != null)
								{
									_setLocalState(ClientStateEnum.Connecting);
									mainProvider.Cancel = context;
									// Trace initial progress
									mainProvider.State += LocalProvider_State;
									// Get offline provider, which will always have an offline service and cached data
									localOffline = mainProvider.GetOffline();
									if (localOffline != null)
									{
										// Specialised initialisation
										ClientResult offlineresult = await localOffline.InitialiseOffline(mainLocation, (MainProvider != null), localUpdater).ConfigureAwait(false);
										if (!offlineresult.IsOk && offlineresult.IsMessage)
											localMessage = offlineresult.Message;
										string directory = localOffline.FilePath;
										if (!directory.IsEmptyOrWhiteSpace())
										{
											localLocation.FilePath = directory;
											_setLocation(mainLocation, localLocation);
										}
									}
								}
								// Initialisation messages on a non-OK result are kept in
								// localMessage for the failure text below.
								ClientResult initialiseresult = await _providerInitialise(mainProvider, localUpdater, (MainProvider == null ? EntitySourceType.Offline : EntitySourceType.Offline)).ConfigureAwait(false);
								if (!initialiseresult.IsOk && initialiseresult.IsMessage)
									localMessage = initialiseresult.Message;
								if (localOffline != null)
								{
									// The service ref is kept for the upload path persisted after
									// a successful connect.
									string serviceRef = localOffline.ServiceRef;
									if (!serviceRef.IsEmptyOrWhiteSpace())
										this._serviceRef = serviceRef;
									string directory = localOffline.FilePath;
									// The file path may change during initialisation, so it is
									// republished only when it differs from the one already
									// stored.
									if (!directory.IsEmptyOrWhiteSpace() && directory != localLocation.FilePath)
									{
										localLocation.FilePath = directory;
										_setLocation(mainLocation, localLocation);
									}
								}
								string path = mainProvider?.Location?.ActualPath;  // Get path that was actually used for server - used to re-construct the location so the local path is relative to the server path
								if (path != null)
								{
									localLocation.ActualPath = path;
									_setLocation(mainLocation, localLocation);
								}
								if (!initialiseresult.IsError)
								{
									_setLocalState(ClientStateEnum.Connected);
									outer.Success("Connected to " + localLocation.GetInfo(ClientLocationInfoFlag.Description), 1);
									// For offline locations, a refill sync marks uploads pending,
									// and the upload path is persisted under the service ref
									// together with the actual path, which may be null.
									if (localLocation.Type.IsOffline())
									{
										if (localLocation.IsRefillSync)
											this._setIsUploadPending(false, false, true);
										ClientPersist.SetOfflineUploadPath(this._serviceRef, path);
									}
									// Consistency checks
									ClientResult consistresult = await _updateCheckLocal(context, mainProvider, localUpdater, mainLocation, loginSuccess, isAthleteNameSplit).ConfigureAwait(false);
									if (consistresult.IsError)
									{
										_setLocalState(ClientStateEnum.Error);
										localError = string.Format("Failed consistency checks for {0}{1}", localLocation, (consistresult.IsMessage ? " - " + consistresult.Message : ""));
										outer.Error(localError, 1);
										localOffline = null;
										mainProvider = await _closeProvider(mainProvider, localUpdater).ConfigureAwait(false);
										outer.Skip(1);
									}
									else
									{
										_CreateCache(mainProvider.SourceType);
										// The name-split flag is taken from the local provider
										// only when the main provider gave no answer.
										if (!isAthleteNameSplit.HasValue)
										{
											ClientResult<bool?> athleteresult = await mainProvider.IsAthleteNameSplit(localUpdater).ConfigureAwait(false);
											if (!athleteresult.IsError)
												isAthleteNameSplit = athleteresult.Value;
										}
										// Login
										if (mainProvider.IsLoginRequired && !loginSuccess)
										{
											_setLocalState(ClientStateEnum.LoggingIn);
											outer.Update("Logging in to " + localLocation.Description);
											ClientResult<(Guid UserId, Token Token)> loginresult = await mainProvider.Login(localUpdater).ConfigureAwait(false);
											if (loginresult.IsError)
											{
												_setLocalState(ClientStateEnum.LoginRequired);
												localError = string.Format("Failed to log in to {0}", localLocation);
												outer.ExceptionValue(localError, loginresult.Exception, 1);
												if (loginresult.IsMessage)
													localError += " - " + loginresult.Message;
												localOffline = null;
												mainProvider = await _closeProvider(mainProvider, localUpdater).ConfigureAwait(false);
												loginFailed = true;
												outer.Skip(1);
											}
											else
											{
												localLocation.UserId = loginresult.Value.UserId;
												outer.Success("Logged in to " + localLocation.Description);
												_setUserLogin(localLocation);
											}
										}
										else
											outer.Skip(1);
										// When the online phase already checked the licence, its
										// progress step is skipped and the result is treated as
										// OK. Otherwise the offline licence check decides.
										if (mainProvider != null)
										{
											// Licence check
											if (licenceChecked)
												outer.Skip(1);
											ClientResult licenceresult = (licenceChecked ? ClientResult.Ok : await _outerOfflineLicence(context, outer).ConfigureAwait(false));
											if (licenceresult.IsError)
											{
												if (licenceresult.IsMessage)
													localError = "Activation code required - " + licenceresult.Message;
												localOffline = null;
												mainProvider = await _closeProvider(mainProvider, localUpdater).ConfigureAwait(false);
												_setLocalState(ClientStateEnum.LicenceRequired);
												licenceFailed = true;
											}
											else
											{
												// The only assignment of LocalProvider.
												LocalProvider = mainProvider;
												_setLocalState(ClientStateEnum.Working);
											}
											licenceChecked = true;
										}

									}
								}
								else
								{
									// Error(...,3) spends all three local steps; the message
									// format matches the online failure text.
									_setLocalState(ClientStateEnum.Error);
									localError = string.Format("Failed to connect to {0}{1}", localLocation, (string.IsNullOrWhiteSpace(localMessage) ? "" : " - " + localMessage));
									outer.Error(localError, 3);
									localOffline = null;
									mainProvider = await _closeProvider(mainProvider, localUpdater).ConfigureAwait(false);
								}
								//Pass the local storage to the online storage if needed
								if (localOffline != null && mainOnline != null)
								{
									await mainOnline.InitialiseStorage(localOffline.GetMediaUploaderStorage()).ConfigureAwait(false);
									isMainOnlineStorageInitialised = true;
								}
							}
							else
							{
								_setLocalState(loginNotSet ? ClientStateEnum.LoginRequired : ClientStateEnum.None);
								localUpdater?.Update(loginNotSet ? "Login not attempted" : "Unused data source", ProgressState.None, ProgressLogged.Yes);
								outer.Skip(3);
							}

							// Check for cancellation
							context.CheckCancel("_outerConnect");

							// Re-connect if Local failed and online wants Sync
							if (attemptLocal && LocalProvider == null && MainProvider != null && MainProvider.SourceType == EntitySourceType.Master)
							{
								// Fallback: local was tried and failed while main is a connected
								// Master source. The main provider is closed and reopened on its
								// own, and permissions and cache are reset. hasLocal becomes
								// false, so online mode is not changeable and the result reports
								// NoLocalOnline. Count(...,2) reserves progress for the reconnect.
								hasLocal = false;
								_ResetPermissions();
								_ResetCache();
								// Re-open
								outer.Count("Re-connecting to " + mainLocation.Description, 2, ProgressState.Warning, ProgressLogged.Yes);
								IClientProvider mainProvider = MainProvider;
								// MainProvider is cleared before closing, so if reinitialisation
								// or login fails it stays null.
								MainProvider = null;
								_setOnlineState(ClientStateEnum.Disconnecting);
								await mainProvider.Close(mainUpdater).ConfigureAwait(false);
								_setOnlineState(ClientStateEnum.Disconnected);
								_setOnlineState(ClientStateEnum.Connecting);
								mainOnline = mainProvider?.GetOnline();
								// Storage must be set up again for the reopened provider, this
								// time without local storage.
								isMainOnlineStorageInitialised = false;
								ClientResult reinitialiseresult = await _providerInitialise(mainProvider, mainUpdater, EntitySourceType.Master).ConfigureAwait(false);
								if (!reinitialiseresult.IsOk && reinitialiseresult.IsMessage)
									onlineMessage = reinitialiseresult.Message;
								string path = mainProvider?.Location?.ActualPath;  // Get path that was actually used for server - used to re-construct the location so the local path is relative to the server path
								if (path != null)
								{
									mainLocation.ActualPath = path;
									_setLocation(mainLocation, localLocation);
								}
								if (!reinitialiseresult.IsError)
								{
									_setOnlineState(ClientStateEnum.Connected);
									outer.Success("Re-connected to " + mainLocation.GetInfo(ClientLocationInfoFlag.Description), 1);
									_CreateCache(mainProvider.SourceType);
									// Login
									if (mainProvider.IsLoginRequired)
									{
										_setOnlineState(ClientStateEnum.LoggingIn);
										_setServiceState(ClientStateEnum.LoggingIn);
										outer.Update("Re-logging in to " + mainLocation.Description);
										ClientResult<(Guid UserId, Token Token)> loginresult = await mainProvider.Login(mainUpdater).ConfigureAwait(false);
										if (loginresult.IsError)
										{
											_setOnlineState(ClientStateEnum.LoginRequired);
											mainError = string.Format("Failed to re-log in to {0}", mainLocation);
											outer.ExceptionValue(mainError, loginresult.Exception, 1);
											if (loginresult.IsMessage)
												mainError += " - " + loginresult.Message;
											mainOnline = null;
											mainProvider = await _closeProvider(mainProvider, mainUpdater).ConfigureAwait(false);
											loginFailed = true;
											_log.Error(loginresult.Exception, "Re-login failed for {ConnectionType} - {Error}", mainLocation.Type, (loginresult?.Exception?.Message ?? ""));  // logging
										}
										else
										{
											mainLocation.UserId = loginresult.Value.UserId;
											outer.Success("Re-logged in to " + mainLocation.Description);
											_log.Information("Re-Login succeeded for {ConnectionType}", mainLocation.Type);  // logging
											loginSuccess = true;
											_setUserLogin(mainLocation);
										}
									}
									else
									{
										outer.Skip(1);
										_log.Information("Re-Connection succeeded for {ConnectionType}", mainLocation.Type);  // logging
									}
									// MainProvider is restored only after login succeeded or was
									// not needed, with teams initialised again for the main
									// location.
									if (mainProvider != null)
									{
										await mainProvider.InitUserTeamsAsync(mainLocation);
										MainProvider = mainProvider;
										_setOnlineState(ClientStateEnum.Working);
									}
								}
								else
								{
									_setOnlineState(ClientStateEnum.Error);
									mainError = string.Format("Failed to re-connect to {0}{1}", mainLocation, (string.IsNullOrWhiteSpace(onlineMessage) ? "" : " - " + onlineMessage));
									outer.Error(mainError, 1);
									mainOnline = null;
									mainProvider = await _closeProvider(mainProvider, mainUpdater).ConfigureAwait(false);
									outer.Skip(1);
								}
							}

							// Initialise the online storage without local storage if not done already
							if (!isMainOnlineStorageInitialised && mainOnline != null)
							{
								await mainOnline.InitialiseStorage(null).ConfigureAwait(false);
							}
							
							// Notify
							if (!wantOnline && hasOnline && !hasLocal) // Show to help support
							{
								// Local is unavailable
								mainError = string.Format("Local location is unavailable for {0}", mainLocation);
								// An offline request with an online location but no usable local
								// location is reported as an error.
								outer.Update(mainError, ProgressState.Error, ProgressLogged.No);
							}
							else if (!attemptOnline && !hasLocal && !loginNotSet)  // Not login-related, tell user to see config
							{
								// No location
								mainError = "No location specified";
								// A connect with neither an attempted online source nor a local
								// one, not caused by missing credentials, is reported as missing
								// configuration. Otherwise the main error takes precedence over
								// the local error.
								outer.Update(mainError, ProgressState.Error, ProgressLogged.No);
							}
							else
								mainError = (!string.IsNullOrWhiteSpace(mainError) ? mainError : (!string.IsNullOrWhiteSpace(localError) ? localError : null));

							// Final State
							if (MainProvider == null && LocalProvider == null)
							{
								// With nothing connected, the permissions and cache created during
								// the attempts are cleared.
								_ResetPermissions();
								_ResetCache();
							}
							// Final state derives only from which providers ended up assigned, not
							// from the earlier flags.
							bool isConnected = (MainProvider != null || LocalProvider != null);
							_setIsOnlineMode(MainProvider != null);
							bool wasAutoOffline = MainProvider == null && LocalProvider != null;
							// Offline mode is now true only when running on the local provider
							// alone, replacing the value set from wantOnline at the start.
							_setIsOfflineMode(wasAutoOffline);
							_setIsOfflineAvailable(LocalProvider != null);
							_setLocation(mainLocation, localLocation);
							// Switching between online and offline is offered only when both an
							// online location and a local one remain.
							_setIsOnlineModeChangeable(hasOnline && hasLocal);
							_setIsAttributeOverviewCheckable(isConnected && mainLocation.Type.IsAttributeOverviewAvailable());
							_setIsAthleteNameSplit(isAthleteNameSplit ?? false);
							// Athlete height is shown for local locations or when names are known
							// to be split. An unknown split counts as false.
							_setIsShowAthleteHeight(mainLocation.IsLocal || isAthleteNameSplit == true);
							// Precedence: licence failure, then login failure or missing login,
							// then Working if any provider is connected, else Disconnected.
							_setServiceState(licenceFailed ? ClientStateEnum.LicenceRequired : (loginFailed || loginNotSet ? ClientStateEnum.LoginRequired : (isConnected ? ClientStateEnum.Working : ClientStateEnum.Disconnected)));
							_updateCacheInfo();
							_setIsUploadPending(null, null, false);
							// Results, in order: licence failure gives Activation, missing login a
							// LoginRequired warning, failed login LoginFailed. Then local-only
							// while online was wanted gives an AutoOffline warning, connected
							// online after a local failure a NoLocalOnline warning, and otherwise
							// Connected. When nothing connected the result is NoConnect, or
							// NoLocalOffline when both locations existed, auto-offline is off, and
							// online was attempted but local was not.
							_setLastError(mainError);

							// Result
							if (licenceFailed)
								return new ClientResult<ConnectResultType>((string.IsNullOrWhiteSpace(mainError) ? "Activation code required" : mainError) + " - Please contact LorreTra to obtain an activation code", ConnectResultType.Activation);
							else if (loginNotSet)
								return new ClientResult<ConnectResultType>(ClientResultType.Warning, string.IsNullOrWhiteSpace(mainError) ? "Login required" : mainError, ConnectResultType.LoginRequired);
							else if (loginFailed)
								return new ClientResult<ConnectResultType>(string.IsNullOrWhiteSpace(mainError) ? "Login required" : mainError, ConnectResultType.LoginFailed);
							else if (isConnected && wasAutoOffline && wantOnline)
								return new ClientResult<ConnectResultType>(ClientResultType.Warning, mainError, ConnectResultType.AutoOffline);
							else if (isConnected && (!wasAutoOffline) && attemptLocal && !hasLocal)
								return new ClientResult<ConnectResultType>(ClientResultType.Warning, mainError, ConnectResultType.NoLocalOnline);
							else if (isConnected)
								return new ClientResult<ConnectResultType>(ConnectResultType.Connected);
							else
								return new ClientResult<ConnectResultType>((string.IsNullOrWhiteSpace(mainError) ? "Connection error" : mainError), (hasLocal && hasOnline && !IsAutoOffline) && (attemptOnline && !attemptLocal) ? ConnectResultType.NoLocalOffline : ConnectResultType.NoConnect);
						}
					}
					catch (Exception err)
					{
						// Give error and continue
						outer.Exception("Connection error", err);
						// Any exception, including the connect-twice check and a missing team,
						// ends here: service state Error, cache info refreshed, the composite
						// message stored as last error, and an Error result returned instead of
						// rethrowing.
						_setServiceState(ClientStateEnum.Error);
						_updateCacheInfo();
						_setLastError(err.CompositeMessage());
						return new ClientResult<ConnectResultType>(err, ConnectResultType.Error);
					}
			}
		}
		#endregion
	}
}
