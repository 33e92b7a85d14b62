/*
 * Runs three kinds of internal client work: executing one client request under a cancel context,
 * applying one attribute add/remove set to many records, and merging athlete records into a single
 * destination athlete. Both launch methods follow the same shape. They open a reset launcher, an
 * operation log scope, a launch updater and a progress sequence, then take the bulk action mutex
 * inside a bulk-operation scope and report progress per item. Any exception becomes a failed
 * ClientResult instead of being rethrown, and both finish by reporting that result and calling
 * _ManualUpdateLaunchBegin. Merging calls _taskMergeAthletes once per source; it moves recordings
 * and tests to the destination through _launchModifyEntity and then deletes the source.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Core;
using ELTENOR.ImportExport;
using Serilog;
#region USING

using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using ELTENOR.Sample;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
#endregion

namespace ELTENOR.Client;

public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged,
    IClientPermission, IClientAccess, IClientRegister, IDisposable
{
    #region API IMPLEMENTATION

    /// <summary>
    /// Executes a single request with the context as its cancel source and a snapshot of the
    /// progress updater. A null request, a null result or a thrown error are all caught, logged on
    /// the updater, stored as the last error and returned as a ClientResult holding the exception,
    /// so callers never see an exception from here.
    /// </summary>
    private async Task<ClientResult<TResult>> _taskExecClientRequest<TResult>(IClientContext context,
        IProgressUpdater providerUpdater, IClientRequest<TResult> request)
        where TResult : class
    {
        // Computed before the try so the catch block can still name the request when it is null.
        String requestInfo = request?.Info ?? "<NULL Request>";
        using var launcher = CreateLauncher($"_taskExecClientRequest ({requestInfo})");

        // A null updater provider leaves the updater null, which is why every later use of it is
        // null-conditional.
        using var updater = providerUpdater?.Snapshot(0);

        try
        {
            if (request == null)
                throw new ClientException("Invalid request");

            // Cancel source and updater must be attached before ExecuteAsync so the request can
            // observe cancellation and report progress while running.
            request.Cancel = (ICancel)context;
            request.Updater = updater;

            // Cancellation is checked again after the request returns, so a cancel raised during
            // execution goes down the catch path instead of returning the result.
            var result = await request.ExecuteAsync().ConfigureAwait(false);

            ((ICancel)context).CheckCancel("_taskExecClientRequest");

            if (result == null)
                throw new ClientException("Invalid output");

            return result;
        }
        catch (Exception e)
        {
            updater?.Exception($"Failed to execute '{requestInfo}' client request", e);

            // The composite message joins the exception's messages with " - " into one last-error
            // line.
            _setLastError($"{requestInfo} request error - {e.CompositeMessage(" - ")}");

            return new ClientResult<TResult>(e);
        }
    }

    #endregion

    #region INTERNAL IMPLEMENTATION - Modify Attributes

    /// <summary>
    /// Applies the same change to every source record: removes attributes whose value id is in
    /// removeValueIds, then adds those built from addValueIds that the record lacks, and saves each
    /// record with the Internal flag. Because removal runs first, an id in both sets ends up
    /// present.
    /// </summary>
    private async Task<ClientResult> _launchModifyAttributes(IEnumerable<EntityId> sourceIds,
        IEnumerable<EntityId> addValueIds, IEnumerable<EntityId> removeValueIds,
        IProgressBarUpdate progress, ICancel cancel)
    {
        // The launcher description lists each id collection, or a marker when that collection is
        // null or empty.
        using var _launcher = CreateLauncherReset("_launchModifyAttributes ("
            + (sourceIds == null ? "<NULL SOURCES>" : !sourceIds.Any() ? "<EMPTY SOURCES>" : String.Join(", ", sourceIds)) + ", "
            + (addValueIds == null ? "<NULL ADD>" : !addValueIds.Any() ? "<EMPTY ADD>" : String.Join(", ", addValueIds)) + ", "
            + (removeValueIds == null ? "<NULL REMOVE>" : !removeValueIds.Any() ? "<EMPTY REMOVE>" : String.Join(", ", removeValueIds)) + ")");

        using var operation = OperationLog.StartFinish("ClientModifyAttributes");
        using var launch = new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.User, false);
        using var sequence = new ClientSequence(this, progress, ClientProgressType.User, "Attributes");
        using var outer = new ClientUpdater(sequence, 0);

        // The whole operation runs inside this bulk scope, including result reporting and the
        // final launch update.
        using (BulkOperation(false))
        {
            var count = sourceIds?.Count() ?? 0;

            // The entity type is used only for message wording. Mixed types or any null id switch
            // it to EntityType.None. A null collection also gives None, while an empty one keeps
            // default(EntityType).
            var entity = sourceIds?.Where(id => id != null).FirstOrDefault()?.Entity ?? default(EntityType);
            if (!(sourceIds?.All(id => (id != null) && (id.Entity == entity)) ?? false))
                entity = EntityType.None;

            String attributesStr = ModelResources.PluralEntityType
                .GetAttributeValue(entity.ToRelevantAttributeScope()).Lower;

            ClientResult result = null;
            try
            {
                // The context is attached before taking the bulk action mutex; a failed lock
                // throws into the catch below.
                _launcher.Context = GetCreateContext();

                (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();

                // The launch updater counts one step for the whole operation, and the final
                // launch.Value call reports it.
                launch.Count($"Modifying {attributesStr} for {count} {ModelResources.CheckPluralEntityType(count).GetRecord(entity).Lower}", 1);

                // Validation runs after the launch step is counted, so invalid input is still
                // reported through the normal result path.
                if (sourceIds == null)
                    throw new ClientTraceException("Null sources");

                if (count == 0)
                    throw new ClientTraceException("No sources specified");

                // Every id is checked for null before any record is touched, so a null id fails
                // the batch with nothing modified.
                sourceIds.ForEach(sourceId =>
                {
                    if (sourceId == null)
                        throw new ClientTraceException("Null source");
                });

                // Duplicate ids are dropped and ids for which CreateAttribute returns null are
                // skipped.
                var addList = addValueIds?.Distinct().Select(id => CreateAttribute(id.Id)).Where(a => a != null)
                    .ToList();
                // An empty list is turned into null so later code only has to test for null.
                if ((addList != null) && (addList.Count == 0))
                    addList = null;

                var removeSet = removeValueIds?.ToHash();
                if ((removeSet != null) && (removeSet.Count == 0))
                    removeSet = null;

                // At least one of the add or remove sets must be non-empty.
                if ((addList == null) && (removeSet == null))
                    throw new ClientTraceException("No " + attributesStr + " to modify");

                outer.Count($"Modifying {attributesStr} for {count} {ModelResources.CheckPluralEntityType(count).GetRecord(entity).Lower}", count);
                var index = 0;

                // Records are processed in order, and a failure stops the loop; records already
                // saved are not revisited here.
                foreach (var sourceId in sourceIds)
                {
                    outer.Update($"Modifying {attributesStr} for {EnumUtils.ToValueString(entity, "")} {++index} of {count}");

                    // A record that is not visible through GetVisibleEntity fails the whole
                    // operation.
                    var source = GetVisibleEntity(sourceId);
                    if (source == null)
                        throw new ClientException("Source record does not exist");
                    
                    outer.Update($"Modifying {attributesStr} for {EnumUtils.ToValueString(entity, "")} {index} of {count} - {source.InfoName}");

                    // Cancellation is checked per record, before that record is changed.
                    cancel?.CheckCancel("_launchModifyAttributes");
                    var attributes = (source as IAttributesEntity)?.AttributeList;
                    if (attributes == null)
                        throw new ClientException("Source record does not contain " + attributesStr);

                    // Example: a record holds values {A,B}, add is {B,C} and remove is {A}.
                    // Removal leaves {B}, and since B is already present only C is added, giving
                    // {B,C}.
                    if (removeSet != null)
                        attributes.RemoveWhere(a => removeSet.Contains(a.ValueEntityId));
                    if (addList != null)
                    {
                        // A new Attribute is built for each record from CopyRecord of the type and
                        // value, so records do not share attribute instances.
                        var currentSet = attributes.Select(a => a?.ValueEntityId).Where(id => id != null).ToHash();
                        attributes.AddRange(addList.Where(a => !currentSet.Contains(a.ValueEntityId))
                            .Select(a => new ELTENOR.Model.Attribute(a.Type.CopyRecord(EntityParts.Core),
                                a.Value.CopyRecord(EntityParts.Core))));
                    }

                    (await _launchModifyEntity(source, EntityParts.All, null, LaunchFlag.Internal).ConfigureAwait(false))?.ThrowIfError();

                    outer.Success($"Modified {attributesStr} for {EnumUtils.ToValueString(entity, "")} {index} of {count} - {source.InfoName}");
                }

                result = new ClientResult(ClientResultType.Ok,
                    $"Modified {attributesStr} for {count} {ModelResources.CheckPluralEntityType(count).GetRecord(entity).Lower}");
            }
            catch (Exception e)
            {
                outer.Exception($"Failed to modify {attributesStr} for {ModelResources.CheckPluralEntityType(count).GetRecord(entity).Lower}", e);

                result = new ClientResult(e);
            }

            // Ensures a non-null result for the reporting below.
            if (result == null)
                result = new ClientResult("Unknown result");
            
            // The final launch step carries the result message, with the result type mapped to a
            // progress state.
            launch.Value(result.Message, 1, result.Result.ToProgressState(ProgressState.Done));

            // Runs on both success and failure.
            _ManualUpdateLaunchBegin();

            return result;
        }
    }

    #endregion

    #region INTERNAL IMPLEMENTATION - Merge Records

    /// <summary>
    /// Merges each source athlete into the destination athlete in full mode (no id filters), so
    /// each source ends up deleted. Each source is validated inside the loop. For sources [A, B,
    /// dest], A and B are merged before "Same source and destination" is thrown.
    /// </summary>
    private async Task<ClientResult> _launchMergeRecords(EntityId destId, IEnumerable<EntityId> sourceIds,
        IProgressBarUpdate progress, ICancel cancel)
    {

        using var _launcher = CreateLauncherReset(CreateInfo(nameof(_launchMergeRecords), "("
            , (sourceIds == null ? NullSources : !sourceIds.Any() ? EmptySources : String.Join(InfoSeparator, sourceIds)) + InfoSeparator
            , (destId == null ? NullDest : destId.ToString()), ")"));

        using var operation = OperationLog.StartFinish($"Client{_launchMergeRecordsOp}");
        using var launch = new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.User, false);
        using var sequence = new ClientSequence(this, progress, ClientProgressType.User, "Merge");
        using var outer = new ClientUpdater(sequence, 0);
        
        ClientResult result = null;
        try
        {
            _launcher.Context = GetCreateContext();
            var context = _launcher.Context;

            // Unlike the attribute method, the bulk scope sits inside the try, and result
            // reporting happens after the scope ends.
            using (BulkOperation(false))
            {
                (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();

                if (destId == null)
                    throw new ClientTraceException("Null destination");

                // Only athlete ids are accepted, for both the destination and every source.
                if (destId.Entity != EntityType.Athlete)
                    throw new ClientTraceException("Invalid destination");

                if (sourceIds == null)
                    throw new ClientTraceException("Null sources");

                var count = sourceIds.Count();
                if (count == 0)
                    throw new ClientTraceException("No sources specified");

                outer.Count($"Merging {count} {ModelResources.CheckPluralEntityType(count).Record.Lower} for {ModelResources.EntityType.Athlete.Lower} {destId}", count);
                var index = 0;
                
                foreach (var sourceId in sourceIds)
                {
                    if (sourceId == null)
                        throw new ClientTraceException("Null source");

                    if (sourceId.Entity != EntityType.Athlete)
                        throw new ClientTraceException("Invalid source");

                    if (sourceId == destId)
                        throw new ClientTraceException("Same source and destination");

                    outer.Update($"From {++index} of {count} - {ModelResources.EntityType.Athlete.Lower} {sourceId} --> {ModelResources.EntityType.Athlete.Lower} {destId} with {count} {ModelResources.CheckPluralEntityType(count).Record.Lower}");

                    // Passes the outer updater so the merge reports through a snapshot nested in
                    // this sequence.
                    await _taskMergeAthletes(destId, sourceId, cancel, outer, ClientService.LaunchFlag.Internal).ConfigureAwait(false);

                    outer.Success($"Successful {index} of {count} - {ModelResources.EntityType.Athlete.Lower} {sourceId} --> {ModelResources.EntityType.Athlete.Lower} {destId}");
                }

                result = new ClientResult(ClientResultType.Ok,
                    $"Successfully merged {count} {ModelResources.CheckPluralEntityType(count).Record.Lower} for {ModelResources.EntityType.Athlete.Lower} {destId}");
            }
        }
        catch (Exception e)
        {
            outer.Exception($"Failed to merge {ModelResources.PluralEntityType.Record.Lower} for {ModelResources.EntityType.Athlete.Lower} {destId}", e);
            result = new ClientResult(e);
        }

        if (result == null)
            result = new ClientResult("Unknown result");
            
        launch.Value(result.Message, 1, result.Result.ToProgressState(ProgressState.Done));

        _ManualUpdateLaunchBegin();

        return result;
    }

    /// <summary>
    /// Throws on failure rather than returning a result. Without id filters it merges attributes
    /// into the destination, appends a note, saves it, loads the source's tests and recordings,
    /// moves them all, and deletes the source. With either filter it only moves the selected items;
    /// a null filter for one kind moves all items of that kind.
    /// </summary>
    private async Task _taskMergeAthletes(EntityId destId, EntityId sourceId, ICancel cancel,
        IProgressUpdater preUpdater, LaunchFlag flags, HashSet<EntityId> recordingIds = null,
        HashSet<EntityId> testIds = null)
    {
        using var taskLauncher = CreateLauncher($"_taskMergeAthletes ({sourceId?.ToString() ?? "<NULL SOURCE>"} --> {destId?.ToString() ?? "<NULL DEST>"})");
        // The snapshot is sized by _taskMergeAthletesUpdaterCount. The Skip calls below stand in
        // for steps that partial mode leaves out, keeping the step count unchanged.
        using var updater = preUpdater?.Snapshot(_taskMergeAthletesUpdaterCount);

        // These checks repeat the caller's, so the method enforces its own preconditions.
        if (destId == null)
            throw new ClientTraceException("Null destination");

        if (destId.Entity != EntityType.Athlete)
            throw new ClientTraceException("Invalid destination");

        if (sourceId == null)
            throw new ClientTraceException("Null source");

        if (sourceId.Entity != EntityType.Athlete)
            throw new ClientTraceException("Invalid source");

        if (sourceId == destId)
            throw new ClientTraceException("Same source and destination");

        cancel?.CheckCancel("_taskMergeAthletes");

        // Full mode applies only when neither filter is supplied.
        var updateAthlete = (recordingIds == null) && (testIds == null);

        var dest = GetAthlete(destId.Id);
        if (dest == null)
            throw new ClientException($"Destination {ModelResources.EntityType.Athlete.Lower} does not exist");

        var source = GetAthlete(sourceId.Id);
        if (source == null)
            throw new ClientException($"Source {ModelResources.EntityType.Athlete.Lower} does not exist");

        if (updateAthlete)
        {
            updater?.Update(
                $"Merging from {ModelResources.EntityType.Athlete.Lower} {source.InfoName} into {ModelResources.EntityType.Athlete.Lower} {dest.InfoName}");
            dest.Attributes.MergeAttributes(source.Attributes, true);
            // The note records the source name and the local time of the merge.
            dest.AppendNote($"Merged from {source.InfoName} on {DateTime.Now.ToCompactString()}");
            (await _launchModifyEntity(dest, EntityParts.All, null, flags).ConfigureAwait(false))?.ThrowIfError();
            updater?.Information(
                $"Merged from {ModelResources.EntityType.Athlete.Lower} {source.InfoName} into {ModelResources.EntityType.Athlete.Lower} {dest.InfoName}");

            cancel?.CheckCancel("_taskMergeAthletes");
            // Only full mode loads here; partial mode works on whatever recordings and tests are
            // already present.
            updater?.Update($"Loading {ModelResources.PluralEntityType.Test.Lower} and {ModelResources.PluralEntityType.Recording.Lower} for {ModelResources.EntityType.Athlete.Lower} {source.InfoName}");
            (await _TestLoadAsync(new List<EntityId> { sourceId }, false).ConfigureAwait(false))?.ThrowIfError();
            updater?.Information($"Loaded {ModelResources.PluralEntityType.Test.Lower} and {ModelResources.PluralEntityType.Recording.Lower} for {ModelResources.EntityType.Athlete.Lower} {source.InfoName}");

            cancel?.CheckCancel("_taskMergeAthletes");
        }
        else
        {
            updater?.Skip(2);
        }

        var sourceRecordings = GetRecordingsByAthleteId(sourceId.Id);
        if (recordingIds != null)
            sourceRecordings = sourceRecordings.Where(r => recordingIds.Contains(r.EntityId)).ToList();
        var recordingCount = sourceRecordings.Count;
        var sourceTestIds = GetTestsByAthleteId(sourceId.Id).Select(j => j.EntityId).ToList();
        if (testIds != null)
            sourceTestIds = sourceTestIds.Where(j => testIds.Contains(j)).ToList();
        var testCount = sourceTestIds.Count;
        // The total is recordings plus tests; for example, 3 recordings and 2 tests give 5.
        updater?.Count(null, recordingCount + testCount);

        // One link to the destination is reused for every moved item.
        var destLink = EntityLink<Athlete>.FromId(destId);

        updater?.Update($"Changing ownership of {recordingCount} {ModelResources.CheckPluralEntityType(recordingCount).Recording.Lower} from {ModelResources.EntityType.Athlete.Lower} {source.InfoName} to {dest.InfoName}");
        foreach (var recording in sourceRecordings)
        {
            updater?.Update($"Changing ownership of {ModelResources.EntityType.Recording.Lower} - {recording.InfoName}");

            cancel?.CheckCancel("_taskMergeAthletes");
            recording.Athlete = destLink;
            (await _launchModifyEntity(recording, EntityParts.All, null, flags).ConfigureAwait(false))?.ThrowIfError();

            updater?.Information($"Changed ownership of {ModelResources.EntityType.Recording.Lower} - {recording.InfoName}");
        }
        updater?.Information($"Changed ownership of {recordingCount} {ModelResources.CheckPluralEntityType(recordingCount).Recording.Lower} from {ModelResources.EntityType.Athlete.Lower} {source.InfoName} to {dest.InfoName}");

        var sourceTests = GetTestsByIds(sourceTestIds.Select(j => j.Id));
        // If any listed test id does not resolve, this throws before any test is changed, although
        // recordings have already been moved.
        if (sourceTests.Count != testCount)
            throw new ClientTraceException($"{ModelResources.EntityType.Test.Capital} count mismatch");

        updater?.Update($"Changing ownership of {testCount} {ModelResources.CheckPluralEntityType(testCount).Test.Lower} from {ModelResources.EntityType.Athlete.Lower} {source.InfoName} to {dest.InfoName}");
        foreach (var sourceTest in sourceTests)
        {
            updater?.Update($"Changing ownership of {ModelResources.EntityType.Test.Lower} - {sourceTest.InfoName}");

            cancel?.CheckCancel("_taskMergeAthletes");
            sourceTest.Athlete = destLink;
            (await _launchModifyEntity(sourceTest, EntityParts.All, null, flags).ConfigureAwait(false))?.ThrowIfError();

            updater?.Information($"Changed ownership of {ModelResources.EntityType.Test.Lower} - {sourceTest.InfoName}");
        }
        updater?.Information($"Changed ownership of {testCount} {ModelResources.CheckPluralEntityType(testCount).Test.Lower} from {ModelResources.EntityType.Athlete.Lower} {source.InfoName} to {dest.InfoName}");

        // The source athlete is deleted only in full mode, and only after all of its items have
        // been moved.
        if (updateAthlete)
        {
            updater?.Update($"Deleting {ModelResources.EntityType.Athlete.Lower} {source.InfoName}");
            (await _launchDeleteEntity(source, null, flags).ConfigureAwait(false))?.ThrowIfError();
            updater?.Information($"Deleted {ModelResources.EntityType.Athlete.Lower} {source.InfoName}");
        }
        else
        {
            updater?.Skip(1);
        }
    }

    #endregion
}
