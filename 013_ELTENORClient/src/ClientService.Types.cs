/*
 * Holds the supporting types for the client service: flag and result enums, a token refresh step,
 * a tracker for repeated tag removals, containers for saving jump groups and their results, a
 * progress sequence, and lookups that find entities by id. The token step fetches local tokens
 * from the local provider when needed, merges them into the holder and then saves. ClientSequence
 * keeps its live progress data under a lock. Each change copies a snapshot inside the lock, then
 * writes logs and calls Service.UpdateProgress outside it. FindTransferEntity looks in a transfer
 * result first, then the cache, and translates an id at most once per shared context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Client
{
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
        /// <summary>
        /// User is zero, so it means no other flag is set; the remaining values are single bits
        /// that can be combined.
        /// </summary>
        [Flags]
        private enum LaunchFlag
        {
            User = 0,
            Internal = 0b0001,
            Locked = 0b0010,
            Permission = 0b0100
        }

        /// <summary>
        /// Each reason is a separate bit, so several reasons can be held at once; None means no
        /// reason is set.
        /// </summary>
        [Flags]
        internal enum ProtectDataReasonFlag
        {
            None = 0b0000,
            Loading = 0b0001,
            Registered = 0b0010,
            DataLoader = 0b0100
        }

        private enum ConnectResultType
        {
            None,
            Connected,
            Error,
            Activation,
            LoginFailed,
            LoginRequired,
            AutoOffline,
            WorkOffline,
            NoLocalOnline,
            NoLocalOffline,
            NoConnect
        }

        /// <summary>
        /// The values are distinct powers of two, so they can be OR-ed together and tested bitwise.
        /// </summary>
        private enum CacheEntityUpdateFlag
        {
            None = 0,
            Update = 1,
            DataLoading = 2,
            DataLoaded = 4,
            DataUnloaded = 8,
            DataLoadingFailed = 16
        }

        /// <summary>
        /// Validates the cloud tokens, fetches local tokens when none are passed in or when
        /// getLocalTokens forces it, adds the local stored-to-sync tokens to the holder, and
        /// returns whatever _saveTokens produces.
        /// </summary>
        private async Task<Tuple<ClientCacheTokens, bool>> _updateTokens(IClientProvider localProvider, IProgressUpdater localUpdater, ClientCacheTokens tokens, EntityTypeFlag entities, TokenHolder localTokens, bool getLocalTokens, bool? isQuiet)
        {
            // Fails before any provider call, so an invalid token set never starts a round trip.
            if (!tokens.IsValid) throw new ClientException($"Invalid {entities.DataName()} tokens");

            var context = _context;
            if (localTokens == null || getLocalTokens)
            {
                // Checks for cancellation just before the local provider round trip, so a
                // cancelled context does not start it.
                context.CheckCancel("_updateTokens");
                var result = await localProvider.Update(localUpdater, ClientSyncInput.BuildTokenRequest(entities)).ConfigureAwait(false);
                // Invalid returned tokens fall back to the passed-in localTokens, but only if
                // those are valid; otherwise this throws before the result error below is
                // examined.
                if (result.Tokens.IsValid) localTokens = result.Tokens;
                else if (localTokens == null || !localTokens.IsValid) throw new ClientException($"No local {entities.DataName()} tokens returned");

                // Runs after the token checks, so a missing-token exception takes precedence over
                // an error reported in the result.
                result.Result.ThrowIfError();
            }

            // With no holder on the tokens, nothing is merged and the save still runs.
            tokens.Tokens.Holder?.AddTokens(localTokens?.StoredToSync());
            return await _saveTokens(localProvider, localUpdater, tokens, tokens.Name, true, isQuiet);
        }
    }

    /// <summary>
    /// Records attribute-value ids that have been asked to be removed, so a second remove of the
    /// same tag can be detected; every access to the set goes through _locker.
    /// </summary>
    internal class ClientSyncRemovals
    {
        private Locker _locker { get; } = new Locker(nameof(ClientSyncRemovals));
        private HashSet<EntityId> _removeIds = new HashSet<EntityId>();

        /// <summary>
        /// True while at least one removal id is still recorded.
        /// </summary>
        public bool CheckActive()
        {
            using var _ = _locker.Lock();
            return _removeIds.Count > 0;
        }

        public HashSet<EntityId> GetIds()
        {
            using var _ = _locker.Lock();

            return _removeIds.ToHash();
        }

        /// <summary>
        /// For a non-null id that is not an attribute value, returns true at once. For a tag,
        /// returns true only on a repeat; the first call records the id and returns false. Example:
        /// CheckId(X) gives false, a second CheckId(X) gives true, and after ClearId(X) the next
        /// call gives false again.
        /// </summary>
        public bool CheckId(EntityId id, Func<bool> errors)
        {
            if (id == null) return false; // Missing entity - will search cache and fail there.
            if (id.Entity != EntityType.AttributeValue) return true; // Not a tag - ignore temp tags.

            // The errors delegate runs only for tags and before the lock is taken; when it reports
            // errors the id is not recorded.
            if (errors()) return false;

            using var _ = _locker.Lock();

            if (_removeIds.Contains(id))
                return true; // Repeat removes mean cached tag has not been dropped after apply

            // Log first remove.
            _removeIds.Add(id);
            return false;
        }

        /// <summary>
        /// Forgets an id so a later remove of it counts as a first remove again; a null id is
        /// ignored.
        /// </summary>
        public void ClearId(EntityId id)
        {
            if (id == null) return;

            using var _ = _locker.Lock();
            _removeIds.Remove(id);
        }
    }

    /// <summary>
    /// Input for saving one recording together with its jumps, the current zero point and a weight.
    /// </summary>
    public class ClientSaveJumpGroup
    {
        public string GroupRef { get; }

        public Recording Recording { get; }

        public List<Jump> Jumps { get; }

        public Guid AthleteId { get; }

        public Guid AthleteSourceId { get; }

        public string AthleteName { get; }

        public SamplePoint CurrentZero { get; }

        public Double Weight { get; }

        public ClientSaveJumpGroup(
            string groupRef,
            Recording recording,
            IEnumerable<Jump> jumps,
            SamplePoint currentZero,
            Double weight)
        {
            GroupRef = groupRef;

            Recording = recording;
            // The jumps are put into a new list and a null sequence becomes an empty list, so
            // Jumps is never null.
            Jumps = jumps == null ? new List<Jump>() : new List<Jump>(jumps);
            // With no recording, AthleteId stays Guid.Empty and AthleteName stays null.
            if (Recording != null)
            {
                var link = Recording.Athlete;

                AthleteId = link.Id;
                AthleteName = link.Name;
            }

            CurrentZero = currentZero;
            Weight = weight;
        }
    }

    /// <summary>
    /// Groups to save plus the exporter; a null groups sequence becomes an empty list.
    /// </summary>
    public class ClientSaveJumpInput
    {
        public List<ClientSaveJumpGroup> Groups { get; }

        public IRecordingExporter Exporter { get; }

        public ClientSaveJumpInput(
            IEnumerable<ClientSaveJumpGroup> groups,
            IRecordingExporter exporter)
        {
            Groups = groups == null ? new List<ClientSaveJumpGroup>() : new List<ClientSaveJumpGroup>(groups);
            Exporter = exporter;
        }
    }

    /// <summary>
    /// Outcome of saving one group. The result type and short message go to the base ClientResult,
    /// and FullMessage carries the longer text alongside the per-group counts.
    /// </summary>
    public class ClientSaveJumpGroupResult : ClientResult
    {
        public string GroupRef { get; }

        public Recording SavedRecording { get; }

        public List<Jump> SavedJumps { get; }

        public Guid AthleteId { get; }

        public string FullMessage { get; }

        public bool RecordingSaved { get; }

        public int JumpsSaved { get; }

        public int JumpsFailed { get; }

        public int TrialsSaved { get; }

        public bool RecordingExported { get; }

        public ClientSaveJumpGroupResult(
            string groupRef,
            Recording savedRecording,
            IEnumerable<Jump> savedJumps,
            Guid athleteId,
            string msg,
            string fullmsg,
            ClientResultType result,
            bool recordingSaved,
            int jumpsSaved,
            int jumpsFailed,
            int trialsSaved,
            bool recordingExported) : base(result, msg)
        {
            GroupRef = groupRef;
            SavedRecording = savedRecording;
            SavedJumps = savedJumps == null ? new List<Jump>() : new List<Jump>(savedJumps);
            AthleteId = athleteId;
            FullMessage = fullmsg;
            RecordingSaved = recordingSaved;
            JumpsSaved = jumpsSaved;
            JumpsFailed = jumpsFailed;
            TrialsSaved = trialsSaved;
            RecordingExported = recordingExported;
        }
    }

    /// <summary>
    /// Aggregate outcome of a save across all groups, holding per-group results and totals.
    /// </summary>
    public class ClientSaveJumpResult : ClientResult
    {
        public string Type { get; }

        public string Title { get; }

        public string FullMessage { get; }

        public List<ClientSaveJumpGroupResult> Groups { get; }

        public Int32 GroupCount => Groups?.Count ?? 0;

        public Int32 GroupFailed { get; }

        public Int32 TotalRecordingsSaved { get; }

        public Int32 TotalRecordingsFailed { get; }

        public Int32 TotalJumpsSaved { get; }

        public Int32 TotalJumpsFailed { get; }

        public Int32 TotalTrialsSaved { get; }

        public Int32 TotalRecordingsExported { get; }

        public Int32 TotalRecordingExportsFailed { get; }

        /// <summary>
        /// The result is Ok only when no group, jump or recording failed; export failures do not
        /// affect it. Example: groupFailed 0, totalJumpsFailed 0, totalRecordingsFailed 0 and
        /// totalRecordingExportsFailed 2 still gives Ok.
        /// </summary>
        public ClientSaveJumpResult(
            string type,
            string title,
            string msg,
            string fullmsg,
            IEnumerable<ClientSaveJumpGroupResult> groups,
            Int32 groupFailed,
            Int32 totalRecordingsSaved,
            Int32 totalRecordingsFailed,
            Int32 totalJumpsSaved,
            Int32 totalJumpsFailed,
            Int32 totalTrialsSaved,
            Int32 totalRecordingsExported,
            Int32 totalRecordingExportsFailed) : base(
                groupFailed == 0 && totalJumpsFailed == 0 && totalRecordingsFailed == 0
                ? ClientResultType.Ok
                : ClientResultType.Error,
                msg)
        {
            Type = type;
            Title = title;
            FullMessage = fullmsg;
            Groups = groups == null ? new List<ClientSaveJumpGroupResult>() : new List<ClientSaveJumpGroupResult>(groups);
            GroupFailed = groupFailed;
            TotalRecordingsSaved = totalRecordingsSaved;
            TotalRecordingsFailed = totalRecordingsFailed;
            TotalJumpsSaved = totalJumpsSaved;
            TotalJumpsFailed = totalJumpsFailed;
            TotalTrialsSaved = totalTrialsSaved;
            TotalRecordingsExported = totalRecordingsExported;
            TotalRecordingExportsFailed = totalRecordingExportsFailed;
        }
    }

    /// <summary>
    /// Mutable progress snapshot with state, total Count, completed Value and info text; Copy gives
    /// an independent instance that can be read outside the sequence lock.
    /// </summary>
    internal class ClientSequenceData
    {
        public ProgressState State { get; set; }

        public Int32 Count { get; set; }

        public Int32 Value { get; set; }

        public String Info { get; set; }

        public ClientSequenceData()
        {
        }

        public ClientSequenceData Copy()
        {
            return new ClientSequenceData { State = State, Count = Count, Value = Value, Info = Info };
        }

        /// <summary>
        /// States for which IsMessage holds show their name instead of a bare percentage. At zero
        /// or complete the name replaces the number; in between it prefixes the number.
        /// </summary>
        public String ProgressInfo
        {
            get
            {
                var message = State.IsMessage();
                if (Value <= 0 || Count <= 0)
                {
                    return !message ? "0%" : State.ToValueString();
                }

                // Value past Count is clamped to the 100% text.
                if (Value >= Count)
                {
                    return !message ? "100%" : State.ToValueString();
                }

                // Integer division truncates, so Value 1 of Count 3 shows 33%, and 2 of 3 shows
                // 66%.
                Int32 percent = (Value * 100) / Count;

                return !message ? $"{percent}%" : $"{State.ToValueString()} - {percent}%";
            }
        }

        public override String ToString()
        {
            var info = $"{State.ToValueString()} - {ProgressInfo}";

            if (!String.IsNullOrWhiteSpace(Info))
                info = $"{info} - {Info}";

            return info;
        }
    }

    /// <summary>
    /// Named progress channel for one kind of client work. It registers with the service when built
    /// and unregisters on Dispose. A reference count switches the service's active flag for its
    /// Name. Every progress change updates _liveData under _liveLocker, then logs a copy and
    /// notifies the service outside the lock.
    /// </summary>
    internal sealed class ClientSequence : IProgressSequence, IDisposable
    {
        private ClientSequenceData _liveData { get; } = new ClientSequenceData();
        private int _liveRefs;
        private bool _liveReset;
        private Locker _liveLocker = new Locker(nameof(ClientSequence));
        private bool _disposed;

        private ClientService Service { get; }

        private static ELTENOR.Library.TraceSource Trace => ClientTrace.Source;

        public IProgressBar Progress { get; }

        public ClientProgressType Type { get; }

        /// <summary>
        /// Launch and Background map to 1, Operation to 2, and Cloud, Local and User to 3; any
        /// other type maps to 0.
        /// </summary>
        public int Level =>
            Type switch
            {
                ClientProgressType.Launch     => 1,
                ClientProgressType.Background => 1,
                ClientProgressType.Operation  => 2,

                ClientProgressType.Cloud  => 3,
                ClientProgressType.Local  => 3,
                ClientProgressType.User   => 3,

                _ => 0
            };

        public string Name { get; }

        /// <summary>
        /// A progress object that is not already an IProgressBar is wrapped in
        /// ClientProgressBarProxy, so Progress is always a bar; a blank name falls back to the
        /// type's value string.
        /// </summary>
        public ClientSequence(ClientService service, IProgressBarUpdate progress, ClientProgressType type, String name = null)
        {
            Service = service;

            if (progress is IProgressBar bar)
            {
                Progress = bar;
            }
            else
            {
                Progress = new ClientProgressBarProxy(progress, type);
            }

            Type = type;
            Name = String.IsNullOrWhiteSpace(name) ? Type.ToValueString() : name;

            // Registration comes last, after Progress, Type and Name are set, so the service
            // receives a fully built sequence.
            Service.RegisterSequence(this, true);

            Trace.TraceVerbose($"ClientSequence Created: {Name}");
        }

        /// <summary>
        /// A second call returns at once. The first clears the active flag for Name whatever the
        /// reference count, then unregisters.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            Service.SetActive(Name, false);
            Service.RegisterSequence(this, false);

            Trace.TraceVerbose($"ClientSequence Disposed: {Name}");
        }

        /// <summary>
        /// Returns true only on the 0 to 1 transition, which is also the only time the service is
        /// marked active. The service call is made after the lock is released.
        /// </summary>
        public bool IncRefs()
        {
            var activate = false;

            using (_liveLocker.Lock())
            {
                if (_liveRefs == 0) activate = true;
                _liveRefs++;
            }

            if (activate)
            {
                if (ClientTrace.IsTraceSequenceActivation)
                {
                    Trace.TraceVerbose($"{Name} Activated");
                }

                Service.SetActive(Name, true);
            }

            return activate;
        }

        /// <summary>
        /// Must pair with an earlier IncRefs. Only the decrement that reaches exactly zero
        /// deactivates and returns true.
        /// </summary>
        public bool DecRefs()
        {
            var deactivate = false;

            using (_liveLocker.Lock())
            {
                _liveRefs--;
                if (_liveRefs == 0) deactivate = true;
            }

            if (deactivate)
            {
                if (ClientTrace.IsTraceSequenceActivation)
                {
                    Trace.TraceVerbose($"{Name} Deactivated");
                }

                Service.SetActive(Name, false);
            }

            return deactivate;
        }

        /// <summary>
        /// Writes up to two traces. The progress trace shows state, value and count when enabled.
        /// The log trace is written only when there is info and logged is not No. Active is logged
        /// only for Yes or Stack. Info, Success, Error, Warning and Cancel are logged for Default
        /// too. Any other state is logged only for Yes or Stack.
        /// </summary>
        private void _setProgress(ProgressLogged logged, ClientSequenceData data)
        {
            if (data == null) return;

            var info = data.Info;
            var hasInfo = !String.IsNullOrWhiteSpace(info);
            if (ClientTrace.IsTraceProgress)
            {
                var log = $"{Name} {data.State.ToValueString()} - " +
                          $"({data.Value} of {data.Count})" + (hasInfo ? $" - {info}" : "");
                ClientTrace.ProgressSource.TraceVerbose(log);
            }

            if (hasInfo && logged != ProgressLogged.No)
            {
                var log = $"{Name} - {info}";

                switch (data.State)
                {
                    case ProgressState.Active when logged == ProgressLogged.Yes || logged == ProgressLogged.Stack:
                        ClientTrace.LogSource.TraceAction(log);
                        break;
                    case ProgressState.Active:
                        break;
                    case ProgressState.Info:
                        ClientTrace.LogSource.TraceInformation(log);
                        break;
                    case ProgressState.Success:
                        ClientTrace.LogSource.TraceSuccess(log);
                        break;
                    case ProgressState.Error:
                        ClientTrace.LogSource.TraceError(log);
                        break;
                    case ProgressState.Warning:
                        ClientTrace.LogSource.TraceWarning(log);
                        break;
                    case ProgressState.Cancel:
                        ClientTrace.LogSource.TraceCancel(log);
                        break;
                    default:
                        if (logged == ProgressLogged.Yes || logged == ProgressLogged.Stack)
                        {
                            ClientTrace.LogSource.TraceInformation(log);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Copies under the lock so callers see Count, Value, State and Info from one consistent
        /// moment.
        /// </summary>
        internal ClientSequenceData GetLiveData()
        {
            using (_liveLocker.Lock())
            {
                return _liveData.Copy();
            }
        }

        public string GetLiveInfo()
        {
            using (_liveLocker.Lock())
            {
                return _liveData.Info;
            }
        }

        /// <summary>
        /// Pushes the current snapshot to an external progress target; null is ignored.
        /// </summary>
        internal void UpdateProgress(IProgressBarUpdate progress)
        {
            if (progress == null) return;

            var data = GetLiveData();
            progress.Update(data.State, data.Count, data.Value, data.Info);
        }

        /// <summary>
        /// While references are held, only the info can change. When idle, resetState trims
        /// finished work at once, and without it any non-zero totals are marked for a reset on the
        /// next Count or Value. Logs are never written by this method.
        /// </summary>
        public void Reset(String info = null, bool resetState = false)
        {
            var hasProgress = false;
            ClientSequenceData progress = null;

            using (_liveLocker.Lock())
            {
                if (_liveRefs == 0)
                {
                    if (resetState)
                    {
                        // Keeps only unfinished work: Count 10 and Value 4 become Count 6 and
                        // Value 0. When Value is 0 the count is unchanged and nothing is flagged.
                        var count = _liveData.Count - _liveData.Value;
                        if (_liveData.Count != count)
                        {
                            _liveData.Count = count;
                            hasProgress = true;
                        }

                        if (_liveData.Value != 0)
                        {
                            _liveData.Value = 0;
                            hasProgress = true;
                        }
                    }
                    else if (_liveData.Count != 0 || _liveData.Value != 0)
                    {
                        // Deferred so the bar keeps showing the last totals until new work
                        // arrives; _DeferredReset applies it.
                        _liveReset = true;
                    }

                    // The state falls back to None only when no work remains after trimming.
                    if (resetState && _liveData.Count == 0 && _liveData.State != ProgressState.None)
                    {
                        _liveData.State = ProgressState.None;
                        hasProgress = true;
                    }

                    // With resetState a null info clears the text; without it, null leaves the
                    // current text alone.
                    if ((resetState || info != null) && !Equals(_liveData.Info, info))
                    {
                        _liveData.Info = info;
                        hasProgress = true;
                    }
                }
                else if (info != null && !Equals(_liveData.Info, info))
                {
                    _liveData.Info = info;
                    hasProgress = true;
                }

                if (hasProgress) progress = _liveData.Copy();
            }

            if (progress != null)
            {
                _setProgress(ProgressLogged.No, progress);
            }

            if (hasProgress)
            {
                Service.UpdateProgress(this);
            }
        }

        /// <summary>
        /// Caller must hold _liveLocker. Consumes the pending reset flag and trims completed work;
        /// it returns false when the flag was set but Value was already 0.
        /// </summary>
        private bool _DeferredReset()
        {
            if (!_liveReset) return false;

            _liveReset = false;

            if (_liveData.Value == 0) return false;

            _liveData.Count = _liveData.Count - _liveData.Value;
            _liveData.Value = 0;

            return true;
        }

        /// <summary>
        /// Adds planned work to Count, applying any pending reset first; zero or negative counts
        /// leave the total unchanged.
        /// </summary>
        public void Count(string info, Int32 count = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default)
        {
            bool hasUpdate;
            ClientSequenceData progress = null;

            using (_liveLocker.Lock())
            {
                hasUpdate = _DeferredReset();

                if (count > 0)
                {
                    _liveData.Count += count;
                    hasUpdate = true;
                }

                // With no explicit state, the state is Initial while Count is still 0 and Active
                // once there is work.
                var state = progressState == null
                    ? (_liveData.Count == 0 ? ProgressState.Initial : ProgressState.Active)
                    : progressState.Value;
                if (state != _liveData.State)
                {
                    _liveData.State = state;
                    hasUpdate = true;
                }

                // Yes and Stack force an update even when nothing else changed, so the message
                // still reaches the log.
                if (logged == ProgressLogged.Yes || logged == ProgressLogged.Stack)
                {
                    hasUpdate = true;
                }

                if (info != null && !Equals(_liveData.Info, info))
                {
                    _liveData.Info = info;
                    hasUpdate = true;
                }

                if (hasUpdate) progress = _liveData.Copy();
            }

            if (progress != null)
            {
                _setProgress(logged, progress);
            }

            if (hasUpdate)
            {
                Service.UpdateProgress(this);
            }
        }

        /// <summary>
        /// Adds completed work to Value, applying any pending reset first; zero or negative values
        /// leave it unchanged.
        /// </summary>
        public void Value(string info, Int32 value = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default)
        {
            bool hasUpdate;
            ClientSequenceData progress = null;

            using (_liveLocker.Lock())
            {
                hasUpdate = _DeferredReset();

                if (value > 0)
                {
                    _liveData.Value += value;
                    hasUpdate = true;
                }

                // Done needs exact equality, so a Value past Count does not count as done.
                var done = _liveData.Value == _liveData.Count;
                // An explicit state always wins. Otherwise, with no info, the current state is
                // kept unless the work is done and the state is continueable. Example: Count 5,
                // Value goes from 4 to 5 with null info; a continueable state becomes Done, any
                // other state stays. With info "x" at Value 2 of 5 the state becomes Value.
                var check = progressState == null
                    ? (info == null && (!done || !_liveData.State.IsContinueable())
                        ? _liveData.State
                        : (done
                            ? ProgressState.Done
                            : ProgressState.Value))
                    : progressState.Value;
                if (check != _liveData.State)
                {
                    _liveData.State = check;
                    hasUpdate = true;
                }

                if (logged == ProgressLogged.Yes || logged == ProgressLogged.Stack)
                {
                    hasUpdate = true;
                }

                if (info != null && !Equals(_liveData.Info, info))
                {
                    _liveData.Info = info;
                    hasUpdate = true;
                }

                if (hasUpdate) progress = _liveData.Copy();
            }

            if (progress != null)
            {
                _setProgress(logged, progress);
            }

            if (hasUpdate)
            {
                Service.UpdateProgress(this);
            }
        }

        /// <summary>
        /// Records a failure as a Value step and returns the composed message. A cancellation
        /// exception gives Cancel state and any other gives Error.
        /// </summary>
        public String Exception(string info, Exception ex, Int32 value)
        {
            // A null exception, or one whose chain does not report a stack trace, is logged as
            // Yes; otherwise as Stack, and each exception from ex.ToList is traced with its stack.
            var logged = ex != null && ex.ContainsIsStackTrace()
                ? ProgressLogged.Stack
                : ProgressLogged.Yes;

            if (logged == ProgressLogged.Stack)
            {
                var exceptions = ex.ToList();
                foreach (var exception in exceptions)
                {
                    Trace.TraceExceptionStack(exception);
                }
            }

            var exceptionMessage = ex?.Message;
            // Example: info "Save failed" with message "Timeout" gives "Save failed - Timeout".
            // Info already containing the message stays as is. Blank info uses the message, or
            // "Unknown exception" when that is blank too.
            var message = info.IsEmptyOrWhiteSpace()
                ? (exceptionMessage.IsEmptyOrWhiteSpace() ? "Unknown exception" : exceptionMessage)
                : ((exceptionMessage.IsEmptyOrWhiteSpace() || info.Contains(exceptionMessage))
                    ? info
                    : (info + " - " + exceptionMessage));
            Value(message, value,
                ex != null && ex.IsCancel() ? ProgressState.Cancel : ProgressState.Error,
                logged);
            return message;
        }

        /// <summary>
        /// Use sparingly - general purpose update for rare cases.
        /// </summary>
        /// <param name="info">Overrides info string if not null.</param>
        /// <param name="progressState">Overrides Changes ProgressState if not null.</param>
        /// <param name="logged">Changes the logged state for this state change.</param>
        /// <returns>Old Info and State as a Tuple for reverting, if updated.</returns>
        public object Update(string info, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default)
        {
            var update = false;
            ClientSequenceData progress = null;

            // reverter cannot be passed out of lock scope.
            using var _ = new DisposeAction(() =>
            {
                if (progress != null)
                {
                    _setProgress(logged, progress);
                }

                if (update)
                {
                    Service.UpdateProgress(this);
                }
            });

            using (_liveLocker.Lock())
            {
                // Info without a state switches to Update; no info and no state keeps the current
                // state.
                var state = progressState == null
                    ? (info == null ? _liveData.State : ProgressState.Update)
                    : progressState.Value;

                // A null info becomes empty, so calling with null clears any existing text.
                if (info == null) info = string.Empty;

                var stateChanged = state != _liveData.State;
                var infoChanged = !Equals(_liveData.Info, info);
                if (!stateChanged && !infoChanged)
                {
                    // Nothing changed, so progress stays null and the deferred action does
                    // nothing.
                    return null;
                }

                // Holds the old info, old state, new info and new state; Revert compares the last
                // two before restoring the first two.
                var reverter = new Tuple<string, ProgressState, string, ProgressState>(
                    _liveData.Info, _liveData.State, info, state);

                if (stateChanged)
                {
                    _liveData.State = state;
                }

                if (infoChanged)
                {
                    _liveData.Info = info;
                }

                progress = _liveData.Copy();
                update = true;
                return reverter;
            }
        }

        /// <summary>
        /// Use sparingly - general purpose update for changing info in rare cases.
        /// </summary>
        /// <param name="info">Info string  - may be null (to empty string).</param>
        public void UpdateInfo(string info)
        {
            ClientSequenceData progress;

            using (_liveLocker.Lock())
            {
                info ??= string.Empty;

                if (Equals(_liveData.Info, info)) return;

                _liveData.Info = info;

                progress = _liveData.Copy();
            }

            _setProgress(ProgressLogged.No, progress);
            Service.UpdateProgress(this);
        }

        /// <summary>
        /// Use sparingly - general purpose reverting for rare cases.
        /// </summary>
        /// <param name="reverter">Revert object generate by Update.</param>
        public void Revert(object reverter)
        {
            if (!(reverter is Tuple<string, ProgressState, string, ProgressState> parts)) return;

            ClientSequenceData progress;

            using (_liveLocker.Lock())
            {
                if (_liveData.State != parts.Item4 || !Equals(_liveData.Info, parts.Item3))
                    return;

                _liveData.State = parts.Item2;
                _liveData.Info = parts.Item1;

                progress = _liveData.Copy();
            }

            _setProgress(ProgressLogged.No, progress);
            Service.UpdateProgress(this);
        }

        public override String ToString()
        {
            return $"{Name} Sequence {GetLiveData().ToString()}";
        }
    }

    /// <summary>
    /// Looks up attribute value ids for an entity through the permissions helper and finder; when a
    /// locker is given, each lookup runs under it.
    /// </summary>
    internal class FindAthleteAttributeIds : IFindAthleteAttributeIds
    {
        public IPermissionsHelper Helper { get; }

        public IFindEntity Finder { get; }

        private Locker Locker { get; }

        public FindAthleteAttributeIds(IPermissionsHelper helper, IFindEntity finder, Locker locker = null)
        {
            Helper = helper;
            Finder = finder;
            Locker = locker;
        }

        public List<Guid> GetAthleteAttributeValueIds(EntityId entityId)
        {
            if (Locker == null) return Helper.GetAthleteAttributeValueIds(entityId, Finder);
            using (Locker.Lock())
            {
                return Helper.GetAthleteAttributeValueIds(entityId, Finder);
            }
        }
    }

    /// <summary>
    /// Carries the translate function plus an IsTranslated flag that FindTransferEntity sets after
    /// its first translation; lookups sharing this context share the flag.
    /// </summary>
    internal class FindAthleteAttributeIdsTranslateContext : IFindAthleteAttributeIdsTranslateContext
    {
        public bool IsTranslated { get; set; }

        public Func<EntityId, IClientTranslate, EntityId> Translate { get; }

        public FindAthleteAttributeIdsTranslateContext(Func<EntityId, IClientTranslate, EntityId> translate)
        {
            Translate = translate;
        }
    }

    /// <summary>
    /// Entity finder layered over a transfer result: entities carried by the transfer are found
    /// first, then the cache, with an optional one-time id translation.
    /// </summary>
    internal class FindTransferEntity : IFindEntity
    {
        public Dictionary<EntityId, IEntity> Map { get; }

        public bool IsEmpty => Map.Count == 0;

        public IFindEntity Cache { get; }

        public IFindAthleteAttributeIdsTranslateContext Translate { get; }

        public bool IsTranslate => Translate is { Translate: not null };

        public FindTransferEntity(ClientTransferResult tx, IFindEntity cache, IFindAthleteAttributeIdsTranslateContext translate)
        {
            // Only actions with a value that has an id and that are not removed or hidden become
            // entries; ToDictionaryDistinct keys them by EntityId.
            Map = tx.Actions
                .Where(action => action.Value?.EntityId != null && !action.IsRemovedOrHidden)
                .Select(action => action.Value)
                .ToDictionaryDistinct(value => value.EntityId);
            Cache = cache;
            Translate = translate;
        }

        /// <summary>
        /// Order: once the shared context is translated, go straight to the cache. Otherwise try
        /// the transfer map. Without translation use the cache. With it, translate the id, mark the
        /// context translated and look in the cache.
        /// </summary>
        public IEntity GetEntity(EntityId entityId)
        {
            var translate = IsTranslate;

            // Avoid translation once translated previously.
            if (translate && Translate.IsTranslated)
                return Cache.GetEntity(entityId);

            // New entity so check map.
            var entity = Map.FindValue(entityId);
            if (entity != null) return entity;

            if (!translate)
                return Cache.GetEntity(entityId);

            // Translate entity and try cache again.
            entityId = Translate.Translate(entityId, ClientService.TranslatePermission);
            Translate.IsTranslated = true;
            return Cache.GetEntity(entityId);
        }
    }
}
