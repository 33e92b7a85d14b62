/*
 * Loads a named set of entity data into the client cache, applies single action results to that
 * cache, and tears down provider connections. _taskLoad has two paths. When both a main and a
 * local provider exist, it loads the main data incrementally into a temporary master cache, loads
 * the local data into the live cache, and passes both results and both token sets to _taskSync.
 * When only one provider exists, it loads that provider straight into the cache. Tokens are
 * borrowed by name and always returned when the load ends. _outerDisconnect resets permissions and
 * cache, then closes the main provider before the local one.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using ELTENOR.Sample;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
  public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
  {
    #region root actions

    /// <summary>
    /// Returns ClientResult.Ok on success. Any exception inside the inner try is caught and
    /// returned wrapped in a ClientResult, not rethrown, so callers must inspect the result.
    /// </summary>
    private async Task<ClientResult> _taskLoad(IClientLauncher launcher, IClientContext context, IProgressUpdater parentOuter, EntityTypeFlag entities, String tokensName)
    {
      // Declared outside the using blocks so the DisposeAction lambdas below see values that are
      // only assigned partway through the load.
      ClientCache masterCache = null;
      ClientCacheTokens tokens = null;

      using(CreateLauncher(String.Format("_taskLoad (<{0}>, {1})", entities, tokensName)))
      {
        // The snapshot is sized by _LoadOuterCount steps and is disposed in the finally block,
        // even when the load fails.
        IProgressUpdater outer = parentOuter.Snapshot(_LoadOuterCount);

        try
        {
          using(IProgressUpdater mainUpdater = CreateMainUpdater(0))
          {
            using(IProgressUpdater localUpdater = CreateLocalUpdater(0))
            {
              // Nested disposal order on exit: the tokens are returned first (inner block), then
              // masterCache is disposed, then the local and main updaters.
              using(new DisposeAction(() =>
              {
                masterCache?.Dispose();
              }))
              {
                using(new DisposeAction(() =>
                {
                  // Runs on every exit, including early failures where tokens is still null.
                  _returnCacheTokens(tokensName, tokens);
                }))
                {
                  var isCore = entities.MatchAll(EntityTypeFlags.CoreData | EntityTypeFlags.CoreData | EntityTypeFlags.CoreData);

                  var datatype = entities.DataName("data");

                  try
                  {
                    var mainProvider = MainProvider;
                    var localProvider = LocalProvider;
                    // Prefers the local provider and falls back to main, the same rule as the
                    // LiveProvider property.
                    var liveProvider = localProvider ?? mainProvider;

                    // The two-provider path needs both providers; with only one, the
                    // single-provider branch below is used.
                    if(mainProvider != null && localProvider != null)
                    {
                      context.CheckCancel("_taskLoad");

                      outer.Update("Ensuring " + datatype + " tokens", null, ProgressLogged.Default);

                      // Item2 is a success flag that is only logged; the load goes on with Item1
                      // either way.
                      var mtokens = await _ensureTokens(localProvider, localUpdater, tokensName, false).ConfigureAwait(false);

                      if(mtokens.Item2)
                        outer.Value("Ensured " + datatype + " tokens", 1, null, ProgressLogged.Default);
                      else
                        outer.Error("Failed to ensure " + datatype + " tokens");

                      tokens = mtokens.Item1;

                      _ensureCacheTokens(tokensName, tokens);

                      // For non-core loads, the local tokens come from the holder's stored state.
                      // This snapshot must be taken before RemoveSyncs below runs, and an invalid
                      // snapshot is dropped.
                      var localTokens = isCore ? null : tokens.Holder?.SyncToStored();

                      if(localTokens?.IsValid == false)
                        localTokens = null;


                      tokens.Holder?.RemoveSyncs();

                      // A full sync clears the holder, so the main load below is built from the
                      // emptied holder.
                      if(_isFullSync == true)
                        tokens.Holder?.Clear();

                      // isUpdate is true only when a holder exists and reports IsValid true; a
                      // null holder gives false.
                      var isUpdate = tokens.Holder?.IsValid != true ? false : true;

                      // A non-core load falls back to a non-update load when tests are
                      // force-loaded, or when recording data is being removed and the live source
                      // is local or offline.
                      if(!isCore && isUpdate && (IsForceLoadTests || (IsRemoveRecordingData && liveProvider.SourceType.IsLocalOrOffline())))
                        isUpdate = false;

                      // A non-update load also drops the local tokens, so the local load below is
                      // built from null tokens.
                      if(!isUpdate && localTokens != null)
                        localTokens = null;

                      var isInitialPermissions = false;

                      if(isCore)
                      {
                        outer.Update("Loading permissions");
                        // If no saved permissions exist, the load is treated as "initial".
                        // Permission updates returned by the providers are then folded into the
                        // permissions used for filtering below.
                        var isSavedPermissions = await _LoadAllPermissions(context, localProvider).ConfigureAwait(false);

                        isInitialPermissions = !isSavedPermissions;

                        if(isInitialPermissions == true)
                          outer.Information("Initial permissions");

                        else if(IsPermissionValid != true)
                          outer.Warning("No saved permissions exist");

                        else
                          outer.Information("Loaded " + PermissionInfo, 1, ProgressLogged.Default);
                      }
                      else
                      {
                        outer.Skip();
                      }

                      context.CheckCancel("_taskLoad");

                      outer.Update("Loading main " + datatype);

                      // The holder is replaced with the returned tokens before the error check. If
                      // ThrowIfError throws, the catch block still sees these tokens and marks
                      // them unsaveable.
                      var mainResult = await mainProvider.Load(mainUpdater, ClientSyncInput.BuildIncremental(tokens.Holder, entities)).ConfigureAwait(false);

                      var maincheck = mainResult;

                      tokens.Holder = maincheck.Tokens;

                      maincheck.Result.ThrowIfError();

                      if(maincheck.Tokens.IsValid != true)
                        throw new ClientException("No " + datatype + " tokens returned");

                      // An updater that received no progress gets a single Skip entry.
                      if(mainUpdater?.IsEmpty == true)
                        mainUpdater.Update("No loading status", ProgressState.Skip);
                      
                      await _taskSyncPreloadDownload(context, outer, maincheck, localProvider, localUpdater).ConfigureAwait(false);

                      // Permission updates from main are built into the master permissions only
                      // for a core, initial-permissions load that returned updates; otherwise
                      // MasterPermissions is used unchanged.
                      var masterpermissions = (isCore && maincheck.HasPermissionUpdates && isInitialPermissions) ? EffectivePermissions.BuildPermissions(MasterPermissions, maincheck.IsPermissionAbsolute, maincheck.PermissionUpdates) : MasterPermissions;

                      // Main results are filtered with both master and effective permissions plus
                      // the local-id lookup. The local filter below passes null for the last two.
                      var mainupdate = PermissionFilter(maincheck, masterpermissions, EffectivePermissions, _findLocalIdLocked);

                      var mainapply = mainupdate.Item1;

                      outer.Information("Loaded main " + datatype + " - " + mainapply.ResultInfo);

                      context.CheckCancel("_taskLoad");

                      // Temporary cache filled only from the main actions. It lives until the
                      // DisposeAction above disposes it when the load ends.
                      masterCache = new ClientCache(EntitySourceType.Local, null, null, ShowAttributes);

                      outer.Update("Updating main " + datatype + " cache");

                      masterCache.ProcessActions(mainapply.Actions, mainUpdater, ClientProcessType.Load);

                      outer.Information("Updated main " + datatype + " cache");

                      context.CheckCancel("_taskLoad");

                      outer.Update("Loading local " + datatype);

                      // Incremental when local tokens survived the checks above; otherwise built
                      // from null tokens.
                      var localResult = await localProvider.Load(localUpdater, ClientSyncInput.BuildIncremental(localTokens, entities)).ConfigureAwait(false);

                      var localcheck = localResult;

                      localTokens = localcheck.Tokens;

                      localcheck.Result.ThrowIfError();

                      if(localTokens?.IsValid != true)
                        throw new ClientException("No local " + datatype + " tokens returned");

                      if(localUpdater?.IsEmpty == true)
                        localUpdater.Update("No loading status", ProgressState.Skip);

                      // Local tokens are converted and added into the shared holder, so the holder
                      // carries both main and local state into _taskSync.
                      tokens.Holder.AddTokens(localTokens.StoredToSync());

                      // Unlike the main branch, local permission updates are built on top of
                      // EffectivePermissions.
                      var localpermissions = (isCore && localcheck.HasPermissionUpdates && isInitialPermissions) ? EffectivePermissions.BuildPermissions(EffectivePermissions, localcheck.IsPermissionAbsolute, localcheck.PermissionUpdates) : EffectivePermissions;

                      var localupdate = PermissionFilter(localcheck, localpermissions, null, null);

                      var localapply = localupdate.Item1;

                      outer.Information("Loaded local " + datatype + " - " + localapply.ResultInfo);

                      context.CheckCancel("_taskLoad");

                      outer.Update("Updating local " + datatype + " cache");

                      // Local results go into the live cache through _UpdateCache, not into
                      // masterCache.
                      _UpdateCache(localapply, localUpdater, ClientProcessType.Load, entities);

                      outer.Information("Updated local " + datatype + " cache");

                      // A core update moves the service to Working now; a non-core full load
                      // resets the test-loader requirement.
                      if(isCore && isUpdate)
                        _setServiceState(ClientStateEnum.Working);

                      if(!isCore && !isUpdate)
                        _ResetTestLoaderRequired();

                      await _taskSyncPreloadUpload(context, outer, localapply, localProvider, localUpdater).ConfigureAwait(false);

                      // Set only for core loads with main permission updates. The merge is
                      // deferred into an action handed to _taskSync, which decides when it runs.
                      Action postAction = null;

                      if(!isCore)
                      {
                        outer.Skip();
                      }
                      else if(maincheck.HasPermissionUpdates == true)
                      {
                        postAction = () =>
                        {
                          // The current progress text is saved and restored after the permission
                          // messages, so the deferred step leaves outer as it found it.
                          var preInfo = outer.ProgressInfo;

                          outer.Update("Updating main permissions");

                          var mergeaccess = _MergePermissions(maincheck.IsPermissionAbsolute, maincheck.PermissionUpdates, true, _findLocalIdLocked);

                          if(mergeaccess == true)
                          {
                            // Blocks on the save because the deferred step is a synchronous
                            // Action.
                            _SaveAllPermissions(context, localProvider).GetAwaiter().GetResult();

                            _UpdatePermissions(true);

                            outer.Information("Updated main " + PermissionInfo);
                          }
                          else
                          {
                            outer.Information("Unchanged main " + PermissionInfo);
                          }

                          outer.UpdateInfo(preInfo);
                        };
                      }
                      else if(IsPermissionValid == true)
                      {
                        outer.Information("Loaded " + PermissionInfo);
                      }
                      else
                      {
                        outer.Warning("No permissions loaded");
                      }

                      // Receives both filtered results, both token sets and the deferred
                      // permission step. A null result is treated as success by the
                      // null-conditional check below.
                      var synccheck = await _taskSync(context, mainapply, localapply, tokens, localTokens, entities, tokensName, localProvider, mainProvider, postAction, outer, localUpdater, mainUpdater, null, true, datatype, launcher).ConfigureAwait(false);

                      synccheck?.ThrowIfError();
                    }
                    else if(liveProvider != null)
                    {
                      // Single-provider path: the live provider is loaded directly with no master
                      // cache or sync step.
                      var islocal = liveProvider == localProvider;

                      var liveUpdater = islocal ? localUpdater : mainUpdater;
                      var srctype = islocal ? "local" : "main";

                      // True for non-core loads that are not forced to reload. In that case only a
                      // token request is sent; otherwise all data is requested.
                      var isInstantPermissions = !isCore && !IsForceLoadTests && (!IsRemoveRecordingData || !liveProvider.SourceType.IsLocalOrOffline());

                      context.CheckCancel("_taskLoad");

                      outer.Update("Loading " + srctype + " " + datatype);

                      var liveResult = await liveProvider.Load(liveUpdater, isInstantPermissions ? ClientSyncInput.BuildTokenRequest(entities) : ClientSyncInput.BuildAll(entities)).ConfigureAwait(false);

                      // New tokens are built from the result and registered before the error
                      // check, so the catch block can mark them unsaveable.
                      tokens = new ClientCacheTokens() { Tokens = new Tokens() { Name = tokensName, Holder = liveResult.Tokens } };

                      _ensureCacheTokens(tokensName, tokens);

                      var livecheck = liveResult;

                      livecheck.Result.ThrowIfError();

                      if(livecheck.Tokens.IsValid != true)
                        throw new ClientException("No " + datatype + " tokens returned");

                      if(liveUpdater?.IsEmpty == true)
                        liveUpdater.Update("No loading status", ProgressState.Skip);

                      // Here provider permission updates are built in for any core load that
                      // returned them; there is no initial-permissions condition.
                      var livepermissions = (isCore && livecheck.HasPermissionUpdates) ? EffectivePermissions.BuildPermissions(EffectivePermissions, livecheck.IsPermissionAbsolute, livecheck.PermissionUpdates) : EffectivePermissions;

                      var liveupdate = PermissionFilter(livecheck, livepermissions, null, null);

                      var liveapply = liveupdate.Item1;

                      // The filtered result passes through _DirectFilter before it is reported and
                      // cached.
                      var directapply = _DirectFilter(liveapply);

                      outer.Information("Loaded " + srctype + " " + datatype + " - " + directapply.ResultInfo);

                      context.CheckCancel("_taskLoad");

                      outer.Update("Updating " + srctype + " " + datatype + " cache");

                      _UpdateCache(directapply, liveUpdater, ClientProcessType.Load, entities);

                      outer.Information("Updated " + srctype + " " + datatype + " cache");

                      if(isCore)
                      {
                        outer.Update("Updating permissions");

                        if(livecheck.HasPermissionUpdates == true)
                        {
                          var mergeaccess = _MergePermissions(livecheck.IsPermissionAbsolute, livecheck.PermissionUpdates, true, null);

                          if(mergeaccess == true)
                          {
                            _UpdatePermissions(false);

                            if(IsPermissionValid == true)
                              outer.Information("Loaded " + PermissionInfo);
                            else
                              outer.Warning("No valid permissions loaded");
                          }
                          else
                            outer.Warning("No permissions loaded");

                        }
                        else
                        {
                          outer.Warning("No permissions loaded");
                        }
                      }
                      else
                      {
                        outer.Skip();
                      }

                      // A core load sets Working whatever the permission outcome above.
                      if(isCore)
                        _setServiceState(ClientStateEnum.Working);

                      if(!isCore && !isInstantPermissions)
                        _ResetTestLoaderRequired();
                    }
                    else
                    {
                      throw new ClientException("No available providers");
                    }

                    context.CheckCancel("_taskLoad");

                    outer.Success("Loaded initial " + datatype + " - " + _GetCacheInfo(ClientCacheInfoFlag.Info, ", ", entities));

                    outer.Sync(null);

                    return ClientResult.Ok;
                  }
                  catch(Exception ex)
                  {
                    // Failed loads mark their tokens unsaveable and re-register them, then sync
                    // both updaters and refresh cache info before returning the wrapped exception.
                    if(tokens != null)
                    {
                      tokens.IsSaveable = false;

                      _updateCacheTokens(tokensName, tokens);
                    }

                    localUpdater?.Sync(null);
                    mainUpdater?.Sync(null);

                    outer.Exception("Failed to load initial " + datatype, ex);
                    _updateCacheInfo();

                    return new ClientResult(ex);
                  }
                }
              }
            }
          }
        }
        finally
        {
          outer?.Dispose();
        }
      }
    }
    #endregion

    #region local actions

    /// <summary>
    /// Applies the result synchronously through _LocalCacheAction; the returned task is null.
    /// </summary>
    private Task<ClientResult> _LocalAction(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult tx, IDisposable start, ClientProcessType process)
    {
      _LocalCacheAction(context, src, dest, tx, start, process);

      return null;
    }

    private void _LocalCacheAction(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult tx, IDisposable start, ClientProcessType process)
    {
      // Error results are added to the transfer result and logged, but the cache and error
      // trackers are left unchanged.
      if(dest.IsError)
      {
        ClientActionLogItem logitem;

        if(tx != null)
          tx.Add(dest);

        logitem = _appendActionLogItem(src, dest, process);
        _notifyActionLogItem(logitem, process, false, false);

        return;
      }

      var entityid = dest.EntityId;

      // The sync id is taken from the source's sync entity, then the result's, then a lookup of
      // the main id under TranslateSync. It is null when the entity id is null.
      var syncid = (src?.Sync?.EntityId)
               ?? (dest?.Sync?.EntityId)
               ?? (entityid == null ? null : _findMainIdLocked(entityid, TranslateSync));

      // Attempt number for downloads only: the previous count plus one, read before SetAction
      // below records this action. Two earlier attempts give 3; other processes stay at 0.
      var ix = 0;
      if(process == ClientProcessType.Download && _syncDownloadErrors != null)
        ix = _syncDownloadErrors.GetAttemptCount(entityid, syncid) + 1;

      _syncDownloadErrors?.SetAction(entityid, syncid, dest);
      _syncUploadErrors?.SetAction(entityid, syncid, dest);

      // Cache processing and log appending share one lock. Synchronise actions change the cache
      // but are not logged here.
      using(_cacheLocker.Lock())
      {
        _ProcessCacheAction(tx, dest, process);

        if(process != ClientProcessType.Synchronise)
        {
          var logitem = _appendActionLogItem(src, dest, process, entityid, syncid, 0, ix);

          _notifyActionLogItem(logitem, process, false, src?.IsMerge == true);
        }
      }

      // Cross-links are updated after the lock is released.
      _UpdateCrossLinks(new List<ClientActionResult>() { dest } );

      // Only add, modify or delete changes on a real entity mark uploads as pending, and only for
      // core or test data; the first argument says which.
      if(process.IsChange() && dest.Update.IsAddModDel() && dest.Update != UpdateType.None && dest.Entity != EntityType.None && dest.Entity != EntityType.None)
      {
        var iscore = dest.Entity.MatchFlag(EntityTypeFlags.CoreData | EntityTypeFlags.CoreData | EntityTypeFlags.CoreData);
        var isextra = dest.Entity.MatchFlag(EntityTypeFlags.TestData);

        if(iscore || isextra)
          _persistIsUploadPending(iscore, true);
      }

      RateLimitedPromptCache();
    }

    /// <summary>
    /// Adds the result to the transfer result when both exist, then logs it even when dest is null;
    /// the returned task is null.
    /// </summary>
    private Task<ClientResult> _LocalFailed(ICancel context, ClientActionInput src, ClientActionResult dest, ClientTransferResult tx, IDisposable start, ClientProcessType process)
    {
      if(dest != null)
      {
        if(tx != null)
          tx.Add(dest);
      }

      var logitem = _appendActionLogItem(src, dest, process);
      _notifyActionLogItem(logitem, process, false, false);

      return null;
    }
    #endregion

    private IClientProvider LiveProvider => LocalProvider ?? MainProvider;

    /// <summary>
    /// Non-null only when a local provider exists, so a master provider appears only in the
    /// two-provider setup.
    /// </summary>
    private IClientProvider MasterProvider => LocalProvider != null ? MainProvider : null;

    /// <summary>
    /// Returns null for a missing or empty location. Service locations use the online sequence and
    /// all others the local sequence.
    /// </summary>
    private IProgressUpdater CreateLocationUpdater(ClientLocation location, int initialCount = 0)
    {
      if(location == null || location.IsNone)
        return null;

      if(location.IsService == true)
        return new ClientUpdater(OnlineSequence, initialCount);

      return new ClientUpdater(LocalSequence, initialCount);
    }

    private IProgressUpdater CreateLocalUpdater(int initialCount = 0)
    {
      return CreateLocationUpdater(LocalProvider?.Location, initialCount);
    }

    private IProgressUpdater CreateMainUpdater(int initialCount = 0)
    {
      return CreateLocationUpdater(MainProvider?.Location, initialCount);
    }

    /// <summary>
    /// Matches by reference against the current providers; any other provider gets no updater.
    /// </summary>
    private IProgressUpdater CreateProviderUpdater(IClientProvider provider, int initialCount = 0)
    {
      if(provider == null)
        return null;

      if(provider == LocalProvider)
        return CreateLocalUpdater(initialCount);

      if(provider == MainProvider)
        return CreateMainUpdater(initialCount);

      return null;
    }

    /// <summary>
    /// Both state handlers are removed because either may have been attached. The provider is
    /// closed and then disposed, and null is always returned so the caller can clear its reference.
    /// </summary>
    private async Task<IClientProvider> _closeProvider(IClientProvider provider, IProgressUpdater updater)
    {
      if(provider != null)
      {
        provider.State -= LocalProvider_State;
        provider.State -= OnlineProvider_State;

        provider.TeamsUpdated -= Provider_TeamsUpdated;
        provider.TeamsUpdateComplete -= Provider_TeamsUpdateComplete;
        provider.TeamsUpdateStart -= Provider_TeamsUpdateStart;

        await provider.Close(updater).ConfigureAwait(false);

        provider.Dispose();
      }

      return null;
    }

    private async Task<ClientResult> _outerDisconnect(IClientContext context, IProgressUpdater parentOuter, Boolean logout)
    {
      using(CreateLauncher("_outerDisconnect" + (logout == true ? " (Logout)" : "")))
      {
        using(IProgressUpdater outer = parentOuter.Snapshot(1))
        {
          try
          {
            // With no providers, state is reset and a result carrying the message "Disconnect
            // unnecessary" is returned without closing anything.
            if(MainProvider == null && LocalProvider == null)
            {
              outer.Value("Disconnect unnecessary");

              _ResetPermissions();
              _ResetCache();

              _setOnlineState(ClientStateEnum.Disconnected);
              _setLocalState(ClientStateEnum.Disconnected);

              return new ClientResult("Disconnect unnecessary");
            }

            var mlocation = MainProvider?.Location;
            var llocation = LocalProvider?.Location;

            // For example, both locations give " from M and L", one gives " from M", and none
            // gives an empty string.
            var from = (mlocation != null && llocation != null) ? " from " + mlocation + " and " + llocation :
                       mlocation != null ? " from " + mlocation :
                       llocation != null ? " from " + llocation : "";

            outer.Update("Disconnecting" + from);

            // Permissions and cache are reset and the mode flags are cleared before any provider
            // is closed.
            _ResetPermissions();
            _ResetCache();

            _setServiceState(logout ? ClientStateEnum.Disconnecting : ClientStateEnum.Disconnecting);

            _updateCacheInfo();

            _setIsOnlineMode(false);
            _setIsOnlineModeChangeable(false);

            _setIsOfflineMode(false);
            _setIsOfflineAvailable(false);

            _setIsAttributeOverviewCheckable(false);

            _setIsAthleteNameSplit(false);
            _setIsShowAthleteHeight(false);

            _setIsUploadPending(false, false, false);

            _serviceRef = null;

            var mainprovider = MainProvider;

            if(mainprovider != null)
            {
              // The updater is created before MainProvider is set to null, because
              // CreateMainUpdater reads MainProvider's location.
              using(var mainUpdater = CreateMainUpdater())
              {
                _setOnlineState(ClientStateEnum.Disconnecting);

                // The property is cleared before the close is awaited, so it no longer returns the
                // provider while Close runs.
                MainProvider = null;

                mainprovider = await _closeProvider(mainprovider, mainUpdater).ConfigureAwait(false);
              }
            }

            _setOnlineState(ClientStateEnum.Disconnected);

            var localprovider = LocalProvider;

            if(localprovider != null)
            {
              // Same order as for main: CreateLocalUpdater reads LocalProvider's location, so the
              // updater must be created before the property is cleared.
              using(var mainUpdater = CreateLocalUpdater())
              {
                _setLocalState(ClientStateEnum.Disconnecting);

                LocalProvider = null;

                localprovider = await _closeProvider(localprovider, mainUpdater).ConfigureAwait(false);
              }
            }

            _setLocalState(ClientStateEnum.Disconnected);

            _setServiceState(logout ? ClientStateEnum.LoggedOut : ClientStateEnum.Disconnected);

            _updateCacheInfo();

            _setLastError(null, false, true, false);

            // Sync flags are reset so the next connection starts without full-sync, saved-failure
            // or disabled state.
            _isFullSync = false;
            _isLastSyncFailSaved = false;
            _isSyncDisabled = false;

            outer.Information("Disconnected" + from);

            // Waits DemandLoadRateLimit before reporting success.
            await Task.Delay(DemandLoadRateLimit).ConfigureAwait(false);

            return ClientResult.Ok;
          }
          catch(Exception ex)
          {
            // Failures leave the service in the Error state and record a composite message as the
            // last error.
            outer.Exception("Disconnection error", ex);
            _setServiceState(ClientStateEnum.Error);
            _setLastError(ex.CompositeMessage(" - ", true), false, false);
            return new ClientResult(ex);
          }
        }
      }
    }
  }
}
