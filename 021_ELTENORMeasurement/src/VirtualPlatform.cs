/*
 * Wraps a source IPlatform and presents its platforms as a configurable set of virtual contexts.
 * Commands and settings go straight to the source, while what comes back is renamed, renumbered
 * and re-timed. With VirtualCount at zero the contexts are the source platforms themselves. With
 * one or more, only the context at VirtualIndex receives source events: one context per virtual
 * slot, or, when IsVirtualMulti is set, a block of all source platforms per slot. Each source
 * handler maps the source platform index to a context index through _RedirectPlatformIdx under
 * _locker, collects any derived events, and raises them after the lock is released. In pause mode,
 * one Rebase per virtual context shifts point times and synthesizes start, pause, stop and mux
 * actions as contexts are switched or remapped.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Measurement
{
    public class VirtualPlatform : BindableBase, IPlatform
    {
        private const int PlatformCountLimit = 16;
        /// <summary>
        /// Caps the total number of virtual contexts; VirtualIndex is also clamped below this
        /// value.
        /// </summary>
        private const int VirtualCountLimit = 16;

        private IPlatform _Platform { get; }
        private int _VirtualCount;
        private int _VirtualIndex;
        private string _VirtualName { get; }
        /// <summary>
        /// Null unless pause mode was requested; when present it holds one entry per virtual
        /// context, kept in step with VirtualCount by AddVirtualCount and RemoveVirtualCount.
        /// </summary>
        private List<Rebase> _Rebases { get; }

        public int VirtualCount
        {
            get => _VirtualCount;
            private set
            {
                // PlatformCount, Platforms, MappedPlatforms and VirtualIndex are all computed from
                // this count, so each gets a change notification along with it.
                SetPropertyWithDependants(ref _VirtualCount, value, nameof(PlatformCount) + ',' + nameof(Platforms) + ',' + nameof(MappedPlatforms) + ',' + nameof(VirtualIndex), nameof(VirtualCount));
            }
        }
        /// <summary>
        /// Inserts count contexts at position index (0..VirtualCount) and returns how many were
        /// added, clamped so the total stays within the limit. For example, VirtualCount 14 and
        /// count 5 adds 2 and returns 2. Invalid arguments or a full set return 0.
        /// </summary>
        public int AddVirtualCount(int index, int count)
        {
            if (count < 1 || index < 0 || index > VirtualCount)
                return 0;

            var m = VirtualCountLimit - VirtualCount;
            if (count > m)
                count = m;
            if (count < 1)
                return 0;

            lock (_locker)
            {
                // The count is raised before rebases are built, so ContextToDefaultPlatformIndex
                // sees at least one virtual context and maps each new rebase to source platform 0.
                VirtualCount += count;
                if (_Rebases != null)
                    for (int i = index, m2 = count + index; i < m2; i++)
                        _Rebases.Insert(i, new Rebase(this, ContextToDefaultPlatformIndex(i)));
            }
            return count;
        }
        /// <summary>
        /// Removes up to count contexts starting at index and returns the number removed. For
        /// example, VirtualCount 5, index 3 and count 4 removes 2. An index equal to VirtualCount
        /// passes the check but removes nothing.
        /// </summary>
        public int RemoveVirtualCount(int index, int count)
        {
            if (count < 1 || index < 0 || index > VirtualCount)
                return 0;

            var m = VirtualCount - index;
            if (count > m)
                count = m;
            if (count < 1)
                return 0;

            lock (_locker)
            {
                VirtualCount -= count;
                _Rebases?.RemoveRange(index, count);
            }
            return count;
        }

        public int VirtualIndex
        {
            // Reads -1 when the stored index lies at or beyond the current count, for example
            // after contexts were removed; the stored value itself is left unchanged.
            get => _VirtualIndex < _VirtualCount ? _VirtualIndex : -1;
            set
            {
                // Negative values normalize to -1 (no active context). The upper clamp is the
                // fixed limit, not VirtualCount, so an index beyond the current count can be
                // stored and then reads back as -1.
                if (value < 0)
                    value = -1;
                else if (value >= VirtualCountLimit)
                    value = VirtualCountLimit - 1;
                if (value == _VirtualIndex)
                    return;

                var actions = new List<SamplingActionEventArgs>();
                lock (_locker)
                {
                    // The outgoing context gets isCurrent false, so if it is running and not
                    // paused it is marked paused and yields a Paused action at its last rebased
                    // time. The incoming context produces no action here.
                    var a = _Rebases?.IndexedItem(_VirtualIndex)?.Switch(_VirtualIndex, false);
                    if (a != null)
                        actions.Add(a);
                    var b = _Rebases?.IndexedItem(value)?.Switch(value, true);
                    if (b != null)
                        actions.Add(b);

                    SetProperty(ref _VirtualIndex, value, nameof(VirtualIndex));
                }

                // Events are raised only after the lock is left, so handlers that call back into
                // this object do not run while _locker is held.
                foreach (var action in actions)
                    SamplingAction?.Invoke(this, action);
            }
        }

        /// <summary>
        /// Reassigns each virtual context to the source platform at the same position of muxList; a
        /// null list or a negative entry falls back to the default platform. A running context
        /// whose platform actually changes emits a MuxLast action naming its previous platform.
        /// </summary>
        public void SetMuxList(List<int> muxList)
        {
            var actions = new List<SamplingActionEventArgs>();
            lock (_locker)
            {
                if (_Rebases != null)
                    for (int i = 0, m = _Rebases.Count; i < m; i++)
                    {
                        var mux = muxList != null ? muxList.IndexedItem(i) : -1;
                        if (mux < 0)
                            mux = ContextToDefaultPlatformIndex(i);
                        var a = _Rebases.IndexedItem(i)?.Mux(i, mux);
                        if (a != null)
                            actions.Add(a);
                    }// for
            }

            // MappedPlatforms is announced even when no mapping changed.
            OnPropertyChanged(nameof(MappedPlatforms));
            foreach (var action in actions)
                SamplingAction?.Invoke(this, action);
        }
        /// <summary>
        /// Uses the rebase's stored platform index when a rebase exists at that position and its
        /// index is non-negative; otherwise it falls back to the default mapping.
        /// </summary>
        private int ContextToPlatformIndex(int contextIndex)
        {
            int result;
            lock (_locker)
            {
                result = _Rebases?.IndexedItem(contextIndex)?.PlatformIdx ?? -1;
            }
            return result >= 0 ? result : ContextToDefaultPlatformIndex(contextIndex);
        }
        private int ContextToDefaultPlatformIndex(int contextIndex)
        {
            // With any virtual contexts, every context defaults to source platform 0; without
            // them, context i is source platform i.
            return VirtualCount >= 1 ? 0 : contextIndex;
        }
        /// <summary>
        /// Collects every context in 0..PlatformCount-1 that maps to platformIdx; in pass-through
        /// mode with the default mapping that is just platformIdx itself. With nullIfEmpty set, no
        /// match gives null rather than an empty list.
        /// </summary>
        private List<int> GetPlatformContextIndexes(int platformIdx, bool nullIfEmpty)
        {
            var list = new List<int>();
            for (int i = 0, m = PlatformCount; i < m; i++)
            {
                if (ContextToPlatformIndex(i) == platformIdx)
                    list.Add(i);
            }
            return list.Count == 0 && nullIfEmpty ? null : list;
        }
        /// <summary>
        /// Clears every rebase so each context starts a new offset and emits a fresh Started on its
        /// first data. The start methods call it before the source starts, so no earlier state
        /// applies to the first points.
        /// </summary>
        private void _OnStart()
        {
            lock(_locker)
            {
                if (_Rebases == null)
                    return;
                _Rebases.ForEach(rebase => rebase.Reset());
            }
        }

        public VirtualPlatform(IPlatform platform, string virtualName, bool isVirtualMulti, bool isVirtualPause, int virtualCount, int virtualIndex, List<int> muxList)
        {
            _Platform = platform ?? throw new ArgumentNullException(nameof(platform));
            _VirtualName = virtualName;
            // Pause mode is fixed here: isVirtualPause decides whether rebases exist at all, and
            // IsVirtualPause reports that choice afterwards.
            _Rebases = isVirtualPause ? new List<Rebase>() : null;
            IsVirtualMulti = isVirtualMulti;

            // The rebase list must exist before AddVirtualCount so that each context gets a
            // rebase. Index and mux list are applied next, while no rebase is running, so they
            // emit no actions.
            AddVirtualCount(0, virtualCount);
            VirtualIndex = virtualIndex;
            SetMuxList(muxList);

            // Source events are subscribed last, so no source event arrives before the contexts
            // and mapping are in place. Dispose removes these same handlers.
            _Platform.PropertyChanged += _Platform_PropertyChanged;
            _Platform.StartedRecording += _Platform_StartedRecording;
            _Platform.StoppedRecording += _Platform_StoppedRecording;
            _Platform.PausedRecording += _Platform_PausedRecording;
            _Platform.SamplingAction += _Platform_SamplingAction;
            _Platform.SamplingError += _Platform_SamplingError;
            _Platform.StatusUpdated += _Platform_StatusUpdated;
            _Platform.PointsReceived += _Platform_PointsReceived;
        }
        private object _locker { get; } = new object();

        /// <summary>
        /// Reference comparison that tells whether this wrapper sits over the given source.
        /// </summary>
        public bool IsPlatform(IPlatform platform)
        {
            return platform == _Platform;
        }

        public PlatformConfig Config { get => _Platform.Config; set => _Platform.Config = value; }
        public string PlatformTitle
        {
            // The virtual name is prefixed only when there is more than one context and the name
            // is not blank.
            get =>
                VirtualCount > 1 && !_VirtualName.IsEmptyOrWhiteSpace() ?
                    $"{_VirtualName} {_Platform.PlatformTitle}" : _Platform.PlatformTitle;
        }
        public bool IsInitialized => _Platform.IsInitialized;
        public bool IsDisposed => _Platform.IsDisposed;
        public bool IsPaused => _Platform.IsPaused;
        public bool IsRecording => _Platform.IsRecording;
        public bool IsZeroed => _Platform.IsZeroed;
        public RecordingOutput Output { get => _Platform.Output; set => _Platform.Output = value; }
        public RecordingOutput MinimumRequiredOutput { get => _Platform.MinimumRequiredOutput; set => _Platform.MinimumRequiredOutput = value; }
        public int SamplingFrequency { get => _Platform.SamplingFrequency; set => _Platform.SamplingFrequency = value; }
        public int SourcePlatformCount => _Platform.PlatformCount;
        /// <summary>
        /// Example: 2 source platforms and 3 virtual contexts give 6 in multi mode and 3 otherwise.
        /// With 0 virtual contexts the result is 2. With no source platforms it is 0, whatever the
        /// virtual count.
        /// </summary>
        public int PlatformCount
        {
            get
            {
                var count = SourcePlatformCount;
                if(count < 1)
                    return 0;
                var vCount = VirtualCount;
                if (vCount < 1)
                    return count;
                return IsVirtualMulti ? count * vCount : vCount;
            }
        }
        public IReadOnlyList<PlatformInfo> Platforms => _Platform.Platforms;
        /// <summary>
        /// Builds one description per context, matching PlatformCount when the source list is
        /// populated; a null or empty source list is returned as it is.
        /// </summary>
        public IReadOnlyList<PlatformInfo> MappedPlatforms
        {
            get
            {
                var platforms = Platforms;
                if (platforms == null || platforms.Count < 1)
                    return platforms;

                // Resolves a context to the info of its mapped source platform and prefixes the
                // name. A mapping outside the source list yields a placeholder named with
                // "Invalid-" and the one-based platform index.
                Func<string, int, PlatformInfo> buildPlatformInfo = (pre, index) =>
                {
                   var mIndex = ContextToPlatformIndex(index);
                   var info = platforms.IndexedItemReadOnly(mIndex);
                   if (info == null)
                       return new PlatformInfo($"{pre}Invalid-{mIndex + 1}", "0", "Unknown", default(RecordingType), default(RecordingOutput), (IPlateInfo[])null);
                   return pre.IsEmptyOrWhiteSpace() ? info : new PlatformInfo($"{pre}{info.Name}", info);
                };

                int count = VirtualCount;

                if (count < 1)
                    return platforms.Select((info, index) => buildPlatformInfo(string.Empty, index)).ToList().AsReadOnly();
                // With a single virtual context, multi mode exposes a copy of the source list,
                // while single mode exposes just the platform that context is mapped to.
                if (count == 1)
                    return IsVirtualMulti ? platforms.ToList().AsReadOnly() : new List<PlatformInfo>() { buildPlatformInfo(string.Empty, 0) }.AsReadOnly();

                bool isMulti = IsVirtualMulti;
                var list = new List<PlatformInfo>();
                for (int i = 0; i < count; i++)
                {
                    // Contexts are numbered from 1, optionally after the virtual name. For
                    // example, with name "Run", two contexts in single mode and both mapped to
                    // source "A", the entries are "Run-1, A" and "Run-2, A".
                    var pre = _VirtualName.IsEmptyOrWhiteSpace() ? $"{i + 1}" : $"{_VirtualName}-{i + 1}";
                    // In multi mode each context repeats every source platform under its own
                    // prefix, without consulting the mux mapping.
                    if (isMulti)
                        foreach (var info in platforms)
                            list.Add(new PlatformInfo($"{pre}, {info.Name}", info));
                    else
                        list.Add(buildPlatformInfo($"{pre}, ", i));
                }
                    return new System.Collections.ObjectModel.ReadOnlyCollection<PlatformInfo>(list);
            }
        }
        public bool IsVirtualMulti { get; }
        public bool IsVirtualPause { get => _Rebases != null; }

        public event EventHandler<PausedRecordingEventArgs> PausedRecording;
        public event EventHandler<SamplingActionEventArgs> SamplingAction;
        public event EventHandler<SamplingErrorEventArgs> SamplingError;
        public event EventHandler<PointsReceivedEventArgs> PointsReceived;
        public event EventHandler StartedRecording;
        public event EventHandler StoppedRecording;
        public event EventHandler<StatusUpdatedEventArgs> StatusUpdated;

        public bool Initialize() => _Platform.Initialize();
        public void Release() => _Platform.Release();
        /// <summary>
        /// Forwards nothing to the source and ignores the requested set; it only reports the
        /// current context count.
        /// </summary>
        public int SetActivePlatforms(IEnumerable<int> platforms = null) => PlatformCount;
        public void PauseRecording(bool pause) => _Platform.PauseRecording(pause);
        public void StartRecording()
        {
            // Rebases are reset before the source starts so the first points begin a new timeline.
            _OnStart();
            _Platform.StartRecording();
        }
        public void StopRecording() => _Platform.StopRecording();
        public void ZeroPlatform() => _Platform.ZeroPlatform();
        public Task<bool> InitializeAsync() => _Platform.InitializeAsync();
        public Task StartRecordingAsync()
        {
            _OnStart();
            return _Platform.StartRecordingAsync();
        }
        public Task StopRecordingAsync() => _Platform.StopRecordingAsync();
        public Task ZeroPlatformAsync() => _Platform.ZeroPlatformAsync();
        public Task<bool> UpdateStatusAsync() => _Platform.UpdateStatusAsync();

        private void _Platform_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DoPropertyChanged(e);
        }
        private void _Platform_StartedRecording(object sender, EventArgs e)
        {
            StartedRecording?.Invoke(this, e);
        }
        /// <summary>
        /// After the stop is forwarded, each rebase mapped to a platform index at or beyond the
        /// source count gets a Stopped action. A rebase that is running reports this at its last
        /// rebased time.
        /// </summary>
        private void _Platform_StoppedRecording(object sender, EventArgs e)
        {
            StoppedRecording?.Invoke(this, e);

            var list = new List<SamplingActionEventArgs>();
            lock (_locker)
            {
                if (_Rebases == null)
                    return;
                var srcCount = SourcePlatformCount;
                for (int i = 0; i < _Rebases.Count; i++)
                {
                    var rebase = _Rebases[i];
                    if (rebase.PlatformIdx < srcCount)
                        continue;
                    var action = rebase.Action(new SampleActionStopped(rebase.LastTime), i);
                    if (action != null)
                        list.Add(action);
                }//for
            }
            foreach (var action in list)
                SamplingAction?.Invoke(this, action);
        }
        private void _Platform_PausedRecording(object sender, PausedRecordingEventArgs e)
        {
            PausedRecording?.Invoke(this, e);
        }
        /// <summary>
        /// Translates a source platform index into the contexts that should receive its events, or
        /// null when none should. Pass-through mode returns every context mapped to it. In virtual
        /// mode only the active context qualifies. Single mode returns VirtualIndex if that context
        /// is mapped to the platform. Multi mode returns the slot offset, so 2 source platforms,
        /// VirtualIndex 1 and platform 1 give 3.
        /// </summary>
        private List<int> _RedirectPlatformIdx(int platformIdx)
        {
            if (platformIdx < 0)
                return null;
            if (VirtualCount < 1)
                return GetPlatformContextIndexes(platformIdx, true);
            var vIndex = VirtualIndex;
            if (vIndex < 0)
                return null;
            if (!IsVirtualMulti)
                return platformIdx != ContextToPlatformIndex(vIndex) ? null : new List<int>() { vIndex };
            var srcCount = SourcePlatformCount;
            return platformIdx >= srcCount ? null : new List<int>() { srcCount * vIndex + platformIdx };
        }
        /// <summary>
        /// Source actions reach only the first matching context and are dropped when there is none.
        /// </summary>
        private void _Platform_SamplingAction(object sender, SamplingActionEventArgs e)
        {
            var list = new List<SamplingActionEventArgs>();
            lock (_locker)
            {
                var index = _RedirectPlatformIdx(e.PlatformIdx)?.FirstItem() ?? -1;
                if (index < 0)
                    return;
                if(_Rebases != null)
                {
                    // With the index inside the rebase list, the action goes to every rebase, and
                    // each running one reports Stopped or Paused for itself. Other action types
                    // are dropped here, because starts, unpauses and mux completions are produced
                    // from data in Transform.
                    if (index < _Rebases.Count)
                    {
                        for (int i = 0; i < _Rebases.Count; i++)
                        {
                            var action = _Rebases[i].Action(e.Action, i);
                            if (action != null)
                                list.Add(action);
                        }//for
                    }
                    else
                    {
                        // An index past the rebase list, as multi mode can yield, is forwarded
                        // wrapped with the context index.
                        list.Add(new MuxedSamplingActionEventArgs(index, e.Action, e.PlatformIdx));
                    }
                }
                else
                    if (index == e.PlatformIdx)
                    list.Add(e);
                else
                    list.Add(new MuxedSamplingActionEventArgs(index, e.Action, e.PlatformIdx));
            }

            foreach (var action in list)
                SamplingAction?.Invoke(this, action);
        }
        /// <summary>
        /// Unlike actions and points, errors are never dropped: when no context matches they are
        /// still forwarded, with context index -1.
        /// </summary>
        private void _Platform_SamplingError(object sender, SamplingErrorEventArgs e)
        {
            int vPlatIdx;
            lock (_locker)
                vPlatIdx = _RedirectPlatformIdx(e.PlatformIdx)?.FirstItem() ?? -1;

            if (vPlatIdx == e.PlatformIdx)
                SamplingError?.Invoke(this, e);
            else
                SamplingError?.Invoke(this, new MuxedSamplingErrorEventArgs(vPlatIdx, e.ErrorMessage, e.ErrorException, e.SamplingAborted, e.PlatformIdx));
        }
        /// <summary>
        /// Status updates follow the same rule as errors and are forwarded with index -1 when no
        /// context matches.
        /// </summary>
        private void _Platform_StatusUpdated(object sender, StatusUpdatedEventArgs e)
        {
            int vPlatIdx;
            lock (_locker)
                vPlatIdx = _RedirectPlatformIdx(e.PlatformIdx)?.FirstItem() ?? -1;

            if (vPlatIdx == e.PlatformIdx)
                StatusUpdated?.Invoke(this, e);
            else
                StatusUpdated?.Invoke(this, new MuxedStatusUpdatedEventArgs(vPlatIdx, e. PowerStatus, e.PlatformIdx));
        }
        /// <summary>
        /// Points with no matching context are dropped. In pause mode the context's rebase re-times
        /// the points and may produce a Started, MuxFirst or Unpaused action. That action is raised
        /// before the points, so listeners see the state change first.
        /// </summary>
        private void _Platform_PointsReceived(object sender, PointsReceivedEventArgs e)
        {
            PointsReceivedEventArgs e2;
            SamplingActionEventArgs saea = null;
            lock (_locker)
            {
                var platIdx = _RedirectPlatformIdx(e.PlatformIdx)?.FirstItem() ?? -1;
                if (platIdx < 0)
                    return;
                if (_Rebases != null)
                {
                    saea = _Rebases.IndexedItem(platIdx)?.Transform(e.DataPoints, platIdx);
                    e2 = new MuxedPointsReceivedEventArgs(platIdx, e.DataPoints, e.PlatformIdx);
                }
                else
                    e2 = new MuxedPointsReceivedEventArgs(platIdx, e.DataPoints, e.PlatformIdx);
            }

            if(saea != null)
                SamplingAction?.Invoke(this, saea);
            PointsReceived?.Invoke(this, e2);
        }

        #region Rebase:
        /// <summary>
        /// Holds the timeline state of one virtual context. It keeps an offset subtracted from
        /// source times, so the context's data starts at zero and runs on without gaps across
        /// pauses, switches and remaps. It also tracks the started, paused, muxed and stopped
        /// states that drive the synthesized actions.
        /// </summary>
        private class Rebase
        {
            private IPlatform Parent { get; }
            public bool IsSwitch { get; private set; } = true;
            /// <summary>
            /// -1 marks that no data has been seen since construction or Reset.
            /// </summary>
            public double LastSourceTime { get; private set; } = -1;

            public Rebase(IPlatform parent, int platformIdx)
            {
                Parent = parent;
                PlatformIdx = platformIdx;
            }

            private double _freq;
            private double _period;
            /// <summary>
            /// Reciprocal of the parent's sampling frequency, recomputed only when the frequency
            /// changes; a zero or negative frequency gives 0. For example, 100 gives 0.01.
            /// </summary>
            public double Period
            {
                get
                {
                    var freq = Parent.SamplingFrequency;
                    if (freq == _freq)
                        return _period;
                    _period = freq <= 0 ? 0 : 1.0 / freq;
                    _freq = freq;
                    return _period;
                }
            }
            public bool IsMuxed { get; private set; }
            public bool IsStarted { get; private set; }
            public bool IsStopped { get; private set; }
            public bool IsRunning => IsStarted && !IsStopped;
            public bool IsPaused { get; private set; }
            public double DeltaTime { get; private set; }
            /// <summary>
            /// Last time on the context's shifted timeline; it stamps the Paused, Stopped and
            /// MuxLast actions.
            /// </summary>
            public double LastTime => LastSourceTime - DeltaTime;
            public bool IsData { get; set; }
            public int PlatformIdx { get; private set; }

            /// <summary>
            /// A context losing focus while running and not paused becomes paused and reports
            /// Paused at LastTime. Gaining focus reports nothing; the matching Unpaused comes from
            /// Transform when its data next arrives.
            /// </summary>
            public SamplingActionEventArgs Switch(int index, bool isCurrent)
            {
                IsSwitch = true;
                if (isCurrent || !IsRunning || IsPaused)
                    return null;
                IsPaused = true;
                return new MuxedSamplingActionEventArgs(index, new SampleActionPaused(LastTime), PlatformIdx);
            }
            /// <summary>
            /// Passing the current platform index is a no-op. Otherwise the new platform is stored
            /// at once. A running context not already awaiting a remap then reports MuxLast with
            /// its previous platform, and Transform later reports MuxFirst and clears the muxed
            /// state.
            /// </summary>
            public SamplingActionEventArgs Mux(int index, int platformIdx)
            {
                if (platformIdx == PlatformIdx)
                    return null;
                IsSwitch = true;
                var lastIndex = PlatformIdx;
                PlatformIdx = platformIdx;
                if (!IsRunning || IsMuxed)
                    return null;
                IsMuxed = true;
                return new MuxedSamplingActionEventArgs(index, new SampleActionMuxLast(LastTime), lastIndex);
            }
            /// <summary>
            /// Only running contexts react. Stopped always marks the context stopped and reports
            /// it, Paused reports only once until Transform unpauses, and any other action gives
            /// null.
            /// </summary>
            public SamplingActionEventArgs Action(ISampleAction action, int index)
            {
                if (!IsRunning)
                    return null;
                if (action is SampleActionStopped)
                {
                    IsStopped = true;
                    return new MuxedSamplingActionEventArgs(index, new SampleActionStopped(LastTime), PlatformIdx);
                }
                if (action is SampleActionPaused)
                {
                    if (IsPaused)
                        return null;
                    IsPaused = true;
                    return new MuxedSamplingActionEventArgs(index, new SampleActionPaused(LastTime), PlatformIdx);
                }

                return null;
            }
            public SamplingActionEventArgs Transform(IList<DataPoint> dataPoints, int index)
            {
                if (dataPoints == null || dataPoints.Count == 0)
                    return null;
                // Once stopped, batches are passed through untouched and nothing is reported until
                // Reset.
                if (IsStopped)// On Source Stop:
                    return null;

                var firstTime = dataPoints.FirstItem().Time;
                {
                    // A batch arriving more than half a period away from where the previous one
                    // should continue moves the offset by the gap. Example: period 0.01, offset
                    // 1.0 and last source time 5.00. A batch starting at 8.00 expects 5.01, so the
                    // offset grows by 2.99 to 3.99, and 8.00 maps to 4.01, one period after the
                    // last output of 4.00.
                    if (IsData)
                    {
                        var period = Period;
                        var nextTime = LastSourceTime + period;
                        var offset = firstTime - nextTime;
                        if (Math.Abs(offset) > (period * 0.5))
                            DeltaTime += offset;
                    }
                    else
                    {
                        // The first batch sets the offset to its own first time, so that point
                        // becomes time 0 on this context's timeline.
                        DeltaTime = firstTime;
                        IsData = true;
                    }
                    IsSwitch = false;

                    var lastTime = dataPoints.LastItem().Time;
                    // A negative last time keeps the previous value, so the next gap check still
                    // measures from the last valid time.
                    if (lastTime >= 0)
                        LastSourceTime = lastTime;
                }
                var delta = -DeltaTime;
                // Points are moved back by the accumulated offset; a zero offset skips the loop.
                if (delta != 0)
                    foreach (var dataPoint in dataPoints)
                        dataPoint.OffsetTime(delta);

                // At most one action per batch, in priority order. First data after a reset gives
                // Started, a pending remap gives MuxFirst (which also clears the pause), and a
                // pending pause gives Unpaused. Each is stamped with the shifted time of the
                // batch's first point.
                if (!IsStarted)
                {
                    IsStarted = true;
                    IsMuxed = false;
                    return new MuxedSamplingActionEventArgs(index, new SampleActionStarted(dataPoints.FirstItem()?.Time ?? 0), PlatformIdx);
                }
                if (IsMuxed)
                {
                    IsMuxed = false;
                    IsPaused = false;
                    return new MuxedSamplingActionEventArgs(index, new SampleActionMuxFirst(dataPoints.FirstItem()?.Time ?? 0), PlatformIdx);
                }
                if(IsPaused)
                {
                    IsPaused = false;
                    return new MuxedSamplingActionEventArgs(index, new SampleActionUnpaused(dataPoints.FirstItem()?.Time ?? 0), PlatformIdx);
                }

                return null;
            }
            /// <summary>
            /// Returns every state to its constructed value except PlatformIdx, so the mux mapping
            /// survives a restart.
            /// </summary>
            public void Reset()
            {
                IsSwitch = true;
                IsMuxed = false;
                IsStarted = false;
                IsStopped = false;
                IsPaused = false;
                DeltaTime = 0;
                LastSourceTime = -1;
                IsData = false;
            }
        }
        #endregion// Rebase

        #region Dispose
        // To detect redundant calls
        private bool disposedValue;

        /// <summary>
        /// Unhooks every source handler in reverse order of subscription and then disposes the
        /// wrapped platform, so this wrapper owns the source's lifetime. Later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _Platform.PointsReceived -= _Platform_PointsReceived;
                    _Platform.StatusUpdated -= _Platform_StatusUpdated;
                    _Platform.SamplingError -= _Platform_SamplingError;
                    _Platform.SamplingAction -= _Platform_SamplingAction;
                    _Platform.PausedRecording -= _Platform_PausedRecording;
                    _Platform.StoppedRecording -= _Platform_StoppedRecording;
                    _Platform.StartedRecording -= _Platform_StartedRecording;
                    _Platform.PropertyChanged -= _Platform_PropertyChanged;
                    _Platform.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion // Dispose
    }

}
