/*
 * Turns unhide requests, modify pokes and typed-in text commands into client actions, builds them
 * into transfer inputs against the locked cache, sends them through the live provider and then
 * folds the results back into the cache. _launchUnhideEntity and _launchPokeChildren wrap single
 * entities as actions for _launchAction. _launchAction takes the bulk and action mutexes and hands
 * over to _taskAction, which builds the input with _buildInput, runs it through _outerActions,
 * updates the cache and picks out the result that matches the request. _launchRunCommand follows
 * the same lock, execute and update-cache path, but first parses multi-line command text with
 * _decodeCommand into one batch. Two further methods ask the main provider for a software update
 * or the client identity, and fall back to a static request when no online connection is offered.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using LorreTra.ClientModel.Requests;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using ELTENOR.Sample;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    using ClientResult = LorreTra.ClientModel.ClientResult;

    public partial class ClientService : BaseService,
        IClientService,
        IClientControl,
        IClientStatus,
        INotifyPropertyChanged,
        IClientPermission,
        IClientAccess,
        IClientRegister,
        IDisposable
    {
        #region Tasks - Private - Data

        /// <summary>
        /// Wraps the entity as an Unhidden action on its members, using the sync found for its
        /// source, and runs it through _launchAction with the given progress and flags.
        /// </summary>
        private async Task<LorreTra.ClientModel.ClientResult<IEntity>> _launchUnhideEntity(IEntity entity, IProgressBarUpdate progress, LaunchFlag flags)
        {
            // The service's current ShowAttributes are pushed onto the entity before the action is
            // built from it.
            entity?.SetShowAttributes(ShowAttributes);

            if (ClientTrace.IsTraceControl)
            {   // Double log, but rare event [non-fatal]
                Trace.TraceVerbose(
                    $"_launchUnhideEntity ({entity.GetInfo(EntityInfoFlag.Type)})");
            }

            var sync = _findSourceSync(entity);
            // The entity is both the key, through its EntityId, and the payload;
            // EntityPart.Members limits the unhide to its members.
            var action = new ClientActionInput(entity.EntityId, UpdateType.Unhidden, entity, sync, EntityPart.Members);
            var result = await _launchAction(action, progress, flags).ConfigureAwait(false);
            // result.Value is the ClientActionResult and is null on failure; its Value is the
            // returned entity, which Derived places into a result built from the launch result.
            return result.Derived(result.Value?.Value);
        }

        /// <summary>
        /// Stimulate children pokes, for entities that are being unhidden or updated without unhide.
        /// </summary>
        private async Task _launchPokeChildren(EntityId entityId, bool useUnhide, HashSet<EntityId> seen = null)
        {
            // A null id ends the recursion at once, so nothing is poked.
            if (entityId == null)
            {   // NTD: No id
                return;
            }

            if (ClientTrace.IsTraceControl)
            {
                Trace.TraceVerbose($"_launchUnhidePokeChildren ({entityId})");
            }

            // The top-level call starts a fresh visited set, and recursive calls share it, so each
            // child is poked at most once across the whole tree even when several parents reach
            // it.
            if (seen == null)
            {
                seen = new HashSet<EntityId>();
            }

            // Child ids in dependency-order
            var childIds = FindCachedChildActionIds(entityId, (a) 
                             => !a.Entity.IsEmbedded() && !seen.Contains(a.EntityId) && !_cache.IsHidden(a.EntityId))
                           .OrderBy((id) => id.Entity.DependencyOrder())
                           .ToList();

            // Children come from the cache, skipping embedded ones, ones already seen and hidden
            // ones, and are sorted by DependencyOrder; when none are left, this branch ends.
            if (childIds.Count == 0)
            {   // NTD: Nothing to do
                return;
            }

            // Pokes must be done in the same order.
            foreach (var childId in childIds)
            {   // Assign early to avoid duplicates - parent has been included in the unhiding
                // The child is marked before its poke is awaited and before any grandchild
                // recursion, so a later sibling's subtree cannot pick it up again.
                seen.Add(childId);

                // A child id that no longer resolves to an entity is not poked, but its subtree is
                // still walked in the loop below.
                var child = GetEntity(childId, RegisterType.No);
                if (child != null)
                {
                    // useUnhide selects an unhide of the child; otherwise the child gets a members
                    // modify. Both run as Internal launches with no progress bar, so there is no
                    // reset launcher, no updater and no manual update per poke. Results are
                    // ignored, so a failed child does not stop its siblings.
                    if (useUnhide)
                    {
                        await _launchUnhideEntity(child, null, LaunchFlag.Internal).ConfigureAwait(false);
                    }
                    else
                    {
                        await _launchModifyEntity(child, EntityPart.Members, null, LaunchFlag.Internal).ConfigureAwait(false);
                    }
                }
            }

            // Check grandchildren
            foreach (var childId in childIds)
            {
                // All siblings are poked before any of their descendants, and then each child's
                // subtree is walked in the same dependency order.
                await _launchPokeChildren(childId, useUnhide, seen).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs one action as a launch and returns errors as a failed result, never as a thrown
        /// exception. Internal uses a plain launcher with no updater and no manual-update
        /// follow-up. Locked skips taking the bulk and action mutexes. Permission skips the
        /// permission check.
        /// </summary>
        private async Task<LorreTra.ClientModel.ClientResult<ClientActionResult>> _launchAction(ClientActionInput action, IProgressBarUpdate progress, LaunchFlag flags)
        {
            // The live provider is read once, so the whole launch uses the same instance; a null
            // provider is reported as an error inside the try block.
            var provider = LiveProvider;
            var internalLaunch = flags.HasFlag(LaunchFlag.Internal);
            
            // Must call on UI thread - no concurrent actions
            using (var _launcher = internalLaunch ? CreateLauncher("_launchAction") : CreateLauncherReset("_launchAction"))
            using (OperationLog.StartFinish($"Client{action.Update}{action.Entity}{(internalLaunch ? "Internal" : "")}"))
            using (new ClientProgressRegister(this, ClientProgressType.Operation, progress))
            using (var launch = internalLaunch ? null : new ClientUpdater(LaunchSequence))
            {
                // actioned is true only while the result from _taskAction is being checked. If
                // ThrowIfError throws at that point, _taskAction has already reported the failure
                // through its snapshot of launch, so the catch block does not report it a second
                // time.
                bool actioned = false;
                IClientContext context = null;
                try
                {
                    if (provider == null)
                    {
                        throw new ClientException("Invalid provider");
                    }

                    // One at a time
                    context = _launcher.Context = GetCreateContext();
                    // The bulk mutex is taken first and the action mutex second, the same order as
                    // in _launchRunCommand; failing to get either one becomes an exception.
                    if (!flags.HasFlag(LaunchFlag.Locked))
                    {
                        (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();

                        (await _launcher.LockMutex(_actionMutex).ConfigureAwait(false)).ThrowIfError();
                    }

                    // The Permission flag is inverted into checkPermission, so
                    // LaunchFlag.Permission sends the action without _CheckActionPermission. For
                    // internal launches launch is null, which makes _taskAction create its own
                    // dropped-server updater and record errors through _setLastError.
                    var result = await _taskAction(_launcher, context, provider, launch, null, action,
                                              ClientProcessType.Update,
                                              !flags.HasFlag(LaunchFlag.Permission));
                    actioned = true;
                    result.ThrowIfError();
                    actioned = false;

                    // A manual update is started only for external launches, and only when no bulk
                    // operation is running.
                    if (!internalLaunch &&
                        !IsBulkOperationActive())
                    {
                        _ManualUpdateLaunchBegin();
                    }

                    return result;
                }
                catch (Exception e)
                {
                    // If the error came from the checked result, it was already reported; every
                    // other failure, such as a missing provider or a failed lock, is reported
                    // here.
                    if (!actioned)
                    {
                        launch?.Exception("Failed to execute action", e);
                    }

                    // The last error is set for every failure, internal launches included.
                    _setLastError("Action error - " + e.CompositeMessage(), false, false, false);

                    // The dropped-server check needs the updater, so internal launches skip it;
                    // context can still be null when the failure happened before it was created.
                    if (launch != null)
                    {   // Check dropped server
                        _checkDropped(context, e, launch);
                    }

                    // The exception is wrapped in a failed result instead of being rethrown.
                    return new ClientResult<ClientActionResult>(e);
                }
            }
        }

        /// <summary>
        /// Execute action, with provider, updater.
        /// Continue back up the line
        /// </summary>
        private async Task<LorreTra.ClientModel.ClientResult<ClientActionResult>> _taskAction(
            IClientLauncher launcher,
            IClientContext context,
            IClientProvider provider,
            IProgressUpdater parentLaunch,
            IProgressUpdater providerUpdater,
            ClientActionInput action, ClientProcessType process, bool checkPermission)
        {
            // A snapshot of the parent updater receives progress and messages. With no parent, a
            // separate ClientUpdater is created and passed to _outerActions for dropped-server
            // handling. The provider updater is likewise a snapshot when one is passed in, and
            // otherwise a fresh one is made for the provider.
            using (CreateLauncher($"_taskAction ({process}, {action?.ToString() ?? "<NULL Action>"})"))
            using (var launch = parentLaunch?.Snapshot())
            using (var droppedUpdater = (parentLaunch == null) ? new ClientUpdater(LaunchSequence) : null)
            using (var updater = providerUpdater?.Snapshot() ?? CreateProviderUpdater(provider))
            {
                // info names what is being executed in messages: it starts out generic, becomes
                // the input's description once built and the result's description on success.
                string info = "action";
                try
                {
                    if (provider == null)
                    {
                        throw new ClientException("Invalid provider");
                    }

                    // _buildInput returns an empty input for a null action, and an empty input is
                    // treated as an error.
                    var input = _buildInput(action, process, checkPermission);
                    if (input == null ||
                        input.Count == 0)
                    {
                        throw new ClientException("Invalid input");
                    }

                    info = input.ToString();
                    launch?.Count("Executing " + info, 1);

                    // droppedUpdater and the flag that follows it are set only when there is no
                    // parent launch.
                    var result = await _outerActions(context, input, provider, null, 
                                                     updater,
                                                     false, 
                                                     "Executing actions", "Executed actions", "Failed to execute actions",
                                                     droppedUpdater, (parentLaunch == null), "action").ConfigureAwait(false);
                    // The cache is updated from whatever the transfer returned before the overall
                    // result is checked, so partial results are still applied when it reports an
                    // error.
                    _UpdateCache(result, updater, process);
                    result.Result.ThrowIfError();

                    // The result for the requested action is found with MatchInput; the first
                    // match is used, and no match is an error.
                    var actionResult = result.Actions.Where(a => a.MatchInput(action)).FirstOrDefault();
                    if (actionResult == null)
                    {
                        throw new ClientException("Unmatched result");
                    }

                    info = result.GetInfo(false, ClientTransferInfoFlag.AllBase);
                    launch?.Success("Successfully executed " + info, 1);

                    return new LorreTra.ClientModel.ClientResult<ClientActionResult>(actionResult, ClientResultType.Ok);
                }
                catch (Exception e)
                {
                    launch?.Exception("Failed to execute " + info, e);
                    // Without a parent updater no caller reports the failure, so it is stored as
                    // the last error here.
                    if (launch == null)
                    {
                        _setLastError("Action error - " + e.CompositeMessage(), false, false, false);
                    }

                    return new LorreTra.ClientModel.ClientResult<ClientActionResult>(e);
                }
            }
        }

        /// <summary>
        /// Builds a transfer input for one action while holding the cache lock, so the cache cannot
        /// change between the permission check and AddInput. The input returns data only for Update
        /// processes, allows retries, sends local results to _LocalAction and _LocalFailed, and
        /// shows no progress. A null action gives an empty input.
        /// </summary>
        private ClientTransferInput _buildInput(ClientActionInput action, ClientProcessType process, bool checkPermission,
                                                IBlipMutex blipMutex = null)
        {
            // Protect the cache - avoid version changes
            using (_cacheLocker.Lock())
            {
                if (_cache == null)
                {
                    throw new ClientException("Invalid cache");
                }

                var sourceType = _cache.Access.SourceType;
                var input = new ClientTransferInput(sourceType)
                {
                    IsReturnData = (process == ClientProcessType.Update),
                    IsRetryEnabled = true,
                    Delegates = new ClientTransferInputDelegates(process)
                    {
                        Handled = _LocalAction,
                        Failed = _LocalFailed
                    },
                    ShowProgress = ClientTransferShowProgress.No // Locals should be fast - no return sync update
                };

                if (action != null)
                {   // Single action
                    // Passing false for checkPermission bypasses _CheckActionPermission; when the
                    // check runs, a refusal throws with the action's description.
                    if (checkPermission)
                    {   
                        if (!_CheckActionPermission(action))
                        {
                            throw new ClientException("Insufficient permission to " + action.GetValueInfo(" - "));
                        }
                    }

                    input.AddInput(_cache, action);
                }
                return input;
            }
        }

        /// <summary>
        /// Executes a block of text commands as one batch. It always takes both mutexes and uses a
        /// reset launcher and a logging updater, and, like _launchAction, it returns failures as
        /// results instead of throwing.
        /// </summary>
        private async Task<ClientResult> _launchRunCommand(string cmd, IProgressBarUpdate progress = null)
        {
            var provider = LiveProvider;

            // Must call on UI thread - no concurrent actions
            using (var _launcher = CreateLauncherReset("_launchRunCommand"))
            using (OperationLog.StartFinish("ClientCommand"))
            using (new ClientProgressRegister(this, ClientProgressType.Operation, progress))
            using (var launch = new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.Update, true))
            using (var updater = CreateProviderUpdater(provider))
            {
                string info = "commands";
                IClientContext context = null;
                try
                {
                    if (provider == null)
                    {
                        throw new ClientException("Invalid provider");
                    }

                    // One at a time
                    context = _launcher.Context = GetCreateContext();
                    (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();

                    (await _launcher.LockMutex(_actionMutex).ConfigureAwait(false)).ThrowIfError();

                    // Decoding happens only after both mutexes are held. Undecodable lines are
                    // skipped, so text with no usable line ends here as Invalid input.
                    var input = _decodeCommand(cmd);

                    if (input == null ||
                        input.Count == 0)
                    {
                        throw new ClientException("Invalid input");
                    }

                    info = input.GetInfo(true, ClientTransferInfoFlag.AllBase, " - ", true, "command");
                    launch.Count("Executing " + info, 1);

                    var result = await _outerActions(context, input, provider, null, 
                                                     updater,
                                                     false, "Executing commands", "Executed commands", "Failed to execute commands",
                                                     null, false, "command").ConfigureAwait(false);
                    // As in _taskAction, the cache takes the result before its error is checked.
                    _UpdateCache(result, updater, ClientProcessType.Update);
                    result.Result.ThrowIfError();

                    info = result.GetInfo(false, ClientTransferInfoFlag.AllBase, " - ", true, "command");
                    launch.Success("Successfully executed " + info, 1);
                    // Unlike _launchAction, a successful command always starts a manual update,
                    // whether or not a bulk operation is active.
                    _ManualUpdateLaunchBegin();
                    return result.Result;
                }
                catch (Exception e)
                {
                    // A failure goes to the logging updater, then to the last error, and then to
                    // the dropped-server check.
                    launch.Exception("Failed to execute " + info, e);
                    _setLastError("Command error - " + e.CompositeMessage(), false, false, false);

                    // Check dropped server
                    _checkDropped(context, e, launch);

                    return new ClientResult(e);
                }
            }
        }

        /// <summary>
        /// Parses command text into one batch while holding the cache lock. Each line holds a verb,
        /// an entity noun and a name or value, optionally followed by more values. Lines that are
        /// too short, use unknown words or name unknown entities are skipped without error, but a
        /// refused permission throws and drops the whole batch.
        /// </summary>
        private ClientTransferInput _decodeCommand(string cmd, IBlipMutex blipMutex = null)
        {
            using (_cacheLocker.Lock())
            {
                if (_cache == null)
                {
                    throw new ClientException("Invalid cache");
                }

                var sourceType = _cache.Access.SourceType;
                var batch = new ClientTransferInput(sourceType)
                {
                    IsReturnData = true,
                    IsRetryEnabled = true,
                    Delegates = new ClientTransferInputDelegates(ClientProcessType.Update)
                    {
                        Handled = _LocalAction,
                        Failed = _LocalFailed
                    },
                    ShowProgress = ClientTransferShowProgress.No // Locals - no return sync update
                };
                // Example: "m a Smith Jones" finds the athlete named Smith and sets its combined
                // name to Jones, and "c av Colour Red" creates the value Red under the attribute
                // type named Colour.
                foreach (var clsCmd in cmd.SplitClean("\r\n"))
                {
                    var split = clsCmd.SplitClean(" \t");
                    // At least three tokens are needed: the verb, the entity noun and the name or
                    // value.
                    if (split.Length < 3)
                    {
                        continue;
                    }

                    var cmdAction = split[0];
                    var cmdEntity = split[1];
                    var value = split[2];

                    // Basic decode
                    var updateType = (cmdAction.EQNoCase("a") || cmdAction.EQNoCase("c") ||
                                      cmdAction.EQNoCase("add") || cmdAction.EQNoCase("create")) ? UpdateType.Created :
                                     (cmdAction.EQNoCase("m") || cmdAction.EQNoCase("mod") ||
                                      cmdAction.EQNoCase("modify")) ? UpdateType.Modified :
                                     (cmdAction.EQNoCase("d") || cmdAction.EQNoCase("r") || cmdAction.EQNoCase("del") ||
                                      cmdAction.EQNoCase("delete") || cmdAction.EQNoCase("remove")) ? UpdateType.Removed : UpdateType.None;
                    // Verbs are matched in any case: a, c, add and create create; m, mod and
                    // modify modify; d, r, del, delete and remove remove. Any other verb skips the
                    // line.
                    if (updateType == UpdateType.None)
                    {
                        continue;
                    }

                    // Nouns: a or athlete, aa or athleteattribute (an athlete plus an attribute
                    // value), at, attribute or attributetype, av or attributevalue, and avo or
                    // attributevalueowner (an attribute value whose type is changed).
                    var entityType = (cmdEntity.EQNoCase("a") || cmdEntity.EQNoCase("athlete")) ? EntityType.Athlete :
                                     (cmdEntity.EQNoCase("aa") || cmdEntity.EQNoCase("athleteattribute")) ? EntityType.Athlete :
                                     (cmdEntity.EQNoCase("at") || cmdEntity.EQNoCase("attribute") ||
                                      cmdEntity.EQNoCase("attributetype")) ? EntityType.AttributeType :
                                     (cmdEntity.EQNoCase("av") || cmdEntity.EQNoCase("attributevalue") ||
                                      cmdEntity.EQNoCase("avo") || cmdEntity.EQNoCase("attributevalueowner")) ? EntityType.AttributeValue : EntityType.None;

                    if (entityType == EntityType.None)
                    {
                        continue;
                    }

                    // aa and avo map onto Athlete and AttributeValue above, so these flags keep
                    // the difference for the special handling below.
                    var isAddAthleteAttribute = (cmdEntity.EQNoCase("aa") || cmdEntity.EQNoCase("athleteattribute"));
                    var isAvo = (cmdEntity.EQNoCase("avo") || cmdEntity.EQNoCase("attributevalueowner"));

                    IEntity entity = null;
                    EntityId entityId = null;
                    ISync sync;

                    // Only plain creates build a fresh entity; a create with aa or avo goes down
                    // the existing-entity path, because both work on an entity that already
                    // exists.
                    if ((updateType == UpdateType.Created) &&
                        !isAddAthleteAttribute &&
                        !isAvo)
                    {
                        // New item
                        switch (entityType)
                        {
                            case EntityType.Athlete:
                                // New entities carry Guid.Empty as their id, and entityId stays
                                // null for them.
                                var athlete = new Athlete(Guid.Empty) { ShowAttributes = ShowAttributes };
                                athlete.SetCombinedName(value, false);
                                entity = athlete;
                                break;
                            case EntityType.AttributeType:
                                entity = new AttributeType(Guid.Empty, AttributeScope.Athlete, value, true);
                                break;
                            case EntityType.AttributeValue:
                                // Creating a value needs a fourth token: split[2] names the
                                // attribute type and split[3] is the new value.
                                if (split.Length < 4)
                                {
                                    continue;
                                }

                                var type = _findAttributeTypeByName(value);
                                if (type == null)
                                {
                                    continue;
                                }

                                entity = new AttributeValue(Guid.Empty, type, split[3]);
                                break;
                            default:
                                continue;
                        }

                        // New entities get a Creating sync built with no source.
                        sync = Sync.Build(SyncType.Creating, null);
                    }
                    else
                    {
                        // valueIndex is the position of the replacement value: 3 for athletes and
                        // types, right after the name, and 4 for attribute values, whose lookup
                        // uses both the type name and the value name.
                        int valueIndex = 3;

                        // Existing item
                        switch (entityType)
                        {
                            case EntityType.Athlete:
                                // A name that matches nothing leaves entity null, and the line is
                                // skipped below.
                                entity = _findAthleteByName(value)?.CopyEntity(EntityParts.All);
                                break;
                            case EntityType.AttributeType:
                                entity = _findAttributeTypeByName(value)?.CopyEntity(EntityParts.All);
                                break;
                            case EntityType.AttributeValue:
                                if (split.Length < 4)
                                {
                                    continue;
                                }

                                var type = _findAttributeTypeByName(value);
                                if (type == null)
                                {
                                    continue;
                                }

                                entity = _findAttributeValueByName(type.Id, split[3])?.CopyEntity(EntityParts.All);
                                valueIndex = 4;
                                break;
                            default:
                                continue;
                        }

                        if (entity == null)
                        {
                            continue;
                        }

                        entityId = entity?.EntityId;
                        if (entityId == null)
                        {
                            continue;
                        }

                        // Only entities that already have an action in the cache can be changed;
                        // that cached action also supplies the sync further down.
                        var existing = _cache.GetAction(entityId);
                        if (existing == null)
                        {   // Unknown entity
                            continue;
                        }

                        // Example of aa: "a aa Smith Gold" finds athlete Smith, then the attribute
                        // value named Gold and its type, adds that attribute to a copy of the
                        // athlete and sends the athlete as Modified. With "d aa Smith Gold" the
                        // value is removed instead, and a removal count of zero skips the line.
                        if (isAddAthleteAttribute)
                        {   // Two step modify - i.e. add type 'Int' & value
                            if (entityType == EntityType.Athlete)
                            {   // Create - swap forward
                                if (split.Length <= valueIndex)
                                {   // No type
                                    continue;
                                }

                                var attributeValueName = split[valueIndex];
                                var attributeValue = _findAttributeValueByName(attributeValueName);
                                if (attributeValue == null)
                                {   // Unknown value - new type
                                    continue;
                                }

                                // The value's type must be returned by GetVisibleRecord; if it is
                                // not, the line is skipped.
                                var copyAttribute = _cache?.GetVisibleRecord<AttributeType>(EntityType.AttributeType, attributeValue.TypeId);
                                if (copyAttribute == null)
                                {   // Unknown type
                                    continue;
                                }

                                Athlete updateAthlete;
                                entity = updateAthlete = (entity as Athlete).CopyRecord(EntityParts.All);
                                if (updateType == UpdateType.Removed)
                                {   // Remove Value instead - i.e. may remain as cached value
                                    if (updateAthlete.RemoveAttributeValue(attributeValue.Id) == 0)
                                    {   // No match
                                        continue;
                                    }
                                }
                                else
                                {
                                    updateAthlete.Attributes.Add(
                                        new Model.Attribute(copyAttribute.CopyRecord(EntityParts.All),
                                        attributeValue.CopyRecord(EntityParts.All)));
                                }

                                // Switch to modify - i.e. the athlete is changed
                                updateType = UpdateType.Modified;
                            }
                        }
                        else if (isAvo)
                        {
                            // Example of avo: "m avo Colour Red Shade" finds the value Red under
                            // type Colour, looks up type Shade within the scope of Red's current
                            // type, and rebuilds Red with the same id and name under Shade.
                            if (entityType == EntityType.AttributeValue)
                            {   // Scope swap forward
                                if (split.Length <= valueIndex)
                                {   // No type
                                    continue;
                                }

                                var typeName = split[valueIndex];
                                var value2 = entity as AttributeValue;
                                if (value2 == null)
                                {   // Unknown value
                                    continue;
                                }

                                var newType = _findAttributeTypeByName(value2.TypeScope, typeName);
                                if (newType == null)
                                {   // Unknown value - new type
                                    continue;
                                }

                                entity = new AttributeValue(entityId.Id, newType.Id, value2.Name);
                            }
                        }
                        else if (updateType == UpdateType.Removed)
                        {
                        }
                        else
                        {   // Standard update - i.e. just modified different entity type
                            // Plain modify: the token at valueIndex is the new name or value. An
                            // athlete copy gets its combined name reset, a type is rebuilt with
                            // the same id, scope and ShowInOverview, and a value keeps its id and
                            // type.
                            if (split.Length <= valueIndex)
                            {   // No type
                                continue;
                            }

                            var updateValue = split[valueIndex];
                            switch (entityType)
                            {
                                case EntityType.Athlete:
                                    entity = (entity as Athlete).CopyRecord(EntityParts.All);
                                    (entity as Athlete).SetCombinedName(updateValue, false);
                                    break;
                                case EntityType.AttributeType:
                                    entity = new AttributeType(entityId.Id,
                                                               (entity as AttributeType).Scope,
                                                               updateValue,
                                                               (entity as AttributeType).ShowInOverview);
                                    break;
                                case EntityType.AttributeValue:
                                    entity = new AttributeValue(entityId.Id, (entity as AttributeValue).TypeId, updateValue);
                                    break;
                            }
                        }

                        // For existing entities the sync comes from the cached action, for this
                        // source type and the new entity.
                        sync = existing.SourceSync(sourceType, false, entity);
                    }

                    // A null entity or sync at this point skips the line rather than failing the
                    // batch.
                    if (entity == null ||
                        sync == null)
                    {   // NTD: Invalid
                        continue;
                    }

                    if ((entityId != null) ||  // Not new - assume authenticity verified
                        (updateType == UpdateType.Created))
                    {   // Add - might be clone - i.e. linked existing with same id
                        // Every decoded action is permission-checked here with no bypass; one
                        // refusal throws out of the loop, so no batch is returned.
                        var action = new ClientActionInput(entityId, updateType, entity, sync, EntityParts.All);
                        if (!_CheckActionPermission(action))
                        {
                            throw new ClientException("Insufficient permission to " + action.GetValueInfo(" - "));
                        }

                        // Accepted actions are added to the batch in line order.
                        batch.AddInput(_cache, action);
                    }
                }
                // The batch is empty when no line decoded, and the caller treats that as invalid
                // input.
                return batch;
            }
        }

        #endregion
        #region Tasks - Application Access

        /// <summary>
        /// The main updater lives only as long as the awaited request.
        /// </summary>
        internal async Task<SoftwareUpdate> GetSoftwareUpdateAsync(string appId)
        {
            // The updater is disposed once the request task has completed.
            using (var mainUpdater = CreateMainUpdater())
            {
                return await _getSoftwareUpdateAsync(GetCreateContext(), appId, MainProvider?.GetOnline(), mainUpdater).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same pattern as the software update check, this time for the client identity.
        /// </summary>
        internal async Task<IClientIdentity> GetClientIdentityAsync()
        {
            using (var mainUpdater = CreateMainUpdater())
            {
                return await _getClientIdentityAsync(GetCreateContext(), MainProvider?.GetOnline(), mainUpdater).ConfigureAwait(false);
            }
        }

        private async Task<SoftwareUpdate> _getSoftwareUpdateAsync(IClientContext context, string appId, IClientOnline mainOnline, IProgressUpdater mainUpdater)
        {
            // With no online connection, from a null provider or a null from GetOnline, the
            // request falls back to a static request holding a newly constructed SoftwareUpdate.
            var request = mainOnline?.CreateSoftwareUpdateRequest(appId) ?? new StaticClientRequest<SoftwareUpdate>(new SoftwareUpdate());
            var result = await _taskExecClientRequest(context, mainUpdater, request).ConfigureAwait(false);
            // Errors are only logged; the caller still gets result.Value, whatever the failed
            // result holds.
            if (result.IsError)
            {
                _log.Error(result.Error, "Update check for {AppId} failed", appId);
            }

            return result.Value;
        }

        private async Task<IClientIdentity> _getClientIdentityAsync(IClientContext context, IClientOnline mainOnline, IProgressUpdater mainUpdater)
        {
            // The fallback here holds default(IClientIdentity), which is null.
            var request = mainOnline?.CreateClientIdentityRequest() ??
                new StaticClientRequest<IClientIdentity>(default(IClientIdentity));
            var result = await _taskExecClientRequest(context, mainUpdater, request).ConfigureAwait(false);
            // As with the update check, a failure is logged and not thrown.
            if (result.IsError)
            {
                _log.Error(result.Error, "Client identity failed");
            }

            return result.Value;
        }
        #endregion
    }
}
