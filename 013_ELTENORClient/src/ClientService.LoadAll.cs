/*
 * Binds the local store to one location and tracks sync health, using two token sets held by the
 * local provider. The source set stores a salted hash of the location type, the team and user ids,
 * a user hash, a password hash and a name-split mode. The control set stores the last full sync
 * time and a counter of consecutive failed syncs. _loadAll reads the control set before the
 * initial load to decide whether to force a full sync, and writes it back afterwards; _updateAll
 * does the same after a cache update. A system sync exception sets _isSyncDisabled, which stops
 * later control writes and makes _updateAll return Ok at once.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        /// <summary>
        /// Checks the location against what the source tokens already record, then adds or
        /// refreshes those tokens and saves them; any failure comes back as an error result rather
        /// than an exception.
        /// </summary>
        private async Task<ClientResult> _updateCheckLocal(IClientContext context, IClientProvider localProvider,
            IProgressUpdater localUpdater, ClientLocation mainLocation, bool updatePwd, bool? isAthleteNameSplit)
        {
            using (CreateLauncher($"_updateCheckLocal ({mainLocation?.ToString() ?? "<NULL Location>"}" +
                (updatePwd ? ", UpdatePwd" : "") + (isAthleteNameSplit.HasValue ? $", UpdateNameSplit={isAthleteNameSplit.Value}" : "") + ")"))
            {
                try
                {
                    if (mainLocation == null)
                    {
                        throw new ClientException("Invalid location");
                    }

                    // Only Item1 of the tuple returned by _ensureTokens is used; it is also the
                    // object passed back to _saveTokens at the end.
                    var clientTokens = (await _ensureTokens(localProvider, localUpdater, SourceTokensName, false).ConfigureAwait(false)).Item1;
                    var tokens = clientTokens?.Tokens;
                    if (tokens == null)
                    {
                        throw new ClientException("Cannot find credentials");
                    }

                    var tokensHolder = tokens.Holder;
                    if (tokensHolder == null)
                    {
                        // A token set without a holder gets an empty one, so a first run stores
                        // every value without comparing anything.
                        tokensHolder = tokens.Holder = new TokenHolder();
                    }

                    var type = tokensHolder.GetToken("Type");
                    if (type != null)
                    {
                        // The stored type is compared as a salted hash, and it passes if any type
                        // from _CheckLocalEquivalentTypes for this location hashes to it, so a
                        // store written under an equivalent type is accepted.
                        if (!_CheckLocalEquivalentTypes(mainLocation.Type).Select(t => StringUtils.Hash(t.ToString(), "<TYPE_SALT_1>", "<TYPE_SALT_2>")).Contains(type.String))
                        {
                            throw new ClientException("Location type mismatch");
                        }
                    }

                    // The hash of the current type is always written, so a store accepted through
                    // an equivalent type now records this location's own type.
                    tokensHolder.AddToken(Token.FromString("Type", StringUtils.Hash(mainLocation.Type.ToString(), "<TYPE_SALT_1>", "<TYPE_SALT_2>")));

                    var teamId = mainLocation.TeamId ?? Guid.Empty;
                    var isTeamMatch = false;
                    if (teamId != Guid.Empty)
                    {
                        var teamIdToken = tokensHolder.GetToken("TeamId");
                        var oldTeamId = teamIdToken?.Guid ?? Guid.Empty;
                        // isTeamMatch ends up true only when a stored TeamId exists and equals the
                        // location's, because a differing stored id throws on the next line.
                        isTeamMatch = oldTeamId != Guid.Empty;
                        if (isTeamMatch && oldTeamId != teamId)
                        {
                            throw new ClientException("Team mismatch");
                        }
                        tokensHolder.AddToken(Token.FromGuid("TeamId", teamId));
                    }

                    var userId = mainLocation.UserId ?? Guid.Empty;
                    var isUserMatch = false;
                    if (userId != Guid.Empty)
                    {
                        var userIdToken = tokensHolder.GetToken("UserId");
                        var oldUserId = userIdToken?.Guid ?? Guid.Empty;
                        isUserMatch = oldUserId != Guid.Empty;
                        if (isUserMatch && oldUserId != userId)
                        {
                            throw new ClientException("User mismatch");
                        }
                        tokensHolder.AddToken(Token.FromGuid("UserId", userId));
                    }

                    // The user hash is checked and stored whenever the team or the user id could
                    // not be confirmed against stored ids. For example, on the first run with both
                    // ids set, neither id matches yet, so the User hash is checked.
                    if (!isTeamMatch || !isUserMatch)
                    {
                        var userToken = tokensHolder.GetToken("User");
                        var userHash = StringUtils.Hash(mainLocation.User, "{USER_SALT_1}", "{USER_SALT_2}");
                        if (userToken != null && userToken.String != userHash)
                        {
                            throw new ClientException("Expected user mismatch");
                        }

                        tokensHolder.AddToken(Token.FromString("User", userHash));
                    }

                    if (teamId != Guid.Empty && userId != Guid.Empty)
                    {
                        // Once both ids are known, the User hash is dropped. On the next run both
                        // ids match, so the user-hash branch above is skipped.
                        tokensHolder.RemoveToken("User");
                    }

                    // The password hash is only written here, never compared.
                    if (updatePwd)
                    {
                        tokensHolder.AddToken(Token.FromString("Hash", StringUtils.Hash(mainLocation.Pwd, "{PWD_SALT_1}", "{PWD_SALT_2}")));
                    }

                    if (isAthleteNameSplit != null)
                    {
                        // A null isAthleteNameSplit leaves any existing AName token unchanged;
                        // true stores GivenFamily and false stores Name.
                        tokensHolder.AddToken(Token.FromString("AName", (bool)isAthleteNameSplit ? "GivenFamily" : "Name"));
                    }

                    // Nothing is saved if any earlier check threw, although the in-memory holder
                    // may already have been changed.
                    await _saveTokens(localProvider, localUpdater, clientTokens, SourceTokensName, false, null).ConfigureAwait(false);
                    return ClientResult.Ok;
                }
                catch (Exception ex)
                {
                    return new ClientResult(ex);
                }
            }
        }

        /// <summary>
        /// Returns a pair: Item1 is true only when the failure counter is exactly 1, and Item2 is
        /// true when it is nonzero. A counter of 3 gives (false, true), and a missing token gives
        /// (false, false).
        /// </summary>
        private async Task<ClientResult<Tuple<bool, bool>>> _loadControlTokens(IClientContext context, IClientProvider localProvider)
        {
            using (CreateLauncher("_loadControlTokens"))
            using (var localUpdater = CreateLocalUpdater(0))
            {
                try
                {
                    var tokens = await _loadTokens(localProvider, localUpdater, ControlTokensName).ConfigureAwait(false);
                    var tokensHolder = tokens?.Holder;
                    if (tokensHolder == null)
                    {
                        // A missing holder is treated as a load failure and goes to the catch
                        // below.
                        throw new ClientException("Cannot find tokens holder");
                    }

                    var syncCount = tokensHolder.GetToken("LastSyncFailed")?.ULongValue ?? 0;
                    var isLastSyncFailed = syncCount == 1;

                    if (ClientTrace.IsTraceSync)
                    {
                        Trace.TraceVerbose($"Loaded control tokens - {tokens.InfoName}");
                    }
                    return new ClientResult<Tuple<bool, bool>>(Tuple.Create(isLastSyncFailed, syncCount != 0));
                }
                catch (Exception ex)
                {
                    if (ClientTrace.IsTraceSync)
                    {
                        Trace.TraceWarning($"Failed to load control tokens - {ex.Message}");
                    }
                    // On failure the value is (true, false), so _loadAll forces a full sync but
                    // does not treat an earlier failure as recorded.
                    return new ClientResult<Tuple<bool, bool>>(ex, Tuple.Create(true, false));
                }
            }
        }

        /// <summary>
        /// isSyncFailed decides what happens to the counter: null leaves it, true adds one and
        /// false removes it. isFullSync stamps the current UTC time.
        /// </summary>
        private async Task<ClientResult> _saveControlTokens(IClientContext context, IClientProvider localProvider, bool isFullSync, bool? isSyncFailed)
        {
            using (CreateLauncher("_saveControlTokens"))
            using (var localUpdater = CreateLocalUpdater(0))
            {
                try
                {
                    var clientTokens = (await _ensureTokens(localProvider, localUpdater, ControlTokensName, false).ConfigureAwait(false)).Item1;
                    var tokens = clientTokens?.Tokens;
                    if (tokens == null)
                    {
                        throw new ClientException("Cannot find tokens");
                    }
                    var tokensHolder = (tokens.Holder = tokens.Holder ?? new TokenHolder());

                    if (isFullSync)
                    {
                        tokensHolder.AddToken(Token.FromDateTime("LastFullSync", DateTime.UtcNow));
                    }

                    if (isSyncFailed != null)
                    {
                        if ((bool)isSyncFailed)
                        {
                            // A missing counter counts as 0, so successive failures store 1, 2, 3
                            // and so on.
                            var syncCount = (tokensHolder.GetToken("LastSyncFailed")?.ULongValue ?? 0) + 1;
                            tokensHolder.AddToken(Token.FromULong("LastSyncFailed", syncCount, true));
                        }
                        else
                        {
                            tokensHolder.RemoveToken("LastSyncFailed");
                        }
                    }

                    await _saveTokens(localProvider, localUpdater, clientTokens, ControlTokensName, false, false).ConfigureAwait(false);

                    if (ClientTrace.IsTraceSync)
                    {
                        Trace.TraceVerbose($"Saved control tokens - {tokens.InfoName}");
                    }
                    return ClientResult.Ok;
                }
                catch (Exception ex)
                {
                    if (ClientTrace.IsTraceSync)
                    {
                        Trace.TraceError($"Failed to save control tokens - {ex.Message}");
                    }
                    return new ClientResult(ex);
                }
            }
        }

        /// <summary>
        /// Control tokens are only read and written when both a local and a master provider exist.
        /// </summary>
        private async Task<ClientResult> _loadAll(IClientLauncher launcher, IClientContext context, IProgressUpdater parentOuter)
        {
            // Reset for each load so that _updateAll can record its own failure later in this
            // cycle.
            _isLastSyncFailSaved = false;

            bool isLastSyncFailed = false;
            if (LocalProvider != null && MasterProvider != null)
            {
                var controlTokens = (await _loadControlTokens(context, LocalProvider).ConfigureAwait(false)).Value;
                if (controlTokens.Item1)
                {
                    // A first failure, or unreadable control tokens, forces a full sync for this
                    // load.
                    _isFullSync = true;
                }
                isLastSyncFailed = controlTokens.Item2;
            }

            var result = await _taskLoadInitial(launcher, context, parentOuter).ConfigureAwait(false);
            if (result.IsError && result.Error.ContainsSystemSyncException())
            {
                // Disabling sync here also skips the control token write below and makes every
                // later _updateAll a no-op.
                _isSyncDisabled = true;
            }

            if (LocalProvider != null && MasterProvider != null && !_isSyncDisabled)
            {
                // A cancelled load does not count as a sync error, but errors reported by
                // _isSyncErrors do.
                var isSyncError = (result.IsError && !result.IsCancelled) || _isSyncErrors();
                // Writing when a failure was previously recorded lets a successful load pass
                // isSyncError = false, which removes the counter.
                if (_isFullSync | isSyncError | isLastSyncFailed)
                {
                    await _saveControlTokens(context, LocalProvider, _isFullSync, isSyncError).ConfigureAwait(false);
                }
                if (isSyncError)
                {
                    // Stops _updateAll from adding to the counter again after this load has
                    // already counted its failure.
                    _isLastSyncFailSaved = true;
                }
            }

            // Cleared after every load, whatever the outcome, so a full sync is only forced again
            // by the control tokens or by other code setting the flag.
            _isFullSync = false;
            return result;
        }

        private async Task<ClientResult> _updateAll(IClientLauncher launcher, IClientContext context)
        {
            if (_isSyncDisabled)
            {
                return ClientResult.Ok;
            }

            var result = await _UpdateCacheAll(launcher, context).ConfigureAwait(false);
            if (result.IsError && result.Error.ContainsSystemSyncException())
            {
                _isSyncDisabled = true;
            }

            // A failure is saved at most once between loads; a load that already recorded one
            // blocks a second increment here.
            if (!_isLastSyncFailSaved && LocalProvider != null && MasterProvider != null && !_isSyncDisabled)
            {
                if ((result.IsError && !result.IsCancelled) || _isSyncErrors())
                {
                    await _saveControlTokens(context, LocalProvider, false, true).ConfigureAwait(false);
                    _isLastSyncFailSaved = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs Initialise and then IsAvailable, stopping at and returning the first error; a null
        /// provider gives a plain error result.
        /// </summary>
        private async Task<ClientResult> _providerInitialise(IClientProvider provider, IProgressUpdater updater, EntitySourceType sourceType)
        {
            if (provider == null)
            {
                return new ClientResult(ClientResultType.Error);
            }

            var resultInitialise = await provider.Initialise(sourceType, updater).ConfigureAwait(false);
            if (resultInitialise.IsError)
            {
                return resultInitialise;
            }

            var resultIsAvailable = await provider.IsAvailable(updater).ConfigureAwait(false);
            if (resultIsAvailable.IsError)
            {
                return resultIsAvailable;
            }

            return ClientResult.Ok;
        }
    }
}
