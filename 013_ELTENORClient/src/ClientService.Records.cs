/*
 * Runs bulk record operations for the user: saving groups of a recording with its tests, and
 * deleting or unhiding records one by one. Each launch builds a launcher with a description, an
 * operation log entry, an action-log updater and a progress sequence. Inside a bulk operation it
 * takes the Action bulk mutex before doing any work. Per-record work goes through
 * _launchCreateEntity, _launchModifyEntity, _launchDeleteEntity or _launchUnhideEntity with
 * LaunchFlag.Internal. Each launch ends by writing its outcome to the launch log and calling
 * _ManualUpdateLaunchBegin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    // The record operations that ClientService.9 launches (SaveJumps, DeleteRecords, UnhideRecords),
    // written in the pattern of _launchModifyAttributes and _launchMergeRecords.
    public partial class ClientService
    {
        /// <summary>
        /// Saves each group's recording and its tests (creating records that are not yet stored,
        /// modifying those that are) and exports the recording when an exporter is given. A failed
        /// group does not stop the others.
        /// </summary>
        private async Task<ClientSaveJumpResult> _launchSaveJumps(ClientSaveJumpInput input, IProgressBarUpdate progress)
        {
            // A null input or null group list becomes an empty list. input is read only inside the
            // loop, which an empty list skips.
            var groups = input?.Groups ?? new List<ClientSaveJumpGroup>();
            // The launch description lists each group's GroupRef, for example _launchSaveJumps(g1,
            // g2).
            using var _launcher = CreateLauncherReset(CreateInfo(nameof(_launchSaveJumps), "(", String.Join(InfoSeparator, groups.Select(g => g.GroupRef)), ")"));
            using var operation = OperationLog.StartFinish("ClientSaveJumps");
            // launch writes a single step to the action log. outer reports per-group progress
            // through a sequence built on the caller's progress bar.
            using var launch = new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.User, false);
            using var sequence = new ClientSequence(this, progress, ClientProgressType.User, "Save");
            using var outer = new ClientUpdater(sequence, 0);

            var groupResults = new List<ClientSaveJumpGroupResult>();
            int groupFailed = 0, recordingsSaved = 0, recordingsFailed = 0, jumpsSaved = 0, jumpsFailed = 0, trialsSaved = 0, exported = 0, exportsFailed = 0;
            using (BulkOperation(false))
            {
                try
                {
                    // The context and the bulk mutex are taken before any group is saved.
                    // ThrowIfError turns a failed lock into an exception, which the catch below
                    // treats as a failure of the whole save.
                    _launcher.Context = GetCreateContext();
                    (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();

                    // The launch log counts one step for the whole save, while outer counts one
                    // step per group.
                    launch.Count($"Saving tests for {groups.Count} group{(groups.Count == 1 ? "" : "s")}", 1);
                    outer.Count($"Saving tests for {groups.Count} group{(groups.Count == 1 ? "" : "s")}", groups.Count);

                    foreach (var group in groups)
                    {
                        // Groups are saved one after another. _taskSaveJumpGroup returns its
                        // failures as results rather than throwing them, so one failed group does
                        // not stop the others.
                        var result = await _taskSaveJumpGroup(group, input.Exporter, outer).ConfigureAwait(false);
                        groupResults.Add(result);
                        if (result.IsError) groupFailed++;
                        // A group without a recording adds to no recording tally;
                        // _taskSaveJumpGroup reports it as an error.
                        if (group.Recording != null)
                        {
                            if (result.RecordingSaved) recordingsSaved++;
                            else recordingsFailed++;
                        }
                        jumpsSaved += result.JumpsSaved;
                        jumpsFailed += result.JumpsFailed;
                        trialsSaved += result.TrialsSaved;
                        // Export tallies only cover groups whose recording was saved, because no
                        // export is attempted for the others.
                        if (input.Exporter != null && result.RecordingSaved)
                        {
                            if (result.RecordingExported) exported++;
                            else exportsFailed++;
                        }
                    }
                }
                catch (Exception e)
                {
                    // This is reached mainly when getting the context or the mutex fails. One
                    // extra error result then stands for the whole save.
                    outer.Exception("Failed to save tests", e);
                    groupResults.Add(new ClientSaveJumpGroupResult(null, null, null, Guid.Empty, e.Message, e.CompositeMessage(" - "), ClientResultType.Error, false, 0, 0, 0, false));
                    groupFailed++;
                }
            }

            // Worked example: with 3 groups and 1 failed, type is Warning and title is Some Tests
            // Not Saved. With no failed group but one failed export, type is Warning while title
            // stays Tests Saved. With every group failed, both type and title show failure. With
            // no groups, the result is Success.
            var type = groupFailed == 0 && exportsFailed == 0 ? "Success" : groupFailed < groupResults.Count ? "Warning" : "Error";
            var title = groupFailed == 0 ? "Tests Saved" : groupFailed < groupResults.Count ? "Some Tests Not Saved" : "Save Failed";
            // Failed tests and failed recordings are added together. For example, 4 tests and 1
            // recording saved, with 1 test and 1 recording failed, gives "Saved 4 tests and 1
            // recording, 2 failed".
            var msg = $"Saved {jumpsSaved} test{(jumpsSaved == 1 ? "" : "s")} and {recordingsSaved} recording{(recordingsSaved == 1 ? "" : "s")}"
                + (jumpsFailed + recordingsFailed > 0 ? $", {jumpsFailed + recordingsFailed} failed" : "");
            // Each group's detail text is preferred over its short message, blank texts are
            // dropped, and each group takes one line.
            var fullmsg = string.Join(Environment.NewLine, groupResults.Select(r => r.FullMessage ?? r.Message).Where(m => !m.IsEmptyOrWhiteSpace()));
            var saveResult = new ClientSaveJumpResult(type, title, msg, fullmsg, groupResults, groupFailed,
                recordingsSaved, recordingsFailed, jumpsSaved, jumpsFailed, trialsSaved, exported, exportsFailed);

            launch.Value(saveResult.Message, 1, saveResult.Result.ToProgressState(ProgressState.Done));
            // This runs after the bulk operation has been left, for success and failure alike.
            _ManualUpdateLaunchBegin();
            return saveResult;
        }

        /// <summary>
        /// Saves one group in order: the recording first, then each test linked to the saved
        /// recording, then the optional export. A failure of a single test or of the export is
        /// added to details and does not stop the group. A missing recording, or a failed recording
        /// save, ends the group through the outer catch.
        /// </summary>
        private async Task<ClientSaveJumpGroupResult> _taskSaveJumpGroup(ClientSaveJumpGroup group, ELTENOR.ImportExport.IRecordingExporter exporter, IProgressUpdater outer)
        {
            bool recordingSaved = false, recordingExported = false;
            int jumpsSaved = 0, jumpsFailed = 0, trialsSaved = 0;
            Recording savedRecording = null;
            var savedJumps = new List<Jump>();
            var details = new List<string>();
            try
            {
                var recording = group.Recording ?? throw new ClientTraceException("No recording to save");
                outer.Update($"Saving recording for {group.AthleteName}");
                // When GetVisibleEntity finds nothing for the id, the record is created; otherwise
                // it is modified.
                var recordingResult = GetVisibleEntity(recording.EntityId) == null
                    ? await _launchCreateEntity(recording, EntityParts.All, null, LaunchFlag.Internal).ConfigureAwait(false)
                    : await _launchModifyEntity(recording, EntityParts.All, null, LaunchFlag.Internal).ConfigureAwait(false);
                recordingResult.ThrowIfError();
                // The stored record is used when the launch returns one, with the given object as
                // fallback. The test links and the export both rely on this value.
                savedRecording = recordingResult.Value as Recording ?? recording;
                recordingSaved = true;

                // Tests refer to the saved recording's EntityId rather than to the caller's
                // object.
                var recordingLink = EntityLink<Recording>.FromId(savedRecording.EntityId);
                foreach (var jump in group.Jumps)
                {
                    try
                    {
                        // The link is set on the caller's Jump object itself, so it stays set even
                        // if this test's save then fails.
                        jump.Recording = recordingLink;
                        var jumpResult = GetVisibleEntity(jump.EntityId) == null
                            ? await _launchCreateEntity(jump, EntityParts.All, null, LaunchFlag.Internal).ConfigureAwait(false)
                            : await _launchModifyEntity(jump, EntityParts.All, null, LaunchFlag.Internal).ConfigureAwait(false);
                        jumpResult.ThrowIfError();
                        var savedJump = jumpResult.Value as Jump ?? jump;
                        savedJumps.Add(savedJump);
                        jumpsSaved++;
                        // Trials are counted from the stored test when one is returned.
                        trialsSaved += savedJump.Trials.Count;
                    }
                    catch (Exception e)
                    {
                        jumpsFailed++;
                        details.Add($"Failed to save test {jump.InfoName} - {e.Message}");
                    }
                }

                if (exporter != null)
                {
                    try
                    {
                        // Only the tests that saved are exported. A null return from the exporter
                        // counts as not exported and adds no detail line; the caller counts it as
                        // a failed export.
                        recordingExported = exporter.AutoExportRecording(savedRecording, savedJumps, group.AthleteId, group.AthleteName, group.CurrentZero, group.Weight) != null;
                    }
                    catch (Exception e)
                    {
                        details.Add($"Failed to export recording - {e.Message}");
                    }
                }

                var msg = $"Saved {jumpsSaved} test{(jumpsSaved == 1 ? "" : "s")} for {group.AthleteName}" + (jumpsFailed > 0 ? $" ({jumpsFailed} failed)" : "");
                // The summary is put first so the joined details begin with it.
                details.Insert(0, msg);
                // The type is Ok when no test failed, Warning when some tests saved and some
                // failed, and Error when none saved. A group with no tests is Ok. A failed export
                // does not change the type.
                var resultType = jumpsFailed == 0 ? ClientResultType.Ok : jumpsSaved > 0 ? ClientResultType.Warning : ClientResultType.Error;
                if (resultType == ClientResultType.Ok) outer.Success(msg);
                else if (resultType == ClientResultType.Warning) outer.Warning(msg);
                else outer.Error(msg);
                return new ClientSaveJumpGroupResult(group.GroupRef, savedRecording, savedJumps, group.AthleteId, msg, string.Join(Environment.NewLine, details), resultType,
                    recordingSaved, jumpsSaved, jumpsFailed, trialsSaved, recordingExported);
            }
            catch (Exception e)
            {
                // Tests not counted as saved are reported as failed. When the recording itself
                // fails, no test was saved, so a group with 5 tests reports 5 failed.
                var msg = $"Failed to save tests for {group.AthleteName} - {e.Message}";
                outer.Exception($"Failed to save tests for {group.AthleteName}", e);
                details.Insert(0, msg);
                return new ClientSaveJumpGroupResult(group.GroupRef, savedRecording, savedJumps, group.AthleteId, msg, string.Join(Environment.NewLine, details), ClientResultType.Error,
                    recordingSaved, jumpsSaved, group.Jumps.Count - jumpsSaved, trialsSaved, recordingExported);
            }
        }

        /// <summary>
        /// Deletes (or, in hide mode, hides) each record in turn; a failure stops the loop and the
        /// records already deleted stay deleted.
        /// </summary>
        private Task<ClientResult> _launchDeleteRecords(IEnumerable<EntityId> ids, IProgressBarUpdate progress, ICancel cancel)
        {
            // ThrowIfError turns a failed delete into an exception, so _launchRecords stops at
            // that record.
            return _launchRecords(nameof(_launchDeleteRecords), "Delete", "Deleting", "Deleted", "delete", ids, progress, cancel,
                async entity => (await _launchDeleteEntity(entity, null, LaunchFlag.Internal).ConfigureAwait(false)).ThrowIfError());
        }

        /// <summary>
        /// Unhides each hidden record in turn.
        /// </summary>
        private Task<ClientResult> _launchUnhideRecords(IEnumerable<EntityId> ids, IProgressBarUpdate progress, ICancel cancel)
        {
            // As with delete, a failed unhide throws and ends the loop at that record.
            return _launchRecords(nameof(_launchUnhideRecords), "Unhide", "Unhiding", "Unhid", "unhide", ids, progress, cancel,
                async entity => (await _launchUnhideEntity(entity, null, LaunchFlag.Internal).ConfigureAwait(false)).ThrowIfError());
        }

        /// <summary>
        /// Shared loop for delete and unhide. op names the operation log entry and the sequence;
        /// doing and done word the progress lines; verb words the error messages; action does the
        /// work for one entity. Any exception, including a cancel, ends the loop and becomes the
        /// single error result, while records already handled stay handled.
        /// </summary>
        private async Task<ClientResult> _launchRecords(string name, string op, string doing, string done, string verb, IEnumerable<EntityId> ids,
            IProgressBarUpdate progress, ICancel cancel, Func<IEntity, Task> action)
        {
            // Null and empty id lists are shown with marker strings; otherwise the ids are listed.
            using var _launcher = CreateLauncherReset(CreateInfo(name, "(", (ids == null ? NullSources : !ids.Any() ? EmptySources : String.Join(InfoSeparator, ids)), ")"));
            using var operation = OperationLog.StartFinish($"Client{op}Records");
            using var launch = new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.User, false);
            using var sequence = new ClientSequence(this, progress, ClientProgressType.User, op);
            using var outer = new ClientUpdater(sequence, 0);

            // A null list counts as 0 here. It is rejected only after the launch log step is
            // opened, so the log still records the attempt.
            var count = ids?.Count() ?? 0;
            ClientResult result;
            using (BulkOperation(false))
            {
                try
                {
                    _launcher.Context = GetCreateContext();
                    (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();

                    launch.Count($"{doing} {count} {ModelResources.CheckPluralEntityType(count).Record.Lower}", 1);
                    if (ids == null)
                        throw new ClientTraceException("Null records");
                    if (count == 0)
                        throw new ClientTraceException("No records specified");

                    outer.Count($"{doing} {count} {ModelResources.CheckPluralEntityType(count).Record.Lower}", count);
                    var index = 0;
                    foreach (var id in ids)
                    {
                        // Cancel is checked only before each record, so a cancel takes effect
                        // between records.
                        cancel?.CheckCancel(name);
                        if (id == null)
                            throw new ClientTraceException("Null record");
                        // A missing record fails the launch with a ClientException. Null lists and
                        // null ids throw ClientTraceException, which is logged with a stack trace.
                        var entity = GetEntity(id, RegisterType.No) ?? throw new ClientException($"Cannot {verb} a record that does not exist");
                        // index is incremented here, so the messages run from "1 of count" to
                        // "count of count".
                        outer.Update($"{doing} {++index} of {count} - {entity.InfoName}");
                        await action(entity).ConfigureAwait(false);
                        outer.Success($"{done} {index} of {count} - {entity.InfoName}");
                    }
                    // This is reached only when every record succeeded.
                    result = new ClientResult(ClientResultType.Ok, $"{done} {count} {ModelResources.CheckPluralEntityType(count).Record.Lower}");
                }
                catch (Exception e)
                {
                    outer.Exception($"Failed to {verb} {ModelResources.PluralEntityType.Record.Lower}", e);
                    // The result is built from the exception, so one failed record makes the whole
                    // launch an error even after earlier records succeeded.
                    result = new ClientResult(e);
                }
            }

            launch.Value(result.Message, 1, result.Result.ToProgressState(ProgressState.Done));
            _ManualUpdateLaunchBegin();
            return result;
        }
    }
}
