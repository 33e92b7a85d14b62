/*
 * Demand loading of entity data is batched and run in the background, and the cache and registered
 * records are updated as each entity loads. A caller of _DemandLoadEntityDataAsync first checks
 * the cache under _cacheLocker. If the entity is not yet loaded, the call marks it protected with
 * the Loading reason, queues its id through _DemandLoadEntityData, starts a launch and awaits the
 * task the queue handed back. Each launch waits briefly, takes a batch with _GetDemandLoadIds and
 * runs _launchDemandLoad on the thread pool. _launchDemandLoad holds the bulk action mutex and the
 * demand-load mutex around _taskDemandLoad, which queries the live provider per entity. Protect
 * reasons gathered while ids wait in the queue travel with their batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Core;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Sample;

namespace ELTENOR.Client
{
	public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
	{
		// ******************************************************************
		public const int DemandLoadRateLimit = 200;

		/// <summary>
		/// Protect reasons for queued ids, keyed by id and guarded by _demandLoadLocker; null
		/// rather than empty when nothing is pending, and split off to each extracted batch.
		/// </summary>
		Dictionary<EntityId, ProtectDataReasonFlag> _demandLoadDataLoaderProtect;
		EntityDataLoader DataLoader { get; set; }

		/// <summary>
		/// Drops every queued load and every pending protect reason in one step under the
		/// demand-load lock.
		/// </summary>
		void _DemandLoadClear() {
			using (_demandLoadLocker.Lock()) {
				_demandLoadTaskQueue.Clear(true);
				_demandLoadDataLoaderProtect = null;
				if (ClientTrace.IsTraceDemandQueue) {
					Trace.TraceVerbose("Data load queues cleared");
				}
			}
		}

		/// <summary>
		/// Returns a data copy of the entity, registered against register; an already loaded entity
		/// is returned at once without queuing, and every failure comes back as a failed result
		/// instead of being thrown.
		/// </summary>
		async Task<ClientResult<ILoadableEntity>> _DemandLoadEntityDataAsync(EntityId entityId, RegisterType register, bool immediate) {
			// Set only while the Loading protect added below is held, so the catch block releases
			// it once and only if it was taken.
			bool protect = false;
			try {
				if (entityId == null) {
					throw new ClientException("Invalid id");
				}
				if (!entityId.Entity.CanLoadData()) {
					throw new ClientException(EnumUtils.ToValueString(entityId.Entity, "") + " is not loadable");
				}
				// The copy is made while the cache lock is held, so the returned record does not
				// change with later cache updates.
				using (_cacheLocker.Lock()) {
					ILoadableEntity entity = _cache?.GetVisibleEntity(entityId) as ILoadableEntity;
					if (entity == null) {
						throw new ClientException(EnumUtils.ToValueString(entityId.Entity, "") + " not found");
					}
					if (entity.IsLoaded()) {
						return new ClientResult<ILoadableEntity>(
							_RegisterRecord(entity.CopyEntity(EntityPart.Data) as ILoadableEntity, register));
					}
					protect = true;
					// The Loading protect is taken before queuing, and both the success path and
					// the catch path release it.
					_AddCacheProtectData(entityId, ProtectDataReasonFlag.Loading);
				}
				Task<ClientResult> task = null;
				// Queued with launch false so the launch below can skip the rate-limit delay; when
				// this returns false nothing is awaited and the current cache state is read
				// straight away.
				if (_DemandLoadEntityData(entityId, false, ProtectDataReasonFlag.Loading, out Task<ClientResult> _task)) {
					task = _task;
				}
				if (task != null) { // load was successfully added to the load queue
					// delay is false, so the launch waits 1 ms instead of DemandLoadRateLimit
					// before extracting the batch.
					_DemandLoadLaunchBegin(false, immediate);
					(await task.ConfigureAwait(false)).ThrowIfError();
				}
				// Re-read after the await because the load replaces cache content, and the entity
				// may have been removed meanwhile.
				using (_cacheLocker.Lock()) {
					ILoadableEntity entity = _cache?.GetVisibleEntity(entityId) as ILoadableEntity;

					if (entity == null) {
						throw new ClientException(EnumUtils.ToValueString(entityId.Entity, "") + " not found");
					}

					IEntity copy = entity.CopyEntity(EntityPart.Data);
					_RemoveCacheProtectData(entityId, ProtectDataReasonFlag.Loading, false);
					protect = false;
					if (!entity.IsLoaded()) {
						entity.IsLoadingFailed(); // ensure loading failed set if changed data state is lost due to sync removing active item
					}
					return new ClientResult<ILoadableEntity>(
						_RegisterRecord(copy as ILoadableEntity, register));
				}
			} catch (Exception exception) {
				Trace.TraceError("Data load error - " + exception.Message);
				// Only release a protect this call took; otherwise a protect held by another
				// request could be removed.
				if (protect) {
					using (_cacheLocker.Lock()) {
						_RemoveCacheProtectData(entityId, ProtectDataReasonFlag.Loading, false);
					}
				}
				return new ClientResult<ILoadableEntity>(exception);
			}
		}

		/// <summary>
		/// Queues the id for a request that does not need the completion task, and discards the
		/// task.
		/// </summary>
		bool _DemandLoadEntityDataRequest(EntityId entityId, bool launch, ProtectDataReasonFlag protectReason) =>
			_DemandLoadEntityData(entityId, launch, protectReason, out _);

		/// <summary>
		/// Returns true only when the id was newly added to the task queue; with launch true, a
		/// rate-limited launch is started after the lock is released.
		/// </summary>
		bool _DemandLoadEntityData(EntityId entityId, bool launch, ProtectDataReasonFlag protectReason, out Task<ClientResult> task) {
			using (_demandLoadLocker.Lock()) {
				if (entityId == null || !entityId.Entity.CanLoadData()) {
					task = Task.FromResult(ClientResult.Ok);
					return false;
				}
				// A load request cancels any pending unload of the same id; emptied collections
				// are set to null, so null means no unload is pending.
				if (_demandUnloadSeen?.Remove(entityId) == true) { // refreshing unload
					_demandUnloadQueue?.Remove(entityId);
					if (ClientTrace.IsTraceDemandQueue) {
						Trace.TraceVerbose($"Data unload queue ({_demandUnloadSeen.Count}) - Removed {entityId}");
					}
					if (_demandUnloadQueue?.Count == 0) {
						_demandUnloadQueue = null;
					}
					if (_demandUnloadSeen.Count == 0) {
						_demandUnloadSeen = null;
					}
				}
				if (protectReason != ProtectDataReasonFlag.None) {
					if (_demandLoadDataLoaderProtect == null) {
						_demandLoadDataLoaderProtect = new Dictionary<EntityId, ProtectDataReasonFlag>();
					}
					// Reasons are OR-ed onto any already recorded, so two requests with different
					// reasons leave both flags set on the id.
					_demandLoadDataLoaderProtect[entityId] = _demandLoadDataLoaderProtect.FindValue(entityId) | protectReason;
				}
				// When Add returns false, no launch happens here; the protect reason recorded
				// above still stays in the map.
				if (!_demandLoadTaskQueue.Add(entityId, out task)) {
					return false;
				}
				if (ClientTrace.IsTraceDemandQueue) {
					Trace.TraceVerbose($"Data load queue ({_demandLoadTaskQueue.Count}) - Added {entityId}");
				}
				if (!launch) {
					return true;
				}
			}
			// Called outside the lock with delay true, so requests arriving within
			// DemandLoadRateLimit milliseconds can join the same batch.
			_DemandLoadLaunchBegin(true, false);
			return true;
		}

		/// <summary>
		/// Fire-and-forget launcher; it returns early when the queue reports itself unavailable,
		/// and callers cannot await it.
		/// </summary>
		async void _DemandLoadLaunchBegin(bool delay, bool immediate) {
			using (_demandLoadLocker.Lock()) {
				if (!_demandLoadTaskQueue.IsAvailable) {
					return;
				}
			}
			if (immediate) {
				using (_demandLoadLocker.Lock()) {
					if (_demandLoadTaskQueue.AddImmediate()) {
						if (ClientTrace.IsTraceDemandQueue) {
							Trace.TraceVerbose($"Data load queue ({_demandLoadTaskQueue.Count}) - Added immediate marker");
						}
					}
				}
			}
			if (ClientTrace.IsTraceDemandQueue) {
				Trace.TraceVerbose($"Data load initiated");
			}
			// A launch that finds the queue already drained by an earlier launch gets a null
			// completion and does nothing, so a burst of requests ends up as fewer batches.
			await Task.Delay(delay ? DemandLoadRateLimit : 1).ConfigureAwait(false);

			var extract = _GetDemandLoadIds();
			if (extract.Item2 != null) { // there is something to load
				_launchDemandLoadBegin(extract.Item1, extract.Item2, extract.Item3);
			}
		}

		/// <summary>
		/// Returns the extracted ids, the completion source for the batch, and the protect reasons
		/// for the batch; a null completion means there is nothing to load.
		/// </summary>
		Tuple<List<EntityId>, TaskCompletionSource<ClientResult>, Dictionary<EntityId, ProtectDataReasonFlag>> _GetDemandLoadIds() {
			using (_demandLoadLocker.Lock()) {
				var result = _demandLoadTaskQueue.Extract();
				// A null id list becomes empty, so callers never receive null ids alongside a
				// completion.
				List<EntityId> loadIds = result.Item1 ?? new List<EntityId>();
				if  (result.Item2 == null) {
					return Tuple.Create(loadIds, result.Item2, (Dictionary<EntityId, ProtectDataReasonFlag>)null);
				}
				var dataloaderprotect = _demandLoadDataLoaderProtect;
				// Example: the map holds A, B and C, the batch takes A and B, and C stays queued.
				// The field keeps {C} and the batch map drops C, so C's reason is applied once,
				// with its own batch.
				if (_demandLoadTaskQueue.Count > 0) {
					if (dataloaderprotect != null) {
						_demandLoadDataLoaderProtect = _demandLoadTaskQueue.Queued?.Where(i =>
							i != null && dataloaderprotect.ContainsKey(i)).ToDictionary(i => i, i => dataloaderprotect.FindValue(i));
						if (_demandLoadDataLoaderProtect?.Count == 0) {
							_demandLoadDataLoaderProtect = null;
						}
						if (_demandLoadDataLoaderProtect != null) {
							foreach (var kvp in _demandLoadDataLoaderProtect) {
								dataloaderprotect.Remove(kvp.Key);
							}
						}
					}
					if (ClientTrace.IsTraceDemandQueue) {
						Trace.TraceVerbose($"Data load queue ({_demandLoadTaskQueue.Count}) - Extracted {loadIds.TypeCountString()}");
					}
				} else {
					// The queue is empty, so the whole map goes with this batch and the field
					// resets to null.
					_demandLoadDataLoaderProtect = null;
					if (ClientTrace.IsTraceDemandQueue) {
						Trace.TraceVerbose($"Data load queue (0) - Emptied {loadIds.TypeCountString()}");
					}
				}
				return Tuple.Create(loadIds, result.Item2, dataloaderprotect);
			}
		}

		/// <summary>
		/// Runs the batch on the thread pool without awaiting it; waiting callers see the outcome
		/// only through completion.
		/// </summary>
		void _launchDemandLoadBegin(List<EntityId> loadIds, TaskCompletionSource<ClientResult> completion, Dictionary<EntityId, ProtectDataReasonFlag> dataloaderprotect) {
			Task.Run(async () => {
				await _launchDemandLoad(loadIds, completion, dataloaderprotect).ConfigureAwait(false);
			});
		}

		/// <summary>
		/// Both mutexes are awaited before either result is checked, then the completion gets the
		/// result or the exception. A failed result from _taskDemandLoad is thrown by ThrowIfError,
		/// so waiters see an exception and not the failed result. TrySet is used, so a completion
		/// that is already set is left alone.
		/// </summary>
		async Task<ClientResult> _launchDemandLoad(List<EntityId> loadIds, TaskCompletionSource<ClientResult> completion, Dictionary<EntityId, ProtectDataReasonFlag> dataloaderprotect) {
			using (IClientLauncher _launcher = CreateLauncherReset("_launchDemandLoad")) {
				using (var background = new ClientUpdater(BackgroundSequence, 0)) {
					try {
						IClientContext context = _launcher.Context = GetCreateContext();
						var b1 = await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false);
						var b2 = await _launcher.LockMutex(_demandLoadMutex).ConfigureAwait(false);
						b1.ThrowIfError();
						b2.ThrowIfError();
						ClientResult result = await _taskDemandLoad(context, loadIds, dataloaderprotect).ConfigureAwait(false);
						// Runs before the result check, so the prompt check also follows a failed
						// load, but not a mutex failure.
						CheckPromptCache();
						result.ThrowIfError();
						completion?.TrySetResult(result);
						return result;
					} catch (Exception exception) {
						completion?.TrySetException(exception);
						background?.Exception("Failed to load record data", exception);
						_setLastError("Data load error - " + exception.CompositeMessage(), appendActionLog: false);
						return new ClientResult(exception);
					}
				}
			}
		}

		/// <summary>
		/// Sets the loading state on a visible entity and maps it to an update flag: LoadingFailed
		/// gives DataLoadingFailed, Loading gives DataLoading, and any other state gives Update; an
		/// entity that is no longer in the cache is skipped silently.
		/// </summary>
		void _setEntityLoading(EntityId entityId, DataState loadingDataState) {
			using (_cacheLocker.Lock()) {
				ILoadableEntity entity = _cache?.GetVisibleEntity(entityId) as ILoadableEntity;
				if (entity == null) {
					return;
				}
				entity.SetLoading(loadingDataState);
				_UpdateRegisteredEntity(entityId, loadingDataState == DataState.LoadingFailed ? CacheEntityUpdateFlag.DataLoadingFailed :
					loadingDataState == DataState.Loading ? CacheEntityUpdateFlag.DataLoading : CacheEntityUpdateFlag.Update);
			}
		}

		/// <summary>
		/// Loads each id in turn and counts outcomes. okcount includes entities already loaded and
		/// entities no longer visible, while alreadycount and unavailablecount track those two
		/// cases alone. These counts choose the summary written to the background progress.
		/// </summary>
		async Task<ClientResult> _taskDemandLoad(IClientContext context, List<EntityId> loadIds, Dictionary<EntityId, ProtectDataReasonFlag> dataloaderprotect) {
			IClientProvider liveProvider = LiveProvider;
			int loadcount = 0;
			EntityId actionEntityId = null;
			// The lambda reads actionEntityId when it runs, so log items carry the entity
			// currently being loaded; the variable is reset to null after the loop.
			Func<ProgressState, string, int, LorreTra.ClientModel.ClientProcessType, ClientActionLogItem> notifyfunc =
				(state, message, grouper, process) => _appendActionLogItem(state, message, grouper, process, localId: actionEntityId, masterId: null);

			using (var launcher = CreateLauncher("_taskDemandLoad")) {
				using (var background = new ClientUpdater(BackgroundSequence, 0)) {
					using (var outer = new ClientUpdater(OuterSequence, notifyfunc)) {
						using (var updater = CreateProviderUpdater(liveProvider, 0)) {
							try {
								if (liveProvider == null) {
									throw new ClientException("Invalid provider");
								}
								context.CheckCancel("_taskDemandLoad");
								loadcount = loadIds.Count;
								if (loadcount == 0) {
									return ClientResult.Ok;
								}
								context.CheckCancel("_taskDemandLoad");
								string things = loadIds.TypeCountString();
								background.Count("Loading data for " + things, 1, logged: ProgressLogged.Yes);
								// One progress step per entity plus one for the final "Completed"
								// value.
								outer.Count("Loading data for " + things, loadcount + 1);
								if (MasterProvider != null && LiveServiceState.IsOnlineOrWorking() && _filterDownloadDataIds(loadIds).Count > 0) {
									// concurrent refresh cycle may lead to there being nothing left to load due to deletions etc
									//   so do quick upload / download as required - is just to get data so not too important
									await _taskDownloadSave(context, true, loadIds).ConfigureAwait(false);
								}
								int okcount = 0, alreadycount = 0, unavailablecount = 0;
								foreach (EntityId entityId in loadIds) { // load entities
									actionEntityId = entityId;
									context.CheckCancel("_taskDemandLoad");
									ILoadableEntity entity;
									string thing;
									ProtectDataReasonFlag loadReason;
									// set initial status on entity
									using (_cacheLocker.Lock()) {
										// A removed entity counts as ok and unavailable, so a
										// batch of only removed entities is reported as ignored
										// rather than failed.
										entity = _cache?.GetVisibleEntity(entityId) as ILoadableEntity;
										if (entity == null) {
											okcount++;
											unavailablecount++;
											outer.Information($"Ignored loading data for removed {entityId}", value: 1, logged: ProgressLogged.Yes);
											continue;
										}
										thing = entity.GetInfo(EntityInfoFlag.Type);
										// The protect reason is applied even when the data is
										// already loaded, and registered records are told
										// DataLoaded so they stop waiting.
										loadReason = dataloaderprotect?.FindValue(entityId) ?? ProtectDataReasonFlag.None;
										if (entity.IsLoaded()) {
											okcount++;
											alreadycount++;
											outer.Information("Data already loaded for " + thing, value: 1, logged: ProgressLogged.Yes);
											if (loadReason != ProtectDataReasonFlag.None) {
												_AddCacheProtectData(entityId, loadReason);
												_UpdateRegisteredEntity(entityId, CacheEntityUpdateFlag.DataLoaded);
											}
											continue;
										}
										if (loadReason != ProtectDataReasonFlag.None) {
											_AddCacheProtectData(entityId, loadReason);
										}
										// The entity is marked Loading under the cache lock before
										// the query, so registered records show DataLoading while
										// the provider call runs.
										entity.SetLoading(DataState.Loading);
										_UpdateRegisteredEntity(entityId, CacheEntityUpdateFlag.DataLoading);
									}
									// load entity
									ClientQueryInput queryInput = ClientQueryInput.Build(entityId, true, true, true, false, false);
									// The provider query runs outside the cache lock.
									ClientQueryResult queryResult = await liveProvider.Query(updater, queryInput).ConfigureAwait(false);
									if (!Config.IsIgnoreDropped) {
										queryResult.Result.ThrowIfDropped(false);
									}
									string message = queryResult.Result.IsMessage ? " - " + queryResult.Result.Message : "";
									ClientTransferResult tx = queryResult.Tx;
									ClientActionResult action = tx?.FirstAction;
									ILoadableEntity result = action?.Value as ILoadableEntity;
									// A result of a different entity type than requested is
									// treated as a failure, just like an error, a removal or an
									// empty result.
									if (action == null || action.IsError || action.IsRemoved || result == null || result.Entity != entityId.Entity) { // load failed
										outer.Error("Failed to load data for " + thing + " - " + (action?.Message ?? "not found") + message, value: 1);
										_setEntityLoading(entityId, DataState.LoadingFailed);
									} else { // new data loaded
										_UpdateCache(tx, updater, LorreTra.ClientModel.ClientProcessType.Direct);

										// find new record as requested (may have changed reference)
										RateLimitedPromptCache();
										using (_cacheLocker.Lock()) {
											ILoadableEntity entityx = _cache?.GetVisibleEntity(entityId) as ILoadableEntity;
											if (entityx == null) {
												outer.Error("Failed to load data for " + thing + " - not found", value: 1);
												// This counts as a failure: okcount is not increased
												// and the loading state is left unchanged.
												continue;
											}
											thing = entityx.GetInfo(EntityInfoFlag.Type);
											if (entityx.IsLoaded()) {
												okcount++;
												outer.Value("Loaded data for " + thing + message, value: 1);
												entityx.SetLoading(DataState.None);
												_UpdateRegisteredEntity(entityId, CacheEntityUpdateFlag.DataLoaded);
											} else {
												outer.Error("Failed to access loaded data for " + thing + message, value: 1);
												entityx.SetLoading(DataState.LoadingFailed);
												_UpdateRegisteredEntity(entityId, CacheEntityUpdateFlag.Update);
											}
										}
									}
								}
								actionEntityId = null;
								outer.Value("Completed loading data for " + things, value: 1);
								outer.Sync();
								// Example: alreadycount 2 and unavailablecount 1 give " (2 already
								// loaded, 1 unavailable)"; when both are 0 the suffix is empty.
								string messageend = (alreadycount > 0 || unavailablecount > 0 ? " (" : "") +
									(alreadycount > 0 ? alreadycount + " already loaded" : "") + (alreadycount > 0 && unavailablecount > 0 ? ", " : "") +
									(unavailablecount > 0 ? unavailablecount + " unavailable" : "") + (alreadycount > 0 || unavailablecount > 0 ? ")" : "");
								// Example with loadcount 3: all removed gives okcount 3 =
								// unavailablecount, so "Ignored". One loaded and two already
								// loaded gives okcount 3 but alreadycount + unavailablecount 2, so
								// Success. One ok gives Warning "1 of 3".
								if (okcount == loadcount && okcount == unavailablecount) {
									background.Information("Ignored unavailable data for " + things, value: 1, logged: ProgressLogged.Yes);
								} else if (okcount == loadcount && okcount == alreadycount + unavailablecount) {
									background.Information("Already loaded data for " + things + (unavailablecount > 0 ? " (" + unavailablecount + " unavailable)" : ""), value: 1, logged: ProgressLogged.Yes);
								} else if (okcount == loadcount) {
									background.Success("Loaded data for " + things + messageend, value: 1);
								} else if (okcount == 0) {
									background.Error("Failed to load data for " + things + messageend, value: 1);
								} else {
									background.Warning($"Loaded data for {okcount} of {loadcount} records - " + things + messageend, value: 1);
								}
								return ClientResult.Ok;
							} catch (Exception exception) {
								updater?.Sync();
								outer.Sync();
								background.Exception("Failed to load record data", exception);
								_checkDropped(context, exception, background);
								return new ClientResult(exception);
							}
						}
					}
				}
			}
		}

		// ******************************************************************
		public const int DemandRemoveDataRateLimit = 10000;

		/// <summary>
		/// Remove-data launch flag, queue and seen-set, reset together under _demandLoadLocker by
		/// _DemandRemoveDataClear.
		/// </summary>
		bool _demandRemoveDataLaunching;
		List<EntityId> _demandRemoveDataQueue;
		HashSet<EntityId> _demandRemoveDataSeen;

		/// <summary>
		/// Resets the remove-data queue state under the same lock that guards the load queue.
		/// </summary>
		void _DemandRemoveDataClear() {
			using (_demandLoadLocker.Lock()) {
				_demandRemoveDataLaunching = false;
				_demandRemoveDataQueue = null;
				_demandRemoveDataSeen = null;
				if (ClientTrace.IsTraceDemandQueue) {
					Trace.TraceVerbose("Data remove queues cleared");
				}
			}
		}

		// ******************************************************************
		public const int DemandUnloadRateLimit = 1000;

		/// <summary>
		/// Unload queue state; _DemandLoadEntityData nulls the queue and the seen-set once they are
		/// empty, so null means no unload is pending.
		/// </summary>
		bool _demandUnloadLaunching;
		List<EntityId> _demandUnloadQueue;
		HashSet<EntityId> _demandUnloadSeen;

		// ******************************************************************
		const int _ImportOuterCount = 9;

		ClientContext _context;
		Timer _updateTimer;
		bool _updateTimerActive;
		bool _updateTimerQueued;
		const int UPDATE_TIMER_RESET = 12;
		const string ACTIVATIONS_REG_KEY = "SOFTWARE\\ELTENOR Technologies\\LorreTra\\Activations";
		List<Activation> _activations;
		/// <summary>
		/// Entity cache read under _cacheLocker throughout the demand-load code; it is null-checked
		/// at each use, so a missing cache reads as "not found".
		/// </summary>
		ClientCache _cache;
		ClientCacheIdMap _idCache;
		const string CoreTokensName = "Core";
		const string TestTokensName = "Tests";
		bool _isAutoOffline;
		bool? _isLocalCopyNeeded;
		bool _isForceLoadTests;
		bool _isRemoveRecordingData;
		bool _isIgnoreDropped;
		HashSet<EntityId> _testLoaderLoaded;
		int _bulkMutexCount;
		bool _bulkUpdateFlag;
		int _bulkActionCount;
		EntityTypeFlag _cacheLoaded;
		EntityTypeFlag _cacheUpdated;
		HashSet<EntityId> _cacheUpdates;
		Dictionary<EntityType, CacheEntityUpdateFlag> _cacheUpdateFlags;
		int _cacheRateLimitedPrompt;
		int _bulkOperationCount;
		bool _bulkOperationUpdateAfter;
		bool _isConnectWantOnline;
		bool _isActive;
		bool _isOnlineMode;
		bool _isOnlineModeChangeable;
		bool _isOfflineMode;
		bool _isOfflineAvailable;
		ClientLocation _connectLocation;
		bool _isLoginExpected;
		bool _isLogoutShown;
		ClientLocation _location;
		ClientLocation _localLocation;
		ClientLocation _currentLocation;
		ClientStateEnum _serviceState;
		ClientStateEnum _liveServiceState;
		ClientStateEnum _currentState;
		ClientStateEnum _onlineState;
		ClientStateEnum _localState;
		ActivationUpdate _currentActivation;
		SoftwareUpdate _softwareUpdateAvailable;
		string _serviceRef;
		bool _isUploadPending;
		string _cacheInfo;
		string _lastError;
		string _lastLiveError;
		int _locationActionLogGrouper;
		bool _isAttributeOverviewCheckable;
		bool _isAthleteNameSplit;
		bool _isShowAthleteHeight;
		bool _isTeamsUpdateActive;
		bool _teamsUpdateHadErrors;
		ClientSequence _progressLast;
		int _initResetSequencesFlag;
		bool _isHideMode;
		bool _updateSkip;
		bool _updatePermissions;

		public const int ManualUpdateRateLimit = 5000;

		bool _manualUpdateLaunching;
		bool _manualUpdateQueued;
		ClientSyncErrors _syncDownloadErrors;
		ClientSyncErrors _syncUploadErrors;
		ClientSyncRemovals _syncDownloadRemovals;
		ClientSyncRemovals _syncUploadRemovals;
		const int _LoadOuterCount = 15;
		const int _UpdateOuterCount = 10;
		bool _isInitialLocation;
		bool _isFullSync;
		bool _isLastSyncFailSaved;
		bool _isSyncDisabled;
		const string SourceTokensName = "Source";
		const string ControlTokensName = "Control";
		const int _DisconnectOuterCount = 1;
		const int _ConnectOuterCount = 6;
		const int _DirectDisconnectOuterCount = 1;
		const int _DirectConnectOuterCount = 3;
	}
}
