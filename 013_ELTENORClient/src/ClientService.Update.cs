/*
 * Runs one update pass for the requested entity types. It takes the named cache tokens and asks
 * the main provider for changes since those tokens, or for a full permission load. It then asks
 * the local provider in the same way, filters both results by permissions and applies them to the
 * cache. When main or local changes exist, it hands both sides to _taskSync to reconcile them. If
 * only one provider is set, it reads from that provider and updates the cache directly. Failures
 * are caught and returned as a ClientResult, and the tokens are always handed back through a
 * DisposeAction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using Serilog;

namespace ELTENOR.Client;

public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
{
    // Update from the main provider, and push any local changes to the main provider
    private async Task<ClientResult> _taskUpdate(IClientContext context, EntityTypeFlag entities, string tokensName, bool updatedPermissions, IClientLauncher launcher)
    {
        // Declared before the using block so the DisposeAction lambda can capture it; the
        // null-conditional call means it is harmless if the cache was never created.
        ClientCache masterCache = null;
        // Captured by the last DisposeAction, which is disposed first (using blocks unwind in
        // reverse). So the tokens go back to the cache before masterCache and the updaters are
        // disposed.
        ClientCacheTokens tokens = null;

        // The launcher label records the entity flags, token name and permission mode, for example
        // "_taskUpdate (<flags>, name, Updated-Permissions)" when updatedPermissions is true.
        using (IClientLauncher taskLauncher = CreateLauncher($"_taskUpdate (<{entities}>, {tokensName}{(updatedPermissions ? ", Updated-Permissions" : "")})"))
        using (var updater = new ClientUpdater(BackgroundSequence))
        using (var outer = new ClientUpdater(OuterSequence))
        using (IProgressUpdater mainUpdater = CreateMainUpdater())
        using (IProgressUpdater localUpdater = CreateLocalUpdater())
        using (new DisposeAction(() => masterCache?.Dispose()))
        using (new DisposeAction(() => _returnCacheTokens(tokensName, tokens)))
        {
            // True only when the requested entities include every CoreData flag; this decides
            // whether permission results from the providers are acted on.
            var permissionChange      = entities.MatchAll(EntityTypeFlags.CoreData);
            // Test athlete sync needs both the feature switch and the Test entity flag.
            var testAthleteSyncEnable = IsAthleteTestSyncEnabled && entities.MatchAll(EntityTypeFlag.Test);
            var entitySingularNameCap = entities.DataName("data");

            try
            {
                // A null result is not rejected here but after the providers are read; the catch
                // then skips saving because tokens is still null.
                tokens = _checkCacheTokens(tokensName);

                IClientProvider mainProvider  = MainProvider;
                IClientProvider localProvider = LocalProvider;
                // For the single-provider branch, the local provider is preferred over the main
                // one.
                IClientProvider mainLocalConn = localProvider ?? mainProvider;

                if (tokens == null)
                    throw new ClientException($"Invalid {entitySingularNameCap} update tokens");
                
                List<EntityId> testSyncAthleteIds = null;
                Token readerToken = null;

                if (testAthleteSyncEnable)
                {
                    // ToList takes a snapshot, so the whole pass uses one fixed set of athlete
                    // ids.
                    testSyncAthleteIds = _testSyncAthleteIds.ToList();

                    if (localProvider != null)
                        await _loadTestSyncAthleteTokens(testSyncAthleteIds, localProvider).ConfigureAwait(false);

                    // Builds one sync token covering the snapshot ids; it is added to the token
                    // holder before the provider is queried.
                    readerToken        = _testSyncTokenCache.GetSyncToken(testSyncAthleteIds);
                }

                if (mainProvider != null && localProvider != null)
                {
                    // Derives the local provider's starting tokens from the shared holder; an
                    // invalid result is dropped, so the local update runs without tokens.
                    TokenHolder localTokens = tokens.Holder?.SyncToStored();
                    if (localTokens is { IsValid: false })
                        localTokens = null;
                    
                    // A permission reload clears all held tokens; if core data is involved, the
                    // local side also starts without tokens.
                    if (updatedPermissions)
                    {
                        tokens.Holder?.Clear();

                        if (permissionChange)
                            localTokens = null;
                    }
                    else
                        tokens.Holder?.RemoveSyncs();

                    if (readerToken != null)
                    {
                        // ??= creates a holder only if none exists, so existing tokens are kept.
                        tokens.Holder ??= new TokenHolder();
                    
                        tokens.Holder.AddToken(readerToken);
                    }

                    ClientSyncResult smainResult;
                    ClientSyncResult slocResult;
                    // In test sync mode the main call is skipped when no athletes are listed;
                    // otherwise it is skipped when download errors are recorded.
                    bool abort = testAthleteSyncEnable ? !testSyncAthleteIds.Any() : _syncDownloadErrors is { IsError: true };

                    context.CheckCancel(nameof(_taskUpdate));
                    
                    bool isDropped = LiveServiceState == ClientStateEnum.Dropped;

                    // A core data request always reaches the main provider, even when abort is
                    // set.
                    if (permissionChange || !abort)
                    {
                        if (updatedPermissions)
                            smainResult = await mainProvider.Load(mainUpdater, ClientSyncInput.BuildPermission(entities, isDropped, testSyncAthleteIds)).ConfigureAwait(false);
                        else
                            smainResult = await mainProvider.Update(mainUpdater, ClientSyncInput.BuildIncremental(tokens.Holder, entities, isDropped, false, testSyncAthleteIds)).ConfigureAwait(false);
                    }
                    else
                        smainResult = new ClientSyncResult(EntitySourceType.Local) { Tokens = tokens.Holder ?? new TokenHolder(Token.FromULong("TestsStored", 0, true)) };

                    // When the live service is dropped, the main result's exception is passed on,
                    // along with the background updater.
                    if (isDropped)
                        _checkUndropped(smainResult.Result.Exception, updater);

                    // Stored before ThrowIfError so that, on failure, the catch block writes the
                    // returned tokens back, marked as not saveable.
                    tokens.Holder = smainResult.Tokens;

                    smainResult.Result.ThrowIfError();
                        
                    if (!smainResult.Tokens.IsValid)
                        throw new ClientException($"No {entitySingularNameCap} tokens returned");

                    // Permission changes are applied here only for core data, when the main
                    // provider reported permission updates and this pass was not itself a
                    // permission reload.
                    var localPermissionChange = permissionChange && smainResult.HasPermissionUpdates && !updatedPermissions;

                    context.CheckCancel(nameof(_taskUpdate));

                    // A full local permission load happens only when both updatedPermissions and
                    // permissionChange hold.
                    if (updatedPermissions && permissionChange)
                        slocResult = await localProvider.Load(localUpdater, ClientSyncInput.BuildPermission(entities, false)).ConfigureAwait(false);
                    else
                        slocResult = await localProvider.Update(localUpdater, ClientSyncInput.BuildIncremental(localTokens, entities, false, false)).ConfigureAwait(false);

                    localTokens = slocResult.Tokens;

                    slocResult.Result.ThrowIfError();
                        
                    if (!localTokens.IsValid)
                        throw new ClientException($"No local {entitySingularNameCap} tokens returned");

                    // The local tokens are converted by StoredToSync and merged into the shared
                    // holder alongside the main tokens.
                    tokens.Holder.AddTokens(localTokens.StoredToSync());

                    // Upload error filtering runs first (if there is an error list), then the
                    // permission filter; only Item1 of the returned tuple is used.
                    ClientTransferResult frLocal = PermissionFilter(_syncUploadErrors?.FilterTransferResult(slocResult, false) ?? slocResult, EffectivePermissions).Item1;

                    context.CheckCancel(nameof(_taskUpdate));

                    // Local changes reach the cache before the comparison with main data starts.
                    _UpdateCache(frLocal, localUpdater, updatedPermissions ? ClientProcessType.PermissionUpdate : ClientProcessType.Synchronise);

                    Action notifyAthletePermissionChanged = () => _UpdatePermissions(outer, smainResult, context, localProvider);
                    // The callback is passed to _taskSync only when this pass detected a
                    // permission change; otherwise null is passed.
                    Action notifyPermissionChanged = localPermissionChange ? notifyAthletePermissionChanged : null;
                    
                    // Any change count or permission update from either side triggers the full
                    // sync path.
                    if (smainResult.Count > 0 || smainResult.HasPermissionUpdates || slocResult.Count > 0 || slocResult.HasPermissionUpdates)
                    {
                        // The outer step count is _UpdateOuterCount, plus one extra step when
                        // permissions also changed.
                        outer.Count($"Detected {entitySingularNameCap} updates", _UpdateOuterCount + (localPermissionChange ? 1 : 0));

                        // Preload data
                        await _taskSyncPreloadDownload(context, outer, smainResult, localProvider, localUpdater).ConfigureAwait(false);

                        // Build effective permissions
                        var smxr = _syncDownloadErrors?.FilterTransferResult(smainResult, true) ?? smainResult;
                            
                        // When permissions changed, the main permissions are rebuilt from
                        // MasterPermissions with the new updates; otherwise MasterPermissions is
                        // used unchanged.
                        var mainEffectivePermissions = localPermissionChange
                            ? EffectivePermissions.BuildPermissions(MasterPermissions, smainResult.IsPermissionAbsolute, smainResult.PermissionUpdates)
                            : MasterPermissions;
                            
                        var frMainAll = PermissionFilter(smxr, mainEffectivePermissions, EffectivePermissions, _findLocalIdLocked).Item1;

                        if (smainResult.Count > 0)
                            outer.Information($"Updates from main {entitySingularNameCap} - {frMainAll.ResultInfo}");
                        else
                            outer.Skip();

                        if (slocResult.Count > 0)
                            outer.Information($"Updates from local {entitySingularNameCap} - {frLocal.ResultInfo}");
                        else
                            outer.Skip();

                        context.CheckCancel(nameof(_taskUpdate));
                        
                        // A separate local-source cache holds the filtered main actions for
                        // _taskSync; it is disposed by the DisposeAction at the end.
                        masterCache = new ClientCache(EntitySourceType.Local, null, null, ShowAttributes, null);
                        masterCache.ProcessActions(frMainAll.Actions, mainUpdater, ClientProcessType.Synchronise);

                        await _taskSyncPreloadUpload(context, outer, frLocal, localProvider, localUpdater).ConfigureAwait(false);
                        
                        var r = await _taskSync(context, frMainAll, frLocal, tokens, localTokens, entities, tokensName,
                                                localProvider, mainProvider, notifyPermissionChanged, outer, localUpdater, mainUpdater,
                                                updater, false, entitySingularNameCap, launcher).ConfigureAwait(false);
                        // A null result from _taskSync counts as success.
                        r?.ThrowIfError();
                        
                        // Clears the reference so the filtered main result is not kept after the
                        // sync.
                        frMainAll = null;
                    }
                    else
                    {
                        // With nothing to apply, the tokens are saved straight away.
                        _updateCacheTokens(tokensName, tokens);

                        if (localPermissionChange)
                        {
                            // Two steps, matching the Update and Information or Warning calls made
                            // while permissions are applied.
                            outer.Count("Detected permission updates", 2);
                            
                            // Renames the subject, so the final message reads "Updated permissions
                            // - Now has ...".
                            entitySingularNameCap = "permissions";
                        
                            notifyPermissionChanged?.Invoke();
                        }
                    }

                    // The test tokens are saved to the local provider only when UpdateSyncTokens
                    // reports a non-zero count.
                    if (testAthleteSyncEnable && _testSyncTokenCache.UpdateSyncTokens(testSyncAthleteIds, smainResult.Tokens) != 0)
                        await _saveTestSyncAthleteTokens(localProvider, testSyncAthleteIds).ConfigureAwait(false);
                    
                    localTokens = null;
                    slocResult = null;
                    frLocal = null;
                    notifyPermissionChanged = null;
                }
                else if (mainLocalConn != null)
                {
                    // Used with local only providers 
                    
                    if (testAthleteSyncEnable && !testSyncAthleteIds.Any())
                        return ClientResult.Ok;
                    
                    bool useLocal = ReferenceEquals(mainLocalConn, localProvider);
                    
                    var connUpdater = useLocal ? localUpdater : mainUpdater;

                    if (updatedPermissions)
                        tokens.Holder?.Clear();
                    
                    if (readerToken != null)
                    {
                        tokens.Holder ??= new TokenHolder();
                    
                        tokens.Holder.AddToken(readerToken);
                    }

                    context.CheckCancel(nameof(_taskUpdate));

                    ClientSyncResult result;
                    if (updatedPermissions)
                        result = await mainLocalConn.Load(connUpdater, ClientSyncInput.BuildPermission(entities, false, testSyncAthleteIds)).ConfigureAwait(false);
                    else
                        result = await mainLocalConn.Update(connUpdater, ClientSyncInput.BuildIncremental(tokens.Holder, entities, false, false, testSyncAthleteIds)).ConfigureAwait(false);

                    // Tokens are saved before the error check, so even a failed result stores what
                    // the provider returned.
                    tokens.Holder = result.Tokens;
                    _updateCacheTokens(tokensName, tokens);

                    result.Result.ThrowIfError();
                        
                    if (!result.Tokens.IsValid)
                        throw new ClientException($"No {entitySingularNameCap} tokens returned");

                    // The test token cache is refreshed here but not saved through a provider.
                    if (testAthleteSyncEnable)
                        _testSyncTokenCache.UpdateSyncTokens(testSyncAthleteIds, result.Tokens);

                    var localPermissionChange = permissionChange && result.HasPermissionUpdates && !updatedPermissions;

                    // Build effective permissions
                    EffectivePermissions localEffectivePermissions = localPermissionChange ? EffectivePermissions.BuildPermissions(EffectivePermissions, result.IsPermissionAbsolute, result.PermissionUpdates) : EffectivePermissions;

                    ClientTransferResult fr = PermissionFilter(result, localEffectivePermissions).Item1;

                    if (result.Count > 0 || result.HasPermissionUpdates)
                    {
                        // Three steps: the two Information calls and the cache Update, plus one
                        // when permissions changed.
                        outer.Count($"Detected {entitySingularNameCap} updates", 3 + (localPermissionChange ? 1 : 0));

                        ClientTransferResult frf = _DirectFilter(fr);
                        outer.Information($"Updating {entitySingularNameCap} - {frf.ResultInfo}");

                        // Cache changes are collected before the update only for sources that are
                        // neither local nor offline; otherwise cnc is null.
                        var cnc = mainLocalConn.SourceType.IsLocalOrOffline() ? null : _getCacheChanges(frf?.Actions);

                        context.CheckCancel(nameof(_taskUpdate));

                        outer.Update($"Updating {entitySingularNameCap} cache");
                        _UpdateCache(frf, connUpdater, updatedPermissions ? ClientProcessType.PermissionUpdate : ClientProcessType.Synchronise);
                        outer.Information($"Updated {entitySingularNameCap} cache");

                        // Changes are reported as Synchronise for a service location, or as Load
                        // otherwise.
                        _notifyCacheChanges(cnc, connUpdater, mainLocalConn.Location.IsService ? ClientProcessType.Synchronise : ClientProcessType.Load);
                    }
                    else if (localPermissionChange)
                    {
                        outer.Count("Detected permission updates", 2);
                            
                        entitySingularNameCap = "permissions";
                    }

                    if (localPermissionChange)
                    {
                        outer.Update("Updating permissions");

                        // The cache permissions are refreshed only when merging actually changed
                        // something; otherwise "Unchanged" is reported.
                        if (_MergePermissions(result.IsPermissionAbsolute, result.PermissionUpdates, false, null))
                        {
                            _UpdatePermissions(true);
                                
                            if (IsPermissionValid)
                                outer.Information($"Updated {PermissionInfo}");
                            else
                                outer.Warning("No valid permissions");
                        }
                        else
                            outer.Information($"Unchanged {PermissionInfo}");
                    }

                    connUpdater = null;
                }
                else
                    throw new ClientException("No available providers");

                context.CheckCancel(nameof(_taskUpdate));

                // The success message is posted only if the outer updater is still alive.
                if (outer.IsAlive)
                    outer.Success($"Updated {entitySingularNameCap} - Now has {_GetCacheInfo(ClientCacheInfoFlag.Info, individualEntities: entities)}");

                outer.Sync();

                return ClientResult.Ok;
            }
            catch (Exception ex)
            {
                // Failed tokens are written back marked as not saveable.
                if (tokens != null)
                {
                    tokens.IsSaveable = false;
            
                    _updateCacheTokens(tokensName, tokens);
                }

                // Both updaters are synced so their progress is flushed before the error is
                // reported.
                localUpdater?.Sync();
                mainUpdater?.Sync();

                // A dropped-connection error during a dropped state is not reported as a failure;
                // only the outer updater is synced.
                if (LiveServiceState == ClientStateEnum.Dropped && ex.ContainsIsDropped())
                    outer.Sync();
                else
                    outer.Exception($"Failed to update {entitySingularNameCap}", ex);

                _updateCacheInfo();

                // Errors are returned as a result rather than rethrown to the caller.
                return new ClientResult(ex);
            }
        }
    }
}
