/*
 * Connects the client's transfer and query requests to a LorreTra REST back end, using the base
 * service's Context calls together with per-entity converter and add, modify and delete delegates.
 * Actions drains a queue of client actions one at a time. Before each action it waits on the pause
 * delegate, checks cancellation and checks the login. It then sends the action through _Action,
 * routes the result to the handled or failed delegate, and counts errors along the way. Tags
 * returned by the server are carried forward to later actions on the same entity. Query fetches
 * one entity by ID or every entity of a type, turning each DTO into a ClientActionResult through
 * _ActionResult. Actions and Query catch their failures and report them in the returned result
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using LorreTra.ApiServices;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ApiServices.Services;
using LorreTra.ApiServices.Strategy;
using LorreTra.ApiServices.Entities;
using LorreTra.ClientModel;
using Dto = LorreTra.ApiServices.Dto;


namespace ELTENOR.WebClient
{
    /// <summary>
    /// Provides functionality to communicate with a backend LorreTra REST API web service.
    /// </summary>
    internal class WebClientLorreTraApiService : BaseLorreTraApiService
    {
        #region Constructors

        /// <summary>
        /// Passes null as the fourth base argument and fixes the create-ID strategy option to
        /// ApiCreateIdStrategies.Server.
        /// </summary>
        public WebClientLorreTraApiService(IApiState apiState, IApiClientFactory apiClientFactory, IApiRequestRunner apiRequestRunner) : base(apiState, apiClientFactory, apiRequestRunner, null, ApiCreateIdStrategies.Server) {}

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads (syncs) content from the data source according to an input descriptor, and then processes the loaded content instructions.
        /// </summary>
        /// <param name="updater">Optional progress updater.</param>
        /// <param name="input">Load descriptor.</param>
        /// <param name="cancel">Optional cancel.  </param>
        /// <returns>Task with the load result (never null).</returns>
        public Task<ClientSyncResult> Load(IProgressUpdater updater, ClientSyncInput input, ICancel cancel)
        {
            // Forwards unchanged to the base class's _Load.
            return _Load(updater, input, cancel);
        }

        /// <summary>
        /// Updates (replicates) content to the data source according to an input descriptor, and then processes the content instructions to keep the client in sync with post-update back-end content.
        /// </summary>
        /// <param name="updater">Optional progress updater.</param>
        /// <param name="input">Update descriptor.</param>
        /// <param name="cancel">Optional cancel.  </param>
        /// <returns>Task with the update result (never null).</returns>
        public Task<ClientSyncResult> Update(IProgressUpdater updater, ClientSyncInput input, ICancel cancel)
        {
            // Forwards unchanged to the base class's _Update.
            return _Update(updater, input, cancel);
        }

        /// <summary>
        /// Performs actions on the data source according to an input descriptor.
        /// </summary>
        /// <param name="updater">Optional progress updater.</param>
        /// <param name="input">Action descriptor.</param>
        /// <param name="clientCancel">Optional cancel.  </param>
        /// <returns>Task with the actions result (never null).</returns>
        public async Task<ClientTransferResult> Actions(IProgressUpdater updater, ClientTransferInput input, ICancel clientCancel)
        {
            // A null input counts as zero actions, so the check inside the try throws "Invalid
            // actions" and the catch reports it in output instead of a null dereference escaping.
            var count = input?.Count ?? 0;

            // Created before the try so the catch block can still return it with an error result.
            ClientTransferResult output = new ClientTransferResult(SourceType, input);

            // Counts server failures, failing local handlers and exceptions in the success path;
            // comparing it with count later decides which summary exception is thrown.
            int errorCount = 0;

            // Keeps only the most recent server error message; it becomes the inner exception of
            // the summary exception after the loop.
            Exception lastException = null;

            try
            {
                if (count == 0)
                {
                    throw new ApiTraceException("Invalid actions");
                }

                // An alive updater means some outer caller already owns the progress count, so
                // this method neither sets its own count nor writes the final "Performed" line.
                var isProgressExternal = (updater != null && updater.IsAlive);

                if (!isProgressExternal)
                {
                    if (count == 1)
                    {
                        updater?.Count(null, 1);
                    }
                    else
                    {
                        // Reserves count + 1 steps: one per action, plus one for the summary value
                        // written after the loop; the plural ternary always yields "s" here
                        // because count is above one.
                        updater?.Count($"Performing {count} action{(count == 1 ? "" : "s")}", count + 1, null, ProgressLogged.No);
                    }
                }

                // Checked after progress is set up, so a read-only connection is still reported
                // through the catch and the updater.
                if (IsReadOnly)
                {
                    throw new ApiTraceException("Read-only connection");
                }

                var delegates = input.Delegates;
                var processType = delegates?.Process ?? ClientProcessType.None;
                var preAction = delegates?.PreAction;
                var handled = delegates?.Handled;
                var failed = delegates?.Failed;
                var pause = delegates?.Pause;
                var cancel = delegates?.Cancel;
                var createIdProvider = ApiCreateIdStrategy;

                // The value from Start is handed to every per-action delegate and finally to Stop;
                // usings dispose in reverse order, so Stop runs before start itself is disposed,
                // even when an action throws.
                using (var start = delegates?.Start?.Invoke(clientCancel, count, createIdProvider.PreCreateCount(input), input.GetLoadDataCount(delegates.LoadDataFilter)))
                using (new DisposeAction(() => delegates?.Stop?.Invoke(clientCancel, start)))
                {
                    // IDs are queued on the create-ID strategy before the actions are pulled out
                    // of the input.
                    createIdProvider.QueueIds(input);

                    // Per-action progress text appears for Yes, or for Auto with more than one
                    // action; a single action under Auto gets null.
                    ClientTransferActionProgress actionProgress = (input.ShowProgress == ClientTransferShowProgress.Yes || (input.ShowProgress == ClientTransferShowProgress.Auto && count > 1)) ? new ClientTransferActionProgress(input, true) : null;

                    // Maps each entity ID to the latest tag returned for it in this batch, so
                    // chained actions send a current tag.
                    Dictionary<EntityId, Tag> tagSyncs = new Dictionary<EntityId, Tag>();

                    var actionsQueue = input.ExtractActions();

                    // One request context, carrying the retry flag and the caller's cancel, is
                    // shared by every action in the batch.
                    var requestContext = ApiRequestContext.FromValue(input.IsRetryEnabled, clientCancel);

                    while (actionsQueue.Count > 0)
                    {
                        // The pause is awaited before dequeuing, so the next action stays queued
                        // while paused.
                        if (pause != null)
                        {
                            await pause(clientCancel).ConfigureAwait(false);
                        }

                        var action = actionsQueue.Dequeue();

                        // Both the caller's cancel and the delegate-supplied cancel are checked
                        // before each action is sent.
                        clientCancel?.CheckCancel(nameof(Actions));
                        cancel?.CheckCancel(nameof(Actions));

                        preAction?.Invoke(clientCancel, action, start);

                        // The login is checked before every action, so a session that lapses
                        // mid-batch is dealt with before the next request.
                        await ApiState.Authentication.CheckLoginAsync(false, clientCancel).ConfigureAwait(false);

                        // For example, if two modify actions target the same athlete, the second
                        // one is sent with the tag that came back from the first.
                        if (_ChainsTag(action.Update) && action.Sync != null && tagSyncs.ContainsKey(action.EntityId))
                        {
                            action.Sync.Tag = tagSyncs.FindValue(action.EntityId);
                        }

                        // _Action catches its own exceptions and returns them as an error result,
                        // so this await does not throw for a failed request.
                        ClientResult<ClientActionResult> actionResult = await _Action(requestContext, action, input, delegates, clientCancel, updater, start).ConfigureAwait(false);

                        var result = actionResult.Value;
                        ClientResult<List<ClientActionResult>> extracts = null;
                        bool handledResult = false;

                        ClientResult localResult = null;

                        // Success path: the server accepted the action and returned a result.
                        if (!actionResult.IsError && result != null)
                        {
                            try
                            {
                                // For tests, embedded trials are moved out as separate Created
                                // results; an extraction failure does not fail the action and is
                                // only reported after the branch.
                                if (result.IsExtract)
                                {
                                    extracts = _ExtractEmbedded(result);
                                    if (extracts?.Value?.Any() == true)
                                    {
                                        result.EnsureEmbeddedActions().CopyRange(extracts.Value);
                                    }
                                }

                                // When the server returns no entity, the entity that was sent is
                                // kept so the delegates and output still see a value.
                                if (result.Value == null && action.Value != null)
                                {
                                    result.Value = action.Value;
                                }

                                // A handled delegate takes over recording the result, and
                                // handledResult stops the output.Add below from adding it a second
                                // time.
                                if (handled != null)
                                {
                                    handledResult = true;

                                    var progressTask = handled(clientCancel, action, result, output, start, processType);

                                    localResult = progressTask != null ? await progressTask.ConfigureAwait(false) : null;

                                    // A local failure counts as an error even though the server
                                    // call succeeded.
                                    if (localResult?.IsError == true)
                                    {
                                        errorCount++;
                                    }
                                }

                                // Only modified and updated results record their returned tag; later actions
                                // on the same entity in this batch pick it up before they are
                                // sent.
                                if (_ChainsTag(result.Update) && result.EntityId != null)
                                {
                                    tagSyncs[result.EntityId] = result.Tag;
                                }

                                // Progress shows the local error message when there is one;
                                // otherwise one step is logged, as a warning if the server
                                // returned one.
                                if (localResult?.IsError == true)
                                {
                                    updater?.ExceptionValue(result.GetProgressInfo(true, actionProgress) + (localResult.IsMessage ? " - " + localResult.Message : ""), localResult.Exception);
                                }
                                else
                                {
                                    updater?.Value(result.GetProgressInfo(true, actionProgress), 1, actionResult.IsWarning ? ProgressState.Warning : ProgressState.Custom, default(ProgressLogged));
                                }
                            }
                            catch (Exception exception)
                            {
                                // An exception here keeps any earlier local result for its message
                                // but creates one from the exception otherwise; the action then
                                // counts as failed.
                                if (localResult == null)
                                {
                                    localResult = new ClientResult(exception);
                                }

                                updater?.ExceptionValue(result.GetProgressInfo(true, actionProgress) + (localResult.IsMessage ? " - " + localResult.Message : ""), exception);

                                errorCount++;
                            }
                        }
                        else
                        {
                            // Failure path: the server call failed or returned no result value.
                            updater?.ExceptionValue("Failed to " + action.GetProgressInfo(true, actionProgress) + (actionResult.IsMessage ? " - " + actionResult.Message : ""), actionResult.Exception);

                            errorCount++;

                            var error = actionResult.Error;
                            if (error != null)
                            {
                                lastException = new ApiException(error.Message);
                                // Entity IDs rejected with HTTP 412 Precondition Failed are
                                // collected in the output so the caller can identify them.
                                if (error.IsServerResponse(HttpStatusCode.PreconditionFailed))
                                {
                                    output.AddPreconditionFailedId(action.EntityId);
                                }
                            }

                            // The failed delegate, when present, owns the result just as the
                            // handled delegate does in the success path.
                            handledResult = failed != null;

                            var progressTask = failed?.Invoke(clientCancel, action, result, output, start, processType);

                            localResult = progressTask != null ? await progressTask.ConfigureAwait(false) : null;
                        }

                        // Results that no delegate took are added directly to the output.
                        if (!handledResult && result != null)
                        {
                            output.Add(result);
                        }

                        // An extraction error is only logged to progress; the action itself stays
                        // successful.
                        if (extracts != null && extracts.IsError)
                        {
                            updater?.Update(extracts.Message, ProgressState.Error, ProgressLogged.Default);
                        }

                        // Unless dropped results are ignored, ThrowIfDropped on either result may
                        // throw, which leaves the loop and ends the whole batch through the outer
                        // catch.
                        if (!IsIgnoreDropped)
                        {
                            actionResult.ThrowIfDropped();
                            localResult?.ThrowIfDropped();
                        }
                    } //while

                    // A last cancel check, so a cancel raised during the final action is not
                    // reported as success.
                    clientCancel?.CheckCancel(nameof(Actions));
                    cancel?.CheckCancel(nameof(Actions));

                    // For example, with count 3: errorCount 3 throws "Failed to perform 3
                    // actions", while errorCount 1 throws "Failed to perform 1 action, 2
                    // successful".
                    if (errorCount == count)
                    {
                        throw new ApiException($"Failed to perform {errorCount} action{(errorCount == 1 ? "" : "s")}", lastException);
                    }

                    if (errorCount > 0)
                    {
                        throw new ApiException($"Failed to perform {errorCount} action{(errorCount == 1 ? "" : "s")}, {count - errorCount} successful", lastException);
                    }
                }

                // The summary line fills the extra step reserved above; it is skipped for single
                // actions and for externally owned progress.
                if (count != 1 && !isProgressExternal)
                {
                    updater?.Value($"Performed {count} actions", 1, ProgressState.Custom, ProgressLogged.No);
                }
                updater?.Sync();

                output.Result = new ClientResult(ClientResultType.Ok, $"Performed {count} action{(count == 1 ? "" : "s")}");

                return output;
            }
            catch (Exception exception)
            {
                // A lone failed action was already reported by its own progress line, so the
                // generic failure line is skipped only when count and errorCount are both 1.
                if (count != 1 || errorCount != 1)
                {
                    updater?.Exception("Web provider actions failed", exception);
                }

                output.Result = new ClientResult(exception);

                return output;
            }
        }

        /// <summary>
        /// Performs a query on the back end data source with the given query descriptor.
        /// </summary>
        /// <param name="updater">Optional progress updater.</param>
        /// <param name="input">Query descriptor.</param>
        /// <param name="requestContext">Optional request context.</param>
        /// <returns>Task with query result (never null).</returns>
        public async Task<ClientQueryResult> Query(IProgressUpdater updater, ClientQueryInput input, IApiRequestContext requestContext)
        {
            // Describes the query for progress and error messages; a null input falls back to
            // "query".
            string actionInfo = input?.GetInfo(ClientQueryInfoFlag.InputInfo) ?? "query";

            ClientQueryResult outputResult = new ClientQueryResult(SourceType, input);

            try
            {
                if (input == null)
                {
                    throw new ApiTraceException("Invalid query");
                }

                // Only single-ID and whole-type queries are handled; any other query type fails
                // through the catch.
                if (input.Query != ClientQueryType.EntityType && input.Query != ClientQueryType.EntityId)
                {
                    throw new ApiTraceException($"{input.Query.ToValueString()} not supported");
                }

                // An alive updater gets only a text update; otherwise this query owns a one-step
                // count.
                if (updater != null)
                {
                    if (updater.IsAlive)
                    {
                        updater.Update($"Performing {actionInfo}", null, ProgressLogged.No);
                    }
                    else
                    {
                        updater.Count($"Performing {actionInfo}", 1, null, ProgressLogged.No);
                    }
                }

                if (input.Query == ClientQueryType.EntityId)
                {
                    // Note the inversion: Embedded is set when embedded actions are not asked
                    // for.
                    var convFlags = (input.IsEmbeddedActions ? ConvEntityFlags.None : ConvEntityFlags.Embedded) | (input.IsLoadData ? ConvEntityFlags.Data : ConvEntityFlags.None);

                    // A missing entity ID becomes Guid.Empty and is still sent to the back end.
                    var id = input.EntityId?.Id ?? Guid.Empty;

                    switch (input.Entity)
                    {
                        case EntityType.Athlete:
                            outputResult.Tx = _QueryResult(await Context.GetAthlete(id, requestContext).ConfigureAwait(false), _convAthlete, null, convFlags);
                            break;
                        case EntityType.AttributeValue:
                            outputResult.Tx = _QueryResult(await Context.GetAttributeValue(id, requestContext).ConfigureAwait(false), _convAttributeValue, null, convFlags);
                            break;
                        case EntityType.AttributeType:
                            outputResult.Tx = _QueryResult(await Context.GetAttributeType(id, requestContext).ConfigureAwait(false), _convAttributeType, null, convFlags);
                            break;
                        case EntityType.Test:
                            // Embedded trials are extracted only for tests, and only when embedded
                            // actions were requested.
                            Func<Dto.Test, ConvEntityFlags, ClientJump, List<ClientActionResult>> convExtract = null;
                            if (input.IsEmbeddedActions)
                            {
                                convExtract = _extractTest;
                            }

                            outputResult.Tx = _QueryResult(await Context.GetTest(id, requestContext).ConfigureAwait(false), _convTest, convExtract, convFlags);
                            break;
                        case EntityType.Recording:
                            outputResult.Tx = _QueryResult(await Context.GetRecording(id, requestContext).ConfigureAwait(false), _convRecording, null, convFlags);
                            // The file is fetched only after the record itself was found; a failed
                            // download keeps the record but sets the error on both the query and
                            // transfer results.
                            if (input.IsLoadData && outputResult.Tx.Count > 0)
                            {
                                var recording = outputResult.Tx.FirstAction.Value as Recording;
                                if (recording == null)
                                {
                                    throw new ApiTraceException($"Invalid {ModelResources.EntityType.Recording.Lower}");
                                }

                                try
                                {
                                    recording.File = await Context.GetRecordingFile(id, requestContext).ConfigureAwait(false);
                                }
                                catch (Exception exception)
                                {
                                    outputResult.Result = outputResult.Tx.Result = new ClientResult(exception);
                                }
                            }
                            break;
                        case EntityType.AthleteMedia:
                            outputResult.Tx = _QueryResult(await Context.GetAthleteMedia(id, requestContext).ConfigureAwait(false), _convAthleteMedia, null, convFlags);
                            // Same pattern as recordings: the metadata is kept even if fetching
                            // the media content fails.
                            if (input.IsLoadData && outputResult.Tx.Count > 0)
                            {
                                var mediaObject = outputResult.Tx.FirstAction.Value as AthleteMedia;
                                if (mediaObject == null)
                                {
                                    throw new ApiTraceException($"Invalid {ModelResources.EntityType.AthleteMedia.Lower}");
                                }

                                try
                                {
                                    mediaObject.Content = await Context.GetAthleteMediaData(id, requestContext).ConfigureAwait(false);
                                }
                                catch (Exception exception)
                                {
                                    outputResult.Result = outputResult.Tx.Result = new ClientResult(exception);
                                }
                            }
                            break;    
                        default:
                            throw new ApiTraceException($"{input.Entity.ToValueString()} ID query not supported");
                    }
                }
                else if (input.Query == ClientQueryType.EntityType)
                {
                    // List queries never set the Data flag, and athlete media has no list case, so
                    // it falls to the default.
                    var convFlags = (input.IsEmbeddedActions ? ConvEntityFlags.None : ConvEntityFlags.Embedded);

                    switch (input.Entity)
                    {
                        case EntityType.Athlete:
                            outputResult.Tx = _QueryResults(await Context.GetAthletes(requestContext).ConfigureAwait(false), _convAthlete, null, convFlags);
                            break;
                        case EntityType.AttributeValue:
                            outputResult.Tx = _QueryResults(await Context.GetAttributeValues(requestContext).ConfigureAwait(false), _convAttributeValue, null, convFlags);
                            break;
                        case EntityType.AttributeType:
                            outputResult.Tx = _QueryResults(await Context.GetAttributeTypes(requestContext).ConfigureAwait(false), _convAttributeType, null, convFlags);
                            break;
                        case EntityType.Test:
                            outputResult.Tx = _QueryResults(await Context.GetTests(requestContext).ConfigureAwait(false), _convTest, null, convFlags);
                            break;
                        case EntityType.Recording:
                            outputResult.Tx = _QueryResults(await Context.GetRecordings(requestContext).ConfigureAwait(false), _convRecording, null, convFlags);
                            break;
                        default:
                            throw new ApiTraceException($"{input.Entity.ToValueString()} list query not supported");
                    }
                }

                // The progress state follows the query's result, so a failed file or content
                // download shows as that state rather than success.
                updater?.Value($"Performed {outputResult.GetInfo(ClientQueryInfoFlag.ResultInfo)}", 1, outputResult.Result.Result.ToProgressState(), ProgressLogged.Default);

                return outputResult;
            }
            catch (Exception exception)
            {
                updater?.Exception($"Web provider failed to perform {actionInfo}", exception);

                // Any failure, including unsupported query types, is returned in the result rather
                // than thrown.
                outputResult.Result = new ClientResult(exception);

                return outputResult;
            }
        }

        #endregion

        #region Private Methods

        // Modified and updated records return a new tag that later actions in a batch must carry
        // (001 reports a changed record as Updated).
        private static bool _ChainsTag(UpdateType update) => update.IsModified() || update == UpdateType.Updated;

        /// <summary>
        /// Sends one action through the generic per-entity handler, choosing its add, modify,
        /// delete and convert delegates from the entity type; the last flag is true for tests,
        /// recordings and athlete media. Any exception becomes an error result that rebuilds a
        /// ClientActionResult from the action's own ID, update type, value, sync, part and context,
        /// so the caller's failure path can still report it.
        /// </summary>
        private async Task<ClientResult<ClientActionResult>> _Action(IApiRequestContext requestContext, ClientActionInput action, ClientTransferInput input, ClientTransferInputDelegates delegates, ICancel cancel, IProgressUpdater updater, IDisposable start)
        {
            try
            {
                switch (action.Entity)
                {
                    case EntityType.Athlete:
                        return await _Action<Athlete, ClientAthlete, Dto.Athlete>(requestContext, action, input, delegates, updater, cancel, start, _addAthlete, _modAthlete, _delAthlete, _convAthlete, false).ConfigureAwait(false);
                    case EntityType.AttributeValue:
                        return await _Action<AttributeValue, AttributeValue, Dto.AttributeValue>(requestContext, action, input, delegates, updater, cancel, start, _addAttributeValue, _modAttributeValue, _delAttributeValue, _convAttributeValue, false).ConfigureAwait(false);
                    case EntityType.AttributeType:
                        return await _Action<AttributeType, AttributeType, Dto.AttributeType>(requestContext, action, input, delegates, updater, cancel, start, _addAttributeType, _modAttributeType, _delAttributeType, _convAttributeType, false).ConfigureAwait(false);
                    case EntityType.Test:
                        return await _Action<Jump, ClientJump, Dto.Test>(requestContext, action, input, delegates, updater, cancel, start, _addTest, _modTest, _delTest, _convTest, true).ConfigureAwait(false);
                    case EntityType.Recording:
                        return await _Action<Recording, Recording, Dto.Recording>(requestContext, action, input, delegates, updater, cancel, start, _addRecording, _modRecording, _delRecording, _convRecording, true).ConfigureAwait(false);
                    case EntityType.AthleteMedia:
                        return await _Action<AthleteMedia, AthleteMedia, Dto.AthleteMedia>(requestContext, action, input, delegates, updater, cancel, start, _addAthleteMedia, _modAthleteMedia, _delAthleteMedia, _convAthleteMedia, true).ConfigureAwait(false);
                    default:
                        throw new ApiTraceException($"{action.Entity.ToValueString()} action not supported");
                }
            }
            catch (Exception exception)
            {
                return new ClientResult<ClientActionResult>(exception, new ClientActionResult(action.EntityId, action.Update, action.Value, action.Sync, action.Part, new ClientResult(exception), action.Context));
            }
        }

        /// <summary>
        /// Rejects null and placeholder values; only tests have an extractor. Every failure is
        /// wrapped as an error result with an "Embedded extraction failed - " prefix instead of
        /// being thrown.
        /// </summary>
        private ClientResult<List<ClientActionResult>> _ExtractEmbedded(ClientActionResult action)
        {
            try
            {
                var o = action?.Value;
                if (o == null)
                {
                    throw new ApiTraceException("Null value");
                }

                if (o.IsPlaceholder)
                {
                    throw new ApiTraceException("Placeholder value");
                }

                List<ClientActionResult> extractResults;

                switch (action.Entity)
                {
                    case EntityType.Test:

                        extractResults = _ExtractEmbeddedTest(o as Jump, action);

                        break;
                    default:
                        throw new ApiTraceException($"{action.Entity.ToValueString()} unsupported");
                }

                return new ClientResult<List<ClientActionResult>>(extractResults, ClientResultType.Ok);
            }
            catch (Exception exception)
            {
                return new ClientResult<List<ClientActionResult>>(new ApiException("Embedded extraction failed - " + exception.Message, exception));
            }
        }

        /// <summary>
        /// Turns each trial that has an entity ID into a Created result that copies the parent's
        /// tag, dates, sync and context. Returns null when there are no trials, which the caller's
        /// null-conditional Any check treats as nothing to copy.
        /// </summary>
        private List<ClientActionResult> _ExtractEmbeddedTest(Jump jump, ClientActionResult action)
        {
            if (jump == null)
            {
                throw new ApiTraceException("Null " + ModelResources.EntityType.Test.Lower);
            }

            if (jump.Trials.Count == 0)
            {
                return null;
            }

            List<ClientActionResult> results = jump.Trials.Select(trial =>
            {
                if (trial?.EntityId == null)
                {
                    return null;
                }

                return new ClientActionResult(
                    trial.EntityId,
                    UpdateType.Created,
                    trial,
                    action.Tag,
                    action.ModifiedDate,
                    action.CreatedDate,
                    null,
                    action.Sync,
                    EntityParts.All,
                    false,
                    null,
                    action.Context
                );
            }).Where(result => result != null).ToList();

            // ToList above has already run the Select, so clearing the trials here cannot empty
            // the results; it keeps the trials from also staying embedded in the jump.
            jump.ClearTrials();
            return results;
        }

        /// <summary>
        /// Converts a DTO into a Sync result that takes its tag from the ETag and also carries the
        /// modified and created dates, the legacy ID and any extracted embedded actions; a null DTO
        /// gives null.
        /// </summary>
        private ClientActionResult _ActionResult<TRES, TDTO>(TDTO dto, Func<TDTO, ConvEntityFlags, TRES> conv, Func<TDTO, ConvEntityFlags, TRES, List<ClientActionResult>> extract, ConvEntityFlags flags) where TRES : class, IEntity where TDTO : class, Dto.IDto
        {
            if (dto == null)
            {
                return null;
            }

            var e = conv(dto, flags);
            var extracts = extract?.Invoke(dto, flags, e);
            var output = new ClientActionResult(e.EntityId, UpdateType.Sync, e, Tag.FromString(dto?.ETag), dto?.LastModified, dto?.Created, EntityId.FromValue(e.Entity, dto?.LegacyId), null, EntityPart.Members, true);
            if (extracts != null)
            {
                output.EnsureEmbeddedActions().AddRange(extracts);
            }

            return output;
        }

        /// <summary>
        /// A null DTO yields an empty transfer result, so Query's Count check skips loading file or
        /// media data.
        /// </summary>
        private ClientTransferResult _QueryResult<TRES, TDTO>(TDTO dto, Func<TDTO, ConvEntityFlags, TRES> conv, Func<TDTO, ConvEntityFlags, TRES, List<ClientActionResult>> extract, ConvEntityFlags flags) where TRES : class, IEntity where TDTO : class, Dto.IDto
        {
            var output = new ClientTransferResult(SourceType);
            if (dto != null)
            {
                output.Add((ClientActionResult)_ActionResult<TRES, TDTO>(dto, conv, extract, flags));
            }
            return output;
        }

        /// <summary>
        /// Null DTOs in the list are skipped, so the result holds one entry per non-null DTO.
        /// </summary>
        private ClientTransferResult _QueryResults<TRES, TDTO>(IEnumerable<TDTO> dtos, Func<TDTO, ConvEntityFlags, TRES> conv, Func<TDTO, ConvEntityFlags, TRES, List<ClientActionResult>> extract, ConvEntityFlags flags) where TRES : class, IEntity where TDTO : class, Dto.IDto
        {
            var output = new ClientTransferResult(SourceType);
            foreach (var dto in dtos.Where(dto => dto != null))
            {
                output.Add((ClientActionResult)_ActionResult<TRES, TDTO>(dto, conv, extract, flags));
            }
            return output;
        }

        #endregion
    }

}
