/*
 * Connects one measurement source at a time, either live hardware, imported files or a
 * database-monitor shim, to the app. SetPlatform wraps the source in a PlatformTask, subscribes to
 * its events and re-raises most of them as service events through the dispatcher captured at
 * construction. For live and file sources, each recording start builds one DataServiceContext per
 * ContextCount, each with its own LiveJumpMonitor. Received points go to the matching context and
 * are also batched into a single dispatcher call that merges them and raises PointsReceived. Jumps
 * are sliced from the context buffer and evaluated; once every context completes, buffers go out
 * through RawBuffer.
 */
using Newtonsoft.Json;


using ELTENOR.Client;
using ELTENOR.Measurement;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using JumpDemoPlus.Model;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;


namespace JumpDemoPlus.Service
{
    public partial class DataService : BaseService, IDataService, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The shared application trace source; the contexts log through it as well.
        /// </summary>
        public static ELTENOR.Library.TraceSource Trace => JumpDemoPlus.Model.AppTrace.Source;

        /// <summary>
        /// Captured from the thread that constructs the service; the handlers below raise the
        /// service's events by BeginInvoke on it.
        /// </summary>
        protected Dispatcher Dispatcher { get; }

        private IMonitorService _MonitorService;
        private IConfigService _ConfigService;
        /// <summary>
        /// Created lazily by InitMonitor and kept across platform switches until Unlink disposes
        /// it.
        /// </summary>
        private ShimPlatform _DBMonitorPlatform;

        public event EventHandler<DataServiceActionEventArgs> Action;
        public event EventHandler<DataServiceRecordingEventArgs> RecordingStarted;
        public event EventHandler<DataServiceJumpEventArgs> JumpDetected;
        public event EventHandler<DataServiceWeightResultEventArgs> WeightUpdate;
        public event EventHandler<MuxedSamplingActionEventArgs> SamplingAction;
        public event EventHandler<DataServicePlatformErrorEventArgs> PlatformError;
        public event EventHandler<DataServiceStatusUpdateEventArgs> StatusUpdated;
        public event EventHandler<DataServicePointsReceivedEventArgs> PointsReceived;
        public event EventHandler<DataServiceRawBufferEventArgs> RawBuffer;

        #region Services
        /// <summary>
        /// PlatformName must exist before _UpdatePlatformList runs, because that method asks it for
        /// the name, validity and power status of every configured index; the config service is
        /// given the same naming object.
        /// </summary>
        public DataService(IMonitorService monitorService, IConfigService configService) : base()
        {
            _MonitorService = monitorService;
            _ConfigService = configService;
            Dispatcher = Dispatcher.CurrentDispatcher;
            LiveSampleSource = new DataServiceLiveSampleSource(this);
            PlatformName = new _PlatformName(this);
            _ConfigService.PlatformName = PlatformName;

            _UpdatePlatformList();

            _MonitorService.Jump += _MonitorService_Jump;
            _MonitorService.PropertyChanged += _MonitorService_PropertyChanged;
            _ConfigService.Config.PropertyChanged += Config_PropertyChanged;

        }

        /// <summary>
        /// Handlers are unsubscribed first so none fires during teardown. The current platform and
        /// contexts are dropped next, then the monitor shim, and last the global measurement
        /// platform and its providers.
        /// </summary>
        protected override void Unlink()
        {
            _ConfigService.Config.PropertyChanged -= Config_PropertyChanged;
            _MonitorService.PropertyChanged -= _MonitorService_PropertyChanged;
            _MonitorService.Jump -= _MonitorService_Jump;

            ResetPlatform();
            _ExitContexts();

            if (_DBMonitorPlatform != null)
            {
                _DBMonitorPlatform.ShimPause -= _DBMonitorPlatform_ShimPause;
                _DBMonitorPlatform.ShimStop -= _DBMonitorPlatform_ShimStop;
                _DBMonitorPlatform.ShimStart -= _DBMonitorPlatform_ShimStart;
                _DBMonitorPlatform.Dispose();
                _DBMonitorPlatform = null;
            }
            _MonitorService.IsJumpRunning = false;

            ELTENOR.Measurement.Platform.Instance.Dispose();
            ELTENOR.Measurement.Platform.Instance.Dispose();
            ELTENOR.Measurement.Platform.Instance = null;
            ELTENOR.Measurement.Platform.DisposeProviders();
        }
        #endregion Services

        #region Plugins
        /// <summary>
        /// Nothing happens unless the activation is active; otherwise its flags are merged into the
        /// loaded plugin flags.
        /// </summary>
        public void SetActivation(ActivationUpdate activation)
        {
            if (!activation.IsActivated)
                return;

            LoadPlugins(activation.Flags);

        }
        private bool IsActivated { get; set; } = false;

        private bool IsPluginsLoaded { get; set; } = false;

        private ushort Flags { get; set; } = 0;
        /// <summary>
        /// Flags only accumulate. newflags holds the requested bits not yet set, and Flags becomes
        /// their union. For example, old 0b0011 and a request of 0b0110 give newflags 0b0100 and
        /// Flags 0b0111. Providers are set up only for the new bits; after the first load, a
        /// request that adds no bits returns before any setup.
        /// </summary>
        private void LoadPlugins(ushort flags)
        {
            var oldflags = Flags;
            var isloaded = IsPluginsLoaded;

                            
            if (flags == oldflags && isloaded)
                return;

            // The cast back to ushort is needed because the bitwise operators produce an int.
            var newflags = (ushort)(flags & ~oldflags);

            var allflags = Flags = (ushort)(newflags | oldflags);

            IsPluginsLoaded = true;

            Trace.TraceInformation("Plugin flags updated from {0} to {1}, using {2}", oldflags, allflags, newflags);

            if (isloaded && newflags == 0)
                return;

            ELTENOR.Measurement.Platform.SetupProviders(newflags);

            // Provider enablers are initialised later on the dispatcher, with config persistence
            // switched off while they are set and then restored to its previous value. The full
            // requested flags are passed here, not only the new bits.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                IConfigService service = _ConfigService;
                var persistall = service.IsPersistEnabled;

                service.IsPersistEnabled = false;

                ELTENOR.Measurement.Platform.InitProviderEnablers(service.Config.ProviderEnablers, flags);


                service.IsPersistEnabled = persistall;

                // Providers is read live from the measurement platform, so this notification tells
                // listeners to read it again.
                OnPropertyChanged("Providers");
            }));
        }
        #endregion Plugins

        #region Platform General
        private readonly Serilog.ILogger _log = Log.ForContext<DataService>();

        /// <summary>
        /// Null when no platform is configured; most capability properties below test it before
        /// reading anything else.
        /// </summary>
        private PlatformTask _TaskPlatform = null;
        public IPlatform PointSource => _TaskPlatform?.RawPlatform;

        public ILiveSampleSource LiveSampleSource { get; }

        public int PlatformCount => (_TaskPlatform == null) ? 0 : _TaskPlatform.PlatformCount;

        public int SamplingFrequency => _TaskPlatform?.SamplingFrequency ?? 0;

        private List<int> _PlatformMultiplexor = null;
        /// <summary>
        /// The setter ignores a value that ContentEquals matches and stores a ToList copy, so later
        /// edits to the caller's list do not leak in. The stored list is then pushed to the virtual
        /// platform, and the mapping change is announced.
        /// </summary>
        public List<int> PlatformMultiplexor
        {
            get => _PlatformMultiplexor;
            set
            {
                 // When no list is stored yet, the comparison is skipped and any value, including
                 // null, goes on to the reference check.
                 if (_PlatformMultiplexor != null && _PlatformMultiplexor.ContentEquals(value))
                         return;

                if (!SetPropertyOnReferenceChange(ref _PlatformMultiplexor, value?.ToList()))
                    return;

                _VirtualPlatform?.SetMuxList(PlatformMultiplexor);

                if (MappedPlatforms != null)
                    OnPropertyChanged(nameof(MappedPlatforms));
            }
        }

        public IReadOnlyList<PlatformInfo> PhysicalPlatforms => _TaskPlatform?.Platforms;

        /// <summary>
        /// Falls back to the physical list when there is no virtual platform, so mapped indexes
        /// then equal physical ones.
        /// </summary>
        public IReadOnlyList<PlatformInfo> MappedPlatforms => _VirtualPlatform?.MappedPlatforms ?? PhysicalPlatforms;

        /// <summary>
        /// A negative index or a missing list gives null; otherwise IndexedItemReadOnly looks up
        /// the entry at that position.
        /// </summary>
        public PlatformInfo GetPlatformInfo(int index, bool physical)
        {
            if (index < 0)
                return null;

            var platforms = physical ? PhysicalPlatforms : MappedPlatforms;
            if (platforms == null)
                return null;

            return platforms.IndexedItemReadOnly(index);
        }

        /// <summary>
        /// A known platform returns its Name. Otherwise indexes below -1 are clamped to -1 and the
        /// number is shown one-based, prefixed with bareUnknownPre when no physical list exists or
        /// initUnknownPre when one does; an empty or blank prefix gives the bare number. For
        /// example, index -5 without a prefix yields "0", and index 3 with "Invalid-" yields
        /// "Invalid-4".
        /// </summary>
        public string GetPlatformName(int index, bool physical, string initUnknownPre = null, string bareUnknownPre = null)
        {
            var info = GetPlatformInfo(index, physical);
            if (info != null)
                return info.Name;

            if (index < -1)
                index = -1;

            var pre = (PhysicalPlatforms == null) ? bareUnknownPre : initUnknownPre;
            if (!pre.IsEmptyOrWhiteSpace())
                return $"{pre}{index + 1}";

            return (++index).ToString();
        }

        /// <summary>
        /// A known physical index (zero or more) wins; otherwise the context index is resolved
        /// against the mapped list.
        /// </summary>
        public string GetPlatformName(int contextIdx, int physicalIdx, string initUnknownPre = null, string bareUnknownPre = null)
        {
            if (physicalIdx >= 0)
                return GetPlatformName(physicalIdx, physical: true);
            else
                return GetPlatformName(contextIdx, physical: false);
        }
        /// <summary>
        /// Before any physical list exists every index counts as valid; afterwards only an index
        /// with platform info does.
        /// </summary>
        public bool IsPlatformValid(int index, bool physical)
        {
            if (GetPlatformInfo(index, physical) != null)
                return true;

            if (PhysicalPlatforms == null)
                return true;

            return false;
        }
        /// <summary>
        /// Gives null when the index has no platform info.
        /// </summary>
        public PlatformPowerStatus GetPlatformPowerStatus(int index, bool physical)
        {
            return GetPlatformInfo(index, physical)?.PowerStatus;
        }


        /// <summary>
        /// The setter maps null back to the default, so PlatformConfig is never null when
        /// InitPlatform applies it.
        /// </summary>
        private PlatformConfig _PlatformConfig = Config.DefaultPlatformConfig;
        public PlatformConfig PlatformConfig
        {
            get => _PlatformConfig;
            set => SetProperty(ref _PlatformConfig, value ?? Config.DefaultPlatformConfig);
        }


        private DataServicePlatformEnum _PlatformType = DataServicePlatformEnum.None;
        public DataServicePlatformEnum PlatformType
        {
            get => _PlatformType;
            private set => SetProperty(ref _PlatformType, value);
        }

        public IPlatformName PlatformName { get; }

        /// <summary>
        /// Replaced as a whole array by _UpdatePlatformList; it is never edited in place.
        /// </summary>
        public DataServicePlatformItem[] PlatformList { get; private set; }

        /// <inheritdoc />
        public List<IPlatformProvider> Providers => ELTENOR.Measurement.Platform.GetProviders();
        /// <summary>
        /// The list is built from the configured count, not from the detected platforms. Entry -1
        /// "Auto" comes first, then one entry per configured index, resolved by physical index
        /// through PlatformName. For example, a configured count of 2 gives Auto, 0 and 1.
        /// </summary>
        private void _UpdatePlatformList()
        {
            var items = new List<DataServicePlatformItem>();

            items.Add(new DataServicePlatformItem(-1, "Auto", true, null));

            for (var index = 0; index < _ConfigService.Config.PlatformCount; index++)
            {
                items.Add(new DataServicePlatformItem(index, PlatformName.GetPlatformName(index), PlatformName.IsPlatformValid(index), PlatformName.GetPowerStatus(index)));
            }

            PlatformList = items.ToArray();
            OnPropertyChanged(nameof(PlatformList));
        }

        #endregion Platform General

        #region Platform Contexts
        /// <summary>
        /// One metadata entry per context index, built by InitFiles; SetPlatform clears it on every
        /// platform switch.
        /// </summary>
        private List<RecordingMetadata> _metaList = null;

        /// <summary>
        /// Body masses by context index, with nulls kept so the positions stay aligned with the
        /// contexts.
        /// </summary>
        private List<double?> _metaWeights
        {
            get
            {
                var metas = _metaList;
                if (metas == null)
                    return null;
                return metas.Select(meta => meta.BodyMass).ToList();
            }
        }

        /// <summary>
        /// Copies the list under its own lock so callers can iterate without holding it. With
        /// remove, the field is cleared before the copy, so later calls see no contexts while this
        /// caller still gets the detached ones. An empty list comes back as null, which every
        /// caller treats as none.
        /// </summary>
        private List<DataServiceContext> _GetSafeContexts(bool remove = false)
        {
            var contexts = _contexts;
            if (contexts == null)
                return null;

            if (remove)
                _contexts = null;

            var safecontexts = new List<DataServiceContext>();
            lock (contexts)
            {
                foreach (var context in contexts)
                {
                    safecontexts.Add(context);
                }
            }
            return safecontexts.Count == 0 ? null : safecontexts;
        }

        /// <summary>
        /// Looks up by context index under the list lock; out-of-range indexes give null.
        /// </summary>
        private DataServiceContext _GetContext(int index)
        {
            var contexts = _contexts;
            if (contexts == null)
                return null;

            lock (contexts)
            {
                if (index < 0 || index >= contexts.Count)
                    return null;
                return contexts[index];
            }
        }
        
        private int _GetContextCount()
        {
            var safecontexts = _GetSafeContexts();
            return safecontexts?.Count ?? 0;
        }

        /// <summary>
        /// Returns true only for the call that marks a context complete and leaves all of them
        /// complete, so _CompleteExit runs once per set of contexts. A missing or already complete
        /// context returns false.
        /// </summary>
        private bool _SetContextCompleted(int index)
        {
            var contexts = _contexts;
            if (contexts == null)
                return false;

            lock (contexts)
            {
                if (index < 0 || index >= contexts.Count)
                    return false;

                DataServiceContext current = contexts[index];
                if (current == null || current.IsCompleted)
                    return false;

                current.IsCompleted = true;

                return contexts.All((context) => context.IsCompleted);
            }
        }
        /// <summary>
        /// Returns false when there are no contexts, so a stop without contexts does not run
        /// _CompleteExit.
        /// </summary>
        private bool _CheckCompleted()
        {
            var contexts = _contexts;
            if (contexts == null)
                return false;

            lock (contexts)
            {
                return contexts.All((context) => context.IsCompleted);
            }
        }

        /// <summary>
        /// Builds count contexts numbered index to index + count - 1 and needs a raw platform. Each
        /// context gets the jump parameter for its index and a jump detector. Its Recording takes
        /// fields from the mapped platform info at that index; missing info gives a null data
        /// source and zero type and output.
        /// </summary>
        private List<DataServiceContext> _CreateContexts(int index, int count)
        {
            if (count < 1)
                return null;

            if (_TaskPlatform?.RawPlatform == null)
                return null;

            var newcontexts = new List<DataServiceContext>();
            for (int i = 0; i < count; i++)
            {
                var cidx = index + i;
                var context = new DataServiceContext(this, cidx, _GetDetectJumpTypeParam(cidx));
                newcontexts.Add(context);

                _EnsureJumpDetector(context);

                var rec = context.Recording;
                rec.SamplingFrequency = SamplingFrequency;
                var pinfo = GetPlatformInfo(context.Index, physical: false);
                rec.DataSource = pinfo?.DataSource;
                rec.RecordingType = pinfo?.PlatformType ?? 0;
                rec.RecordingOutput = pinfo?.PlatformOutput ?? 0;
                rec.RecordingInfo = ELTENOR.Library.Utils.AppInfo.Info.ClientInfo;
            }
            return newcontexts;
        }

        /// <summary>
        /// For each context this detaches the detector, optionally hands its buffer and file to
        /// RawBuffer subscribers, and then disposes it. RemoveDataBuffer runs before Dispose, so
        /// Dispose does not clear or delete what was handed on.
        /// </summary>
        private void _UnlinkContexts(List<DataServiceContext> safecontexts, bool invokeRawBuffer)
        {
            if (safecontexts == null)
                return;

            foreach (var context in safecontexts)
            {
                _RemoveJumpDetector(context);

                if (invokeRawBuffer)
                {
                    var dataBuffer = context.DataBuffer;
                    var recordingFile = context.RecordingFile;

                    // The handover happens only when someone is subscribed and there is a buffer
                    // or file to pass.
                    if (RawBuffer != null && (dataBuffer != null || recordingFile != null))
                    {
                        var platformIdx = context.Index;
                        context.RemoveDataBuffer();

                        // The subscriber is checked again on the dispatcher; if it is gone by
                        // then, the buffer is cleared instead of being passed on.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (RawBuffer != null)
                            {
                                RawBuffer.Invoke(this, new DataServiceRawBufferEventArgs(platformIdx, dataBuffer, recordingFile));
                                return;
                            }

                            dataBuffer.Clear();
                        }));
                    }
                }

                context.Dispose();
            }
        }

        /// <summary>
        /// Does nothing if the context already has a detector or there is no raw platform.
        /// Otherwise it marks the context incomplete, so completion waits for this detector, wires
        /// the detector's events, and applies the jump parameters and the weighing settings.
        /// </summary>
        private void _EnsureJumpDetector(DataServiceContext context)
        {
            if (context == null)
                return;

            if (context.JumpDetector != null)
                return;

            var platform = _TaskPlatform?.RawPlatform;
            if (platform == null)
                return;

            context.IsCompleted = false;

            var jumpDetector = new LiveJumpMonitor(context.Index);

            jumpDetector.LoadStart += _JumpDetector_LoadStart;
            jumpDetector.LoadEnd += _JumpDetector_LoadEnd;
            jumpDetector.JumpEnd += _JumpDetector_JumpEnd;
            jumpDetector.WeightUpdate += _JumpDetector_WeightUpdate;
            jumpDetector.Completed += _JumpDetector_Completed;
            jumpDetector.JumpTypeParam = context.JumpTypeParam;
            jumpDetector.Platform = platform;

            context.JumpDetector = jumpDetector;

            context.UpdateWeightResult();

            _UpdateContextWeighing(context);
        }

        /// <summary>
        /// Detaches the platform and the events in reverse order before disposing, then marks the
        /// context complete so it no longer holds up _CheckCompleted.
        /// </summary>
        private void _RemoveJumpDetector(DataServiceContext context)
        {
            var jumpDetector = context?.JumpDetector;
            if (jumpDetector == null)
                return;

            context.JumpDetector = null;

            jumpDetector.Platform = null;
            jumpDetector.Completed -= _JumpDetector_Completed;
            jumpDetector.WeightUpdate -= _JumpDetector_WeightUpdate;
            jumpDetector.JumpEnd -= _JumpDetector_JumpEnd;
            jumpDetector.LoadEnd -= _JumpDetector_LoadEnd;
            jumpDetector.LoadStart -= _JumpDetector_LoadStart;

            jumpDetector.Dispose();

            context.IsCompleted = true;

        }

        /// <summary>
        /// Assigns consecutive indexes starting at index. For example, inserting 2 contexts at
        /// position 1 renumbers the contexts that followed as 3, 4 and so on.
        /// </summary>
        private void _ReindexContexts(List<DataServiceContext> safecontexts, int index)
        {
            if (safecontexts == null)
                return;

            foreach (var context in safecontexts)
            {
                context.Index = index++;
            }

        }
        /// <summary>
        /// Existing contexts are always discarded first. New ones are created only for detectable
        /// (live or file) sources and only when ContextCount is at least 1.
        /// </summary>
        private void _InitContexts()
        {
            _ExitContexts();

            if (_TaskPlatform == null || !IsDetectable)
                return;

            var newcontexts = _CreateContexts(0, ContextCount);
            if (newcontexts == null)
                return;

            _contexts = newcontexts;
        }

        /// <summary>
        /// Resetting _hasData makes the next received batch raise FirstData again.
        /// </summary>
        private void _ExitContexts(bool invokeRawBuffer = false)
        {
            _hasData = false;
            _UnlinkContexts(_GetSafeContexts(remove:true), invokeRawBuffer);
        }

        /// <summary>
        /// Only resizes contexts that already exist, adding or removing at the end to match
        /// ContextCount. For example, 4 contexts and a count of 2 remove indexes 2 and 3.
        /// </summary>
        private void _UpdateContexts()
        {
            if (_contexts == null)
                return;

            var oldcount = _GetContextCount();
            var newcount = ContextCount;
            
            if (newcount > oldcount) 
            {
                _AddContexts(oldcount, newcount - oldcount);
            }
            else if (newcount < oldcount)
            {
                _RemoveContexts(newcount, oldcount - newcount);
            }
        }

        /// <summary>
        /// The new contexts are created outside the lock and then inserted; an index past the end
        /// aborts without inserting. Contexts after the insertion point are renumbered past the new
        /// block, and jump parameters are reassigned by position.
        /// </summary>
        private void _AddContexts(int index, int count)
        {
            if (index < 0 || count < 1)
                return;

            var contexts = _contexts;
            if (contexts == null)
                return;

            var newcontexts = _CreateContexts(index, count);
            if (newcontexts == null)
                return;

            List<DataServiceContext> shifted = null;
            lock (contexts)
            {
                if (index > contexts.Count)
                    return;

                if (index < contexts.Count)
                    shifted = contexts.GetRange(index, contexts.Count - index);

                contexts.InsertRange(index, newcontexts);
            }

            _ReindexContexts(shifted, index + count);
            _UpdateDetectJumpTypeParamContexts();
        }

        /// <summary>
        /// A range past the end aborts. The remaining later contexts are renumbered from index, the
        /// removed ones are unlinked without a RawBuffer handover, and jump parameters are
        /// reassigned.
        /// </summary>
        private void _RemoveContexts(int index, int count)
        {
            if (index < 0 || count < 1)
                return;

            var contexts = _contexts;
            if (contexts == null)
                return;

            List<DataServiceContext> removed;
            List<DataServiceContext> shifted = null;
            lock (contexts)
            {
                if (index + count > contexts.Count)
                    return;

                removed = contexts.GetRange(index, count);
                contexts.RemoveRange(index, count);

                if (index < contexts.Count)
                    shifted = contexts.GetRange(index, contexts.Count - index);
            }

            _ReindexContexts(shifted, index);
            _UnlinkContexts(removed, false);
            _UpdateDetectJumpTypeParamContexts();
        }

        private int _ContextCount = 0;

        /// <summary>
        /// In virtual mode the count follows VirtualPlatformCount and the stored value is only
        /// remembered; outside virtual mode, a change resizes the contexts at once.
        /// </summary>
        public int ContextCount
        {
            get => IsVirtual ? VirtualPlatformCount : _ContextCount;
            set
            {
                if (!SetProperty(ref _ContextCount, value))
                    return;

                if (IsVirtual)
                    return;

                _UpdateContexts();
            }
        }
        

        #endregion Platform Contexts

        #region Virtual Platforms

        private VirtualPlatform _VirtualPlatform = null;

        private const int VirtualPlatformCountLimit = 16;
        private int _VirtualPlatformCount = 0;

        /// <summary>
        /// Returns how many platforms were actually added, capped by the 16-platform limit. For
        /// example, with 14 existing, a request for 5 adds 2. When already virtual, matching
        /// contexts are inserted at index; on the first switch into virtual mode, contexts are
        /// resized to the new count instead.
        /// </summary>
        public int AddVirtualPlatforms(int index, int count)
        {
            if (count < 1 || index < 0 || index > VirtualPlatformCount)
                return 0;

            var headroom = VirtualPlatformCountLimit - VirtualPlatformCount;
            if (count > headroom)
                count = headroom;

            if (count < 1)
                return 0;

            IsVirtualChanging = true;

            var wasvirtual = IsVirtual;

            VirtualPlatformCount += count;
            _VirtualPlatform?.AddVirtualCount(index, count);

            if (_contexts != null)
            {
                if (wasvirtual)
                    _AddContexts(index, count);
                else
                    _UpdateContexts();
            }

            IsVirtualChanging = false;

            return count;
        }
        /// <summary>
        /// The count is capped at the platforms from index to the end. For example, 5 platforms
        /// with index 3 and count 4 remove 2. While still virtual the matching contexts are
        /// removed; if this ends virtual mode, contexts are resized back to the stored
        /// ContextCount.
        /// </summary>
        public int RemoveVirtualPlatforms(int index, int count)
        {
            if (count < 1 || index < 0 || index > VirtualPlatformCount)
                return 0;

            var residual = VirtualPlatformCount - index;
            if (count > residual)
                count = residual;

            if (count < 1)
                return 0;

            IsVirtualChanging = true;

            VirtualPlatformCount -= count;
            _VirtualPlatform?.RemoveVirtualCount(index, count);

            if (_contexts != null)
            {
                if (IsVirtual)
                    _RemoveContexts(index, count);
                else
                    _UpdateContexts();
            }

            IsVirtualChanging = false;

            return count;
        }

        public int VirtualPlatformCount
        {
            get => _VirtualPlatformCount;
            // A change also announces IsVirtual, VirtualPlatformIndex and ContextCount, which are
            // all derived from this count.
            private set => SetPropertyWithDependants(ref _VirtualPlatformCount, value, "IsVirtual,VirtualPlatformIndex,ContextCount");
        }

        private int _VirtualPlatformIndex = 0;
        /// <summary>
        /// Reads 0 outside virtual mode and -1 when the stored index is outside 0 to count - 1. The
        /// setter pushes the read-back value, so an out-of-range index reaches the virtual platform
        /// as -1.
        /// </summary>
        public int VirtualPlatformIndex
        {
            get
            {
                if (!IsVirtual)
                    return 0;

                var index = _VirtualPlatformIndex;

                if (index < 0 || index >= VirtualPlatformCount)
                    return -1;

                return index;
            }
            set
            {
                if (_VirtualPlatformIndex == value)
                    return;

                IsVirtualChanging = true;

                SetProperty(ref _VirtualPlatformIndex, value);
                if (_VirtualPlatform != null)
                    _VirtualPlatform.VirtualIndex = VirtualPlatformIndex;

                IsVirtualChanging = false;
            }
        }

        public bool IsVirtual => VirtualPlatformCount > 0;

        private bool IsVirtualChanging
        {
            get;
            set;
        } = false;


        #endregion Virtual Platforms

        public bool IsConfigured => _TaskPlatform != null;

        /// <summary>
        /// True for a configured platform that cannot record, which means the file or monitor
        /// sources.
        /// </summary>
        public bool IsFixed => _TaskPlatform != null && !IsRecordable;

        public bool IsStream => _TaskPlatform != null && IsRecordable;

        private bool _IsRecordable = false;
        /// <summary>
        /// A change also announces the properties derived from it.
        /// </summary>
        public bool IsRecordable
        {
            get => _IsRecordable;
            private set
            {
                if (!SetProperty(ref _IsRecordable, value))
                    return;

                OnPropertyChanged(nameof(IsFixed));
                OnPropertyChanged(nameof(IsStream));
                OnPropertyChanged(nameof(IsRecording));
                OnPropertyChanged(nameof(IsWeighable));
            }
        }

        private bool _IsDetectable = false;
        public bool IsDetectable
        {
            get => _IsDetectable;
            private set
            {
                if (!SetProperty(ref _IsDetectable, value))
                    return;

                OnPropertyChanged(nameof(IsPauseable));
                OnPropertyChanged(nameof(IsPaused));
            }
        }

        private bool _IsFileWeighable = false;
        public bool IsFileWeighable
        {
            get => _IsFileWeighable;
            private set
            {
                if (!SetProperty(ref _IsFileWeighable, value))
                    return;

                OnPropertyChanged(nameof(IsWeighable));
            }
        }

        public bool IsRecording => _TaskPlatform != null && IsRecordable && _TaskPlatform.IsRecording;

        public bool IsPauseable => _TaskPlatform != null && IsDetectable;

        public bool IsPaused => _TaskPlatform != null && IsDetectable && _TaskPlatform.IsPaused;

        /// <summary>
        /// True only while the monitor shim is the current platform and it is recording.
        /// </summary>
        public bool IsMonitoring => _TaskPlatform != null && SamePlatform(_DBMonitorPlatform) && _TaskPlatform.IsRecording;

        public bool IsWeighable => _TaskPlatform != null && (IsRecordable || IsFileWeighable);

        private List<JumpTypeParam> _DetectJumpTypeParams = null;
        /// <summary>
        /// A single parameter applies to every context; with several, each context takes the one at
        /// its own index through IndexedItem.
        /// </summary>
        private JumpTypeParam _GetDetectJumpTypeParam(int index)
        {
            var cols = DetectJumpTypeParams;
            if (cols == null || cols.Count < 1)
                return null;

            if (cols.Count == 1)
                return cols.FirstItem();

            return cols.IndexedItem(index);
        }
        
        /// <summary>
        /// Parameters are reassigned by list position, so this must run after any insert or removal
        /// that shifts the contexts.
        /// </summary>
        private void _UpdateDetectJumpTypeParamContexts()
        {
            var contexts = _GetSafeContexts();
            if (contexts == null)
                return;

            var index = 0;

            foreach (var context in contexts)
            {
                context.JumpTypeParam = _GetDetectJumpTypeParam(index++);
            }
        }
        /// <summary>
        /// Only a new list reference triggers reassignment; editing the current list in place does
        /// not reach the contexts.
        /// </summary>
        public List<JumpTypeParam> DetectJumpTypeParams
        {
            get => _DetectJumpTypeParams;
            set
            {
                if (!SetPropertyOnReferenceChange(ref _DetectJumpTypeParams, value))
                    return;

                _UpdateDetectJumpTypeParamContexts();
            }
        }

        /// <summary>
        /// Unless reuse is requested on a platform that is already live, the current platform is
        /// dropped. A platform is initialised when there is no task, the task wraps neither the
        /// global instance nor the current virtual platform, or the global instance is not
        /// initialised. A success is wrapped in a VirtualPlatform carrying the current virtual
        /// count, index and multiplexor. Returns whether the result is initialised.
        /// </summary>
        public bool InitPlatform(bool all, bool reuse, int samplingFrequency)
        {
            if (!reuse || PlatformType != DataServicePlatformEnum.Platform)
                ResetPlatform();

            IPlatform platform;

            if (_TaskPlatform == null
                || (_TaskPlatform.RawPlatform != ELTENOR.Measurement.Platform.Instance && _TaskPlatform.RawPlatform != _VirtualPlatform)
                || !ELTENOR.Measurement.Platform.Instance.IsInitialized)
            {
                // Switching to the live type with no platform first tears down any previous task
                // before the hardware is initialised.
                SetPlatform(DataServicePlatformEnum.Platform, null, false);

                platform = all ? ELTENOR.Measurement.Platform.InitializeAll()
                               : (ELTENOR.Measurement.Platform.Instance.Initialize() ? ELTENOR.Measurement.Platform.Instance : null);

                if (platform != null)
                    platform = new VirtualPlatform(platform, "Shared", false, true, VirtualPlatformCount, VirtualPlatformIndex, PlatformMultiplexor);
            }
            else
            {
                platform = _TaskPlatform.RawPlatform;
            }

            if (platform == null)
                return false;

            // Config, sampling frequency and output are applied before the platform is wrapped in
            // a task by SetPlatform.
            platform.Config = PlatformConfig;
            platform.SamplingFrequency = samplingFrequency;
            platform.Output = (RecordingOutput)31;

            SetPlatform(DataServicePlatformEnum.Platform, platform, false);

            // Logs the source platform count, each distinct non-blank data source, and the
            // sampling frequency.
            if (_VirtualPlatform != null)
            {
                OperationLog.SingleValue("PlatformCount", _VirtualPlatform.SourcePlatformCount, (OperationLevel)3);

                var datasources = _VirtualPlatform.Platforms
                    .Select(p => p?.DataSource)
                    .Where(ds => !ds.IsEmptyOrWhiteSpace())
                    .Distinct();

                foreach (var datasource in datasources)
                {
                    OperationLog.SingleValue("PlatformDataSource", datasource, (OperationLevel)3);
                }

                OperationLog.SingleValue("SamplingFrequency", samplingFrequency, (OperationLevel)3);
            }

            return platform.IsInitialized;
        }

        /// <summary>
        /// The shim is created once, at a sampling frequency of 1000 and with one platform per
        /// monitor jump count, and is then made the current platform; the method always returns
        /// true.
        /// </summary>
        public bool InitMonitor()
        {
            if (_DBMonitorPlatform == null)
            {
                _DBMonitorPlatform = new ShimPlatform("Database Monitor");
                _DBMonitorPlatform.ShimStart += _DBMonitorPlatform_ShimStart;
                _DBMonitorPlatform.ShimStop += _DBMonitorPlatform_ShimStop;
                _DBMonitorPlatform.ShimPause += _DBMonitorPlatform_ShimPause;

                _DBMonitorPlatform.SamplingFrequency = 1000;

                _DBMonitorPlatform.SetPlatformCount(_MonitorService.JumpCount);
            }

            SetPlatform(DataServicePlatformEnum.Monitor, _DBMonitorPlatform, false);

            return true;
        }

        /// <summary>
        /// A start while already recording is refused through e.Result. Otherwise IsJumpRunning is
        /// set false before true, so it always passes through false on the way to true.
        /// </summary>
        private void _DBMonitorPlatform_ShimStart(object sender, ShimResultEventArgs e)
        {
            if ((sender as ShimPlatform).IsRecording)
            {
                e.Result = false;
                return;
            }

            _MonitorService.IsJumpRunning = false;
            _MonitorService.IsJumpRunning = true;
        }
        
        private void _DBMonitorPlatform_ShimStop(object sender, ShimResultEventArgs e)
        {
            if (!(sender as ShimPlatform).IsRecording)
            {
                e.Result = false;
                return;
            }

            _MonitorService.IsJumpRunning = false;
        }
        
        /// <summary>
        /// Pausing the monitor is always refused.
        /// </summary>
        private void _DBMonitorPlatform_ShimPause(object sender, ShimResultEventArgs e)
        {
            e.Result = false;
        }
        
        /// <summary>
        /// A notification without a jump raises a null monitor jump. For a jump without a recording
        /// nothing is raised. Otherwise the recording's points are queued into the shim on the
        /// dispatcher ahead of the monitor jump, so they are added before JumpDetected is raised.
        /// </summary>
        private void _MonitorService_Jump(object sender, MonitorServiceJumpEventArgs e)
        {
            if (e.PlatformRecordingJump?.Jump == null)
            {
                Dispatcher.BeginInvoke(new Action(() => MonitorJump(null)));
                return;
            }

            var index = e.PlatformRecordingJump.PlatformIdx;
            var rec = e.PlatformRecordingJump.Recording;
            if (rec == null)
                return;

            var points = rec.GetDataPoints();
            var dbmp = _DBMonitorPlatform;
            if (dbmp != null && points != null && points.Count > 0)
            {                
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    dbmp.AddPoints(index, points);
                }));
            }

            Dispatcher.BeginInvoke(new Action(() => MonitorJump(e.PlatformRecordingJump)));
        }
        
        /// <summary>
        /// Keeps the shim's platform count equal to the monitor service's jump count.
        /// </summary>
        private void _MonitorService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName != nameof(IMonitorService.JumpCount))
                return;

            if (_DBMonitorPlatform == null)
                return;

            _DBMonitorPlatform.SetPlatformCount(_MonitorService.JumpCount);
        }

        /// <summary>
        /// A configured platform count change rebuilds the platform list, which is sized by the
        /// config.
        /// </summary>
        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "PlatformCount")
                return;

            _UpdatePlatformList();
        }
        

        /// <summary>
        /// Each path is opened as a FilePlatform and added to one CombiPlatform; files that cannot
        /// be read or are declined are skipped. The options dialog may appear only for the first
        /// accepted file, and later files copy its real-time, speed and weight-detection options. A
        /// frequency mismatch, a failed initialise or no platforms disposes the combination and
        /// rethrows. On success recording starts at once.
        /// </summary>
        public void InitFiles(string[] filePaths, IDataImportDialogService dialogService, bool optionsRequested)
        {
            var requested = optionsRequested;

            DataImportOptions ops = null;

            CombiPlatform combiplatform = new CombiPlatform();

            var metas = new List<RecordingMetadata>();           

            try
            {
                foreach (var fpath in filePaths)
                {
                    var platform = _InitFilePlatform(fpath, dialogService, requested);
                    if (platform == null)
                        continue;

                    combiplatform.AddChildPlatform(platform);

                    // The check starts with the second file and compares against the frequency
                    // stored from the files before it.
                    if (combiplatform.ChildCount > 1 && combiplatform.SamplingFrequency != platform.SamplingFrequency)
                        throw new InvalidOperationException("All files must use the same sampling frequency");

                    combiplatform.SamplingFrequency = platform.SamplingFrequency;

                    if (combiplatform.ChildCount == 1)
                    {
                        ops = platform.Options;
                        requested = false;
                    }
                    else
                    {
                        platform.Options.IsRealTime = ops.IsRealTime;
                        platform.Options.SpeedMultiplier = ops.SpeedMultiplier;
                        platform.Options.IsDetectWeight = ops.IsDetectWeight;
                    }

                    metas.Add(platform.Metadata);
                }

                if (!combiplatform.Initialize())
                    throw new Exception("Failed to initialise all supplied files");

                if (combiplatform.PlatformCount == 0)
                    throw new Exception("Failed to initialise any supplied files");
            }
            catch (Exception)
            {
                combiplatform.Dispose();
                throw;
            }

            // Metadata is expanded to one entry per child platform, paired by position. For
            // example, counts 2 and 1 with metadata A and B give A, A, B, matching the context
            // indexes.
            var mpaths = new List<RecordingMetadata>();

            var mi = -1;
            foreach (var cpc in combiplatform.ChildPlatformCounts)
            {
                if (++mi >= metas.Count)
                    break;

                var meta = metas[mi];
                for (int i = 0; i < cpc; i++)
                {
                    mpaths.Add(meta);
                }
            }

            SetPlatform(DataServicePlatformEnum.File, combiplatform, ops?.IsDetectWeight ?? false);

            _metaList = mpaths;

            // Set after SetPlatform, so weighing is wanted exactly when the first file's options
            // asked for weight detection.
            IsWeightWanted = IsFileWeighable;

            combiplatform.StartRecording();
        }

        /// <summary>
        /// Applies the import defaults: real time and weight detection are allowed but off, and
        /// multi-platform is on. If the file type cannot be determined, the current platform is
        /// reset, a PlatformError is queued and null is returned. Declining the options dialog also
        /// resets the platform and returns null.
        /// </summary>
        private FilePlatform _InitFilePlatform(string filePath, IDataImportDialogService dialogService, bool optionsRequested)
        {
            FilePlatform platform = new FilePlatform(filePath);

            var ops = platform.Options;
            ops.CanRealTime = true;
            ops.IsRealTime = false;
            ops.CanDetectWeight = true;
            ops.IsDetectWeight = false;
            ops.IsMultiPlatform = true;
            ops.IsRequested = optionsRequested;

            if (!platform.Check(filePath))
            {
                ResetPlatform();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    PlatformError?.Invoke(this, new DataServicePlatformErrorEventArgs(DataServicePlatformEnum.File,
                        new MuxedSamplingErrorEventArgs(-1, "Cannot determine the file type from it's content.", null, true, -1)));
                }));
                platform.Dispose();
                return null;
            }

            if (ops.CanChange)
            {
                if (!dialogService.ShowDataImportOptionsDialog(ops))
                {
                    ResetPlatform();
                    platform.Dispose();
                    return null;
                }
            }

            platform.UpdateOptions();
            return platform;
        }

        public void InitNone()
        {
            ResetPlatform();
        }

        /// <summary>
        /// Passes the release on to the current task, if there is one.
        /// </summary>
        public void Release()
        {
            _TaskPlatform?.Release();
        }

        /// <summary>
        /// With no task, only null matches. Otherwise it is true when the task or the current
        /// virtual platform recognises the given platform.
        /// </summary>
        private bool SamePlatform(ELTENOR.Measurement.IPlatform platform)
        {
            if (_TaskPlatform == null)
                return platform == null;

            if (_TaskPlatform.IsPlatform(platform))
                return true;

            if (_VirtualPlatform != null && _VirtualPlatform.IsPlatform(platform))
                return true;

            return false;
        }

        private void ResetPlatform()
        {
            SetPlatform(DataServicePlatformEnum.None, null, false);
        }

        /// <summary>
        /// The same platform and type only refresh the platform list. Otherwise the old task is
        /// stopped, unsubscribed and disposed, the flags and weigh state are reset, and a new task
        /// is wrapped and subscribed. Notifications are raised at the end so listeners see the
        /// finished state.
        /// </summary>
        private void SetPlatform(DataServicePlatformEnum type, ELTENOR.Measurement.IPlatform platform, bool isFileWeighable)
        {
            if (SamePlatform(platform) && type == PlatformType)
            {
                if (platform != null) 
                    _UpdatePlatformList();

                return;
            }

            if (platform != null) 
                _ExitContexts();

            if (_TaskPlatform != null)
            {
                if (_TaskPlatform.IsRecording)
                {
                    _StopSampling();
                }

                _TaskPlatform.Zeroed -= _Platform_Zeroed;
                _TaskPlatform.Zeroing -= _Platform_Zeroing;
                _TaskPlatform.Initialised -= _Platform_Initialised;
                _TaskPlatform.Initialising -= _Platform_Initialising;
                _TaskPlatform.PropertyChanged -= _Platform_PropertyChanged;
                _TaskPlatform.Exception -= _Platform_Exception;

                var rawplatform = _TaskPlatform.RawPlatform;
                
                rawplatform.StartedRecording -= _Platform_StartedRecording;
                rawplatform.PausedRecording -= _Platform_PausedRecording;
                rawplatform.StoppedRecording -= _Platform_StoppedRecording;
                rawplatform.PointsReceived -= _Platform_PointsReceived;
                rawplatform.StatusUpdated -= _Platform_StatusUpdated;
                rawplatform.SamplingError -= _Platform_SamplingError;
                rawplatform.SamplingAction -= _Platform_SamplingAction;

                _TaskPlatform.Dispose();

                _TaskPlatform = null;
                // The virtual platform and the weight detector belong to the old task and are
                // dropped with it.
                _VirtualPlatform = null;
                _WeightDetector = null;
            }

            PlatformType = type;

            // Live platforms record and detect, files only detect, and the monitor does neither.
            IsRecordable = type == DataServicePlatformEnum.Platform;
            IsDetectable = type == DataServicePlatformEnum.Platform || type == DataServicePlatformEnum.File;
            IsFileWeighable = isFileWeighable;

            _metaList = null;
            // The backing field is written directly, bypassing the setter, so no weight Action
            // event is queued for this reset.
            _WeighState = WeighStateTypeEnum.Inactive;
            OnPropertyChanged(nameof(WeighState));
            OnPropertyChanged(nameof(IsWeighing));
            
            if (platform != null)
            {
                _VirtualPlatform = platform as VirtualPlatform;
                // A file platform is owned by the task and disposed with it; only live hardware is
                // zeroed when it is initialised.
                _TaskPlatform = new PlatformTask(platform, disposable: type == DataServicePlatformEnum.File, autoZero: type == DataServicePlatformEnum.Platform);                               

                var rawplatform = _TaskPlatform.RawPlatform;

                rawplatform.StartedRecording += _Platform_StartedRecording;
                rawplatform.PausedRecording += _Platform_PausedRecording;
                rawplatform.StoppedRecording += _Platform_StoppedRecording;
                rawplatform.SamplingAction += _Platform_SamplingAction;
                rawplatform.SamplingError += _Platform_SamplingError;
                rawplatform.StatusUpdated += _Platform_StatusUpdated;
                rawplatform.PointsReceived += _Platform_PointsReceived;
                _TaskPlatform.PropertyChanged += _Platform_PropertyChanged;
                _TaskPlatform.Initialising += _Platform_Initialising;
                _TaskPlatform.Initialised += _Platform_Initialised;
                _TaskPlatform.Zeroing += _Platform_Zeroing;
                _TaskPlatform.Zeroed += _Platform_Zeroed;
                _TaskPlatform.Exception += _Platform_Exception;


                // A weight detector is created only when weighable, which for a new task means a
                // live platform or a file with weight detection; it uses the platform's sampling
                // frequency.
                _WeightDetector = IsWeighable ? new WeightDetector(platform.SamplingFrequency, WeightDetectorOptions) : null;

            }

            OnPropertyChanged(nameof(IsConfigured));
            OnPropertyChanged(nameof(IsFixed));
            OnPropertyChanged(nameof(IsStream));
            OnPropertyChanged(nameof(IsRecording));
            OnPropertyChanged(nameof(IsPauseable));
            OnPropertyChanged(nameof(IsPaused));
            OnPropertyChanged(nameof(IsMonitoring));
            OnPropertyChanged(nameof(IsWeighable));
            OnPropertyChanged(nameof(PointSource));
            OnPropertyChanged(nameof(LiveSampleSource));
            OnPropertyChanged(nameof(PlatformCount));
            OnPropertyChanged(nameof(PhysicalPlatforms));

            if (platform != null)
                _UpdatePlatformList();

            OnPropertyChanged(nameof(PlatformName));
            OnPropertyChanged(nameof(MappedPlatforms));
        }

        public bool Start() => _StartSampling();
        public bool Stop() => _StopSampling();
        public void Pause(bool pause = true) => _PauseSampling(pause);

        /// <summary>
        /// Refuses when there is no task or it is already recording; otherwise it initialises,
        /// starts, and clears any pause left over.
        /// </summary>
        private bool _StartSampling()
        {
            if (_TaskPlatform == null || _TaskPlatform.IsRecording)
            {
                return false;
            }

            _TaskPlatform.Initialize();
            _TaskPlatform.StartRecording();
            _TaskPlatform.PauseRecording(false);

            return true;
        }
        /// <summary>
        /// Only live and file sources can pause; the result tells whether the request was passed
        /// on.
        /// </summary>
        private bool _PauseSampling(bool pause)
        {
            if (!IsPauseable)
            {
                return false;
            }

            _TaskPlatform?.PauseRecording(pause);

            return true;
        }
        /// <summary>
        /// Unpausing after the stop means the next start does not begin in a paused state.
        /// </summary>
        private bool _StopSampling()
        {
            if (_TaskPlatform == null || !_TaskPlatform.IsRecording)
            {
                return false;
            }

            _TaskPlatform?.StopRecording();

            _PauseSampling(false);

            return true;
        }

        private ELTENOR.Library.Locker _pointsReceivedLocker { get; } = new ELTENOR.Library.Locker("DataServicePointsReceived");

        /// <summary>
        /// Point batches waiting for the dispatcher; null means no merge call is pending.
        /// </summary>
        private List<PointsReceivedEventArgs> _pointsReceivedQueue = null;

        #region WeightMeta
        private WeightDetector _WeightDetector = null;

        private WeightDetectorOptions _WeightDetectorOptions = null;
        /// <summary>
        /// Pushed into an existing detector at once; SetPlatform passes the current options to any
        /// detector it creates.
        /// </summary>
        public WeightDetectorOptions WeightDetectorOptions
        {
            get => _WeightDetectorOptions;
            set
            {
                if (!SetProperty(ref _WeightDetectorOptions, value))
                    return;

                if (_WeightDetector == null)
                    return;

                _WeightDetector.Options = WeightDetectorOptions;
            }
        }

        private bool _IsWeightWanted = false;

        /// <summary>
        /// The side effects run even when the value is unchanged. Turning it on during a weighable
        /// recording makes weighing Active, while off or not weighable resets the state. Every
        /// context's detector is updated either way.
        /// </summary>
        public bool IsWeightWanted
        {
            get => _IsWeightWanted;
            set
            {
                SetProperty(ref _IsWeightWanted, value);

                if (IsWeightWanted && IsWeighable)
                {
                    if (IsRecording)
                        WeighState = WeighStateTypeEnum.Active;
                }
                else
                {
                    ResetWeighState();
                }

                _UpdateContextsWeighing(_GetSafeContexts());
            }
        }

        private WeighStateTypeEnum _WeighState;

        /// <summary>
        /// Each change queues an Action event mapped from the new state; Inactive and any state not
        /// listed map to WeightUnwanted.
        /// </summary>
        public WeighStateTypeEnum WeighState
        {
            get => _WeighState;
            private set
            {
                if (!SetProperty(ref _WeighState, value))
                    return;

                OnPropertyChanged(nameof(IsWeighing));

                var action = DataServiceActionEnum.WeightUnwanted;
                switch (value)
                {
                    case WeighStateTypeEnum.Active:
                        action = DataServiceActionEnum.WeightStarted;
                        break;
                    case WeighStateTypeEnum.Stopped:
                        action = DataServiceActionEnum.WeightStopped;
                        break;
                    case WeighStateTypeEnum.Partial:
                        action = DataServiceActionEnum.WeightPartial;
                        break;
                    case WeighStateTypeEnum.Complete:
                        action = DataServiceActionEnum.WeightComplete;
                        break;
                }

                var type = PlatformType;
                Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(action, type, -1))));
            }
        }

        public bool IsWeighing => WeighState == WeighStateTypeEnum.Active || WeighState == WeighStateTypeEnum.Partial;

        /// <summary>
        /// While weighing, the state collapses to Complete or Stopped from the context results,
        /// with Partial not allowed; otherwise it becomes Inactive. For example, 2 contexts with
        /// one valued result give Stopped.
        /// </summary>
        private void ResetWeighState()
        {
            WeighState = IsWeighing ? _GetContextWeightsState(allowPartial: false) : WeighStateTypeEnum.Inactive;
        }

        #endregion WeightMeta


        #region Platform Event Handlers

        /// <summary>
        /// Only the listed task properties are re-raised, some under the service's own names.
        /// </summary>
        private void _Platform_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_TaskPlatform.IsRecording):
                    OnPropertyChanged(nameof(IsRecording));
                    OnPropertyChanged(nameof(IsMonitoring));
                    break;
                case nameof(_TaskPlatform.IsPaused):
                case nameof(_TaskPlatform.PlatformCount):
                    OnPropertyChanged(e.PropertyName);
                    break;
                // A new physical list changes names, validity and the mapped view, so all of them
                // are refreshed.
                case nameof(_TaskPlatform.Platforms):
                    OnPropertyChanged(nameof(PhysicalPlatforms));
                    _UpdatePlatformList();
                    OnPropertyChanged(nameof(PlatformName));
                    OnPropertyChanged(nameof(MappedPlatforms));
                    break;
                case nameof(MappedPlatforms):
                    OnPropertyChanged(nameof(MappedPlatforms));
                    break;
                case nameof(_TaskPlatform.SamplingFrequency):
                    // Keeps the weight detector's frequency in step with the platform.
                    if (_WeightDetector != null)
                        _WeightDetector.SamplingFrequency = SamplingFrequency;
                    break;
            }
        }
        /// <summary>
        /// The type is read when the event fires, not when the dispatcher runs, so the event
        /// reports the platform that raised it even if it has been switched since; the handlers
        /// below do the same.
        /// </summary>
        private void _Platform_Initialising(object sender, EventArgs e)
        {
            var type = PlatformType;
            Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.Initialising, type, -1))));
        }
        private void _Platform_Initialised(object sender, EventArgs e)
        {
            var type = PlatformType;
            Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.Initialised, type, -1))));
        }
        private void _Platform_Zeroing(object sender, EventArgs e)
        {
            var type = PlatformType;
            Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.Zeroing, type, -1))));
        }
        private void _Platform_Zeroed(object sender, EventArgs e)
        {
            var type = PlatformType;
            Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.Zeroed, type, -1))));
        }
        /// <summary>
        /// The exception is logged and then reported as an aborting error that is not tied to any
        /// platform (index -1).
        /// </summary>
        private void _Platform_Exception(object sender, ExceptionEventArgs e)
        {
            Trace.TraceError("DataService platform exception - " + e.Exception?.Message);
            _log.Error(e.Exception, "DataService platform exception - {Error}", e.Exception?.Message ?? "");

            var type = PlatformType;
            Dispatcher.BeginInvoke(new Action(() => PlatformError?.Invoke(this, new DataServicePlatformErrorEventArgs(type, new MuxedSamplingErrorEventArgs(-1, null, e.Exception, true, -1)))));
        }

        /// <summary>
        /// Cleared at each recording start and by _ExitContexts; the first received batch sets it
        /// and raises FirstData.
        /// </summary>
        private bool _hasData = false;

        /// <summary>
        /// Contexts are rebuilt for every recording. Weighing turns Active on the dispatcher if it
        /// is wanted, possible, and not already running.
        /// </summary>
        private void _Platform_StartedRecording(object sender, EventArgs e)
        {
            _hasData = false;
            var type = PlatformType;

            Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.Started, type, -1))));

            _InitContexts();

            if (IsWeightWanted && IsWeighable && !IsWeighing)
                Dispatcher.BeginInvoke(new Action(() => WeighState = WeighStateTypeEnum.Active));
        }
        private void _Platform_PausedRecording(object sender, PausedRecordingEventArgs e)
        {
            var type = PlatformType;
            var action = e.Paused ? DataServiceActionEnum.Paused : DataServiceActionEnum.Unpaused;
            Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(action, type, -1))));
        }
        
        /// <summary>
        /// Recording ends by itself here only if every context is already complete. Otherwise
        /// _CompleteExit waits for the remaining detectors' Completed events.
        /// </summary>
        private void _Platform_StoppedRecording(object sender, EventArgs e)
        {
            var type = PlatformType;

            Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.Stopped, type, -1))));

            if (!_CheckCompleted())
                return;

            _CompleteExit();
        }

        /// <summary>
        /// Logs one-based context and platform numbers with the resolved name, then forwards the
        /// multiplexed form on the dispatcher.
        /// </summary>
        private void _Platform_SamplingAction(object sender, SamplingActionEventArgs e)
        {
            var physicalindex = e.PhysicalPlatformIndex();
            var pname = GetPlatformName(e.PlatformIdx, physicalindex);            
            Trace.TraceInformation($"DataService context {e.PlatformIdx + 1}, platform {physicalindex + 1} '{pname}' - {e.Action}");
            Dispatcher.BeginInvoke(new Action(() => SamplingAction?.Invoke(this, e.ToMuxed())));
            
        }
        /// <summary>
        /// The message falls back from the event's text to the exception's message, then to
        /// "Unknown sampling error". If the exception's message differs, it is wrapped so the final
        /// exception carries that text. For example, message "timeout" with an inner "I/O"
        /// exception becomes Exception("timeout", inner).
        /// </summary>
        private void _Platform_SamplingError(object sender, SamplingErrorEventArgs e)
        {
            var physicalindex = e.PhysicalPlatformIndex();
            string pname = GetPlatformName(e.PlatformIdx, physicalindex);
            var ex = e.ErrorException ?? new Exception(e.ErrorMessage ?? "");

            var emsg = e.ErrorMessage.IsEmptyOrWhiteSpace() ? ex.Message : e.ErrorMessage;
            if (emsg.IsEmptyOrWhiteSpace())
                emsg = "Unknown sampling error";

            Trace.TraceError($"DataService sampling error for context {e.PlatformIdx + 1}, platform {physicalindex + 1} '{pname}' - {emsg}");
            _log.Error(ex, "DataService sampling error for {Platform} - {Error}", pname, emsg);

            if (ex.Message != emsg)
                ex = new Exception(emsg, ex);

            var type = PlatformType;
            Dispatcher.BeginInvoke(new Action(() => PlatformError?.Invoke(this,new DataServicePlatformErrorEventArgs(type, new MuxedSamplingErrorEventArgs(e.PlatformIdx, e.ErrorMessage, ex, e.SamplingAborted, physicalindex)))));
        }
        /// <summary>
        /// The platform list is rebuilt on the dispatcher because its entries carry the power
        /// status that just changed.
        /// </summary>
        private void _Platform_StatusUpdated(object sender, ELTENOR.Platform.StatusUpdatedEventArgs e)
        {
            var physicalindex = e.PhysicalPlatformIndex();
            var pname = GetPlatformName(e.PlatformIdx, physicalindex);
            Trace.TraceInformation($"DataService status for context {e.PlatformIdx + 1}, platform {physicalindex + 1} '{pname}' - {e.PowerStatus}");

            var type = PlatformType;
            Dispatcher.BeginInvoke(new Action(() => 
            {
                _UpdatePlatformList();
                StatusUpdated?.Invoke(this, new DataServiceStatusUpdateEventArgs(type, e.ToMuxed()));
            }));
        }

        /// <summary>
        /// Raises FirstData once per recording and RecordingStarted once per context. It queues the
        /// batch for a merged UI update and appends the points to the context buffer.
        /// </summary>
        private void _Platform_PointsReceived(object sender, PointsReceivedEventArgs e)
        {
            DataServiceContext context;

            using (TimerStats.Monitor("DataService-PointsReceived-Handler"))
            {
                if (!_hasData)
                {
                    _hasData = true;
                    var type = PlatformType;
                    Dispatcher.BeginInvoke(new Action(() => Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.FirstData, type, -1))));
                }

                context = _GetContext(e.PlatformIdx);
                if (context != null && !context.IsStarted)
                {
                    var recording = context.Recording;

                    context.IsStarted = true;

                    recording.SetRecordedUtc(DateTime.UtcNow);
                    // Listeners get a copy stamped with the start time, not the live Recording,
                    // whose Duration keeps changing as points arrive.
                    var recordingcopy = recording.DeepCopyTo(new Recording(Guid.Empty), false, false, true, false, false);
                    Dispatcher.BeginInvoke(new Action(() => RecordingStarted?.Invoke(this, new DataServiceRecordingEventArgs(new PlatformRecording(e.PlatformIdx, recordingcopy)))));
                }

                // Only the batch that creates the queue schedules a dispatcher call. Later batches
                // join it until the dispatcher takes the queue, so many batches become a single
                // merge.
                var first = false;

                using (_pointsReceivedLocker.Lock())
                {
                    if (_pointsReceivedQueue == null)
                    {
                        first = true;
                        _pointsReceivedQueue = new List<PointsReceivedEventArgs>();
                    }

                    _pointsReceivedQueue.Add(e);
                }



                if (first)
                {

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        List<PointsReceivedEventArgs> merged = null;
                        using (TimerStats.Monitor("DataService-PointsReceived-UI-Merge"))
                        {
                            List<PointsReceivedEventArgs> queue;

                            using (_pointsReceivedLocker.Lock())
                            {
                                // The queue is swapped out under the lock, so a batch arriving
                                // during the merge starts a new queue and schedules another call.
                                queue = _pointsReceivedQueue;
                                _pointsReceivedQueue = null;
                            }

                            if (queue == null)
                                return;

                            // The queued batches are combined with MuxMerge; each merged result is
                            // then converted to live points and raised separately.
                            merged = queue.MuxMerge();
                        }

                        foreach (var m in merged)
                        {
                            IList<ILiveSamplePoint> livedata;

                            using (TimerStats.Monitor("DataService-PointsReceived-UI-Convert"))
                            {
                                livedata = m.DataPoints.Select<DataPoint, ILiveSamplePoint>((dp) => new LiveSamplePoint(dp)).ToList();
                            }

                            using (TimerStats.Monitor("DataService-PointsReceived-UI-Events"))
                            {
                                PointsReceived?.Invoke(this, new DataServicePointsReceivedEventArgs(m.PlatformIdx, livedata, m.PhysicalPlatformIndex()));
                            }
                        }
                    }));
                }
            }
            
            using (TimerStats.Monitor("DataService-PointsReceived-Append"))
            {
                // Without a context (no detection, or an index out of range) the points are only
                // shown, not stored.
                if (context == null)
                    return;

                context.AppendPoints(e.DataPoints);
            }
        }

        private void _JumpDetector_LoadStart(object sender, LoadStartEventArgs e)
        {
            var context = _GetContext(e.PlatformIdx);

            if (context != null)
                context.IsLoaded = true;            
        }

        private void _JumpDetector_LoadEnd(object sender, LoadEndEventArgs e)
        {
            var context = _GetContext(e.PlatformIdx);

            if (context != null)
                context.IsLoaded = false;
        }

        private void _JumpDetector_JumpEnd(object sender, JumpEndEventArgs e)
        {            
            EvaluateJump(e, _GetContext(e.PlatformIdx));
        }

        /// <summary>
        /// While the points are sliced, a copy buffer holds new incoming points so the buffer stays
        /// put; it is flushed whether or not the slice throws. The jump is evaluated on a copy of
        /// the recording. Jumps with no trials, and evaluation errors, are dropped without any
        /// event.
        /// </summary>
        private void EvaluateJump(JumpEndEventArgs e, DataServiceContext context)
        {
            var srcrecording = context?.Recording;
            var jumptype = e.JumpType;

            var jumpDetector = context?.JumpDetector;

            if (context == null || srcrecording == null || jumptype == null || jumpDetector == null)
                return;

            ISampleList<DataPoint> points;

            try
            {
                context.CreateCopyBuffer();

                points = context.ExtractPoints(e.StartTime, e.EndTime);

                context.RemoveCopyBuffer();
            }
            catch (Exception)
            {
                context.RemoveCopyBuffer();
                return;
            }

            if (points == null)
                return;

            Recording recordingcopy;
            Jump jump;
            try
            {
                recordingcopy = srcrecording.DeepCopyTo(new Recording(Guid.Empty), false, false, true, false, false);

                var jumptypeparam = context.JumpTypeParam;

                // The configured parameter value is used only when the detected type matches the
                // context's type; otherwise the type's default is used if it takes one. For
                // example, a configured type with value 30 detected as that type uses 30.
                var extraValue = (jumptype == jumptypeparam?.JumpType) ? jumptypeparam?.JumpParamValue : null;
                if (!extraValue.HasValue && jumptype.HasJumpParam)
                    extraValue = jumptype.JumpParamDefaultValue;

                jump = EvaluatorFactory.GenerateJump(points, recordingcopy, jumptype, e.Limb, e.StartTime, e.EndTime, SamplingFrequency, jumpDetector.AnyWeight, extraValue);
                if (jump == null || jump.Trials.Count == 0)
                    return;

                Dispatcher.BeginInvoke(new Action(() => JumpDetected?.Invoke(this, new DataServiceJumpEventArgs(new PlatformRecordingJump(e.PlatformIdx, recordingcopy, jump), isComplete: e.IsComplete))));
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// A weight of zero or less sends a null result; otherwise it sends an accepted result at
        /// full progress with no asymmetry or instability.
        /// </summary>
        private void AcceptWeight(double weight, int platformIdx)
        {
            var result = (weight <= 0) ? null : new WeightResult(WeightResultTypeEnum.Accepted, null, null, weight, asymmetry: 0, progress: 100, instability: 0);

            Dispatcher.BeginInvoke(new Action(() => WeightUpdate?.Invoke(this, new DataServiceWeightResultEventArgs(platformIdx, result))));
        }

        /// <summary>
        /// Gives the detector the shared weight detector and the wanted flags. For sources that are
        /// not file-weighable, a positive body mass from file metadata at the context index is set
        /// as the accepted weight; a missing or null mass becomes -1 and is skipped.
        /// </summary>
        private void _UpdateContextWeighing(DataServiceContext context)
        {
            var jumpDetector = context?.JumpDetector;
            if (jumpDetector == null)
                return;

            var weightDetector = _WeightDetector;
            jumpDetector.WeightDetector = weightDetector;

            var isWeightWanted = IsWeightWanted && IsWeighable;
            jumpDetector.IsWeightWanted = isWeightWanted;
            jumpDetector.IsWeightActive = isWeightWanted;

            if (IsFileWeighable)
                return;

            var weights = _metaWeights;
            var weight = weights?.ElementAtOrDefault(context.Index) ?? -1;
            if (weight <= 0)
                return;

            jumpDetector.SetAcceptedWeight(weight);
        }
        private void _UpdateContextsWeighing(List<DataServiceContext> safecontexts)
        {            
            if (safecontexts == null)
                return;

            foreach (var context in safecontexts)
            {
                _UpdateContextWeighing(context);
            }
        }
        /// <summary>
        /// The result is always forwarded. Only an accepted result recomputes the state with
        /// Partial allowed, and the new state is applied on the dispatcher. For example, one of two
        /// contexts accepted gives Partial.
        /// </summary>
        private void _JumpDetector_WeightUpdate(object sender, WeightResultEventArgs e)
        {
            var context = _GetContext(e.PlatformIdx);
            context?.UpdateWeightResult();

            Dispatcher.BeginInvoke(new Action(() => WeightUpdate?.Invoke(this, new DataServiceWeightResultEventArgs(e.PlatformIdx, e.Result))));

            if (e.Result == null || !e.Result.IsAccepted)
                return;

            var state = _GetContextWeightsState(allowPartial: true);

            Dispatcher.BeginInvoke(new Action(() => WeighState = state));
        }

        private void _JumpDetector_Completed(object sender, LiveJumpEventArgs e)
        {
            // Only the call that completes the last context goes on to _CompleteExit.
            if (!_SetContextCompleted(e.PlatformIdx))
                return;

            _CompleteExit();
        }

        /// <summary>
        /// Builds each context's recording file on the calling thread. Then, on the dispatcher, it
        /// settles the weigh state, hands the buffers to RawBuffer while disposing the contexts,
        /// and raises Completed.
        /// </summary>
        private void _CompleteExit()
        {
            var type = PlatformType;

            var safecontexts = _GetSafeContexts();
            if (safecontexts != null)
            {
                foreach (var context in safecontexts)
                {
                    context.SetRecordingFile();
                                        
                }
            }

            Dispatcher.BeginInvoke(new Action(() => 
            {
                ResetWeighState();
                _ExitContexts(invokeRawBuffer:true);

                Action?.Invoke(this, new DataServiceActionEventArgs(DataServiceActionEnum.Completed, type, -1));
            }));
        }
        #endregion Platform Event Handlers


        #region Monitor handlers 

        /// <summary>
        /// Raises JumpDetected for every monitor notification, including null, as a complete
        /// monitor jump. For a real one it then posts the weight; a jump without Jump gives weight
        /// 0, which AcceptWeight turns into a null result.
        /// </summary>
        private void MonitorJump(PlatformRecordingJump jump)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                JumpDetected?.Invoke(this, new DataServiceJumpEventArgs(jump, isMonitor: true, isReprocessed: false, isComplete: true))));

            if (jump == null)
            {
                return;
            }

            double weight = (jump.Jump == null) ? 0 : jump.Jump.Weight;
            
            AcceptWeight(weight, jump.PlatformIdx);
        }
        #endregion Monitor handlers 

        #region Reprocess_Methods
        /// <summary>
        /// Runs detection again, away from the live stream, on a copy of the recording using a
        /// temporary LiveJumpMonitor. Each jump is evaluated like a live one but marked
        /// reprocessed. The method completes when manual detection ends and the detector is
        /// disposed.
        /// </summary>
        public async Task Redetect(int platformIdx, Recording recording, ISampleList<DataPoint> dataPoints, double acceptedWeight)
        {
            if (recording == null || dataPoints == null)
                return;

            var srcRecording = recording.CopyRecord(EntityPart.Data);
            var dataBuffer = dataPoints;

            using (LiveJumpMonitor jumpDetector = new LiveJumpMonitor(platformIdx))
            {
                // The jump parameter is looked up by the given platform index, the same rule the
                // live contexts use.
                JumpTypeParam jtp = _GetDetectJumpTypeParam(platformIdx);

                Action<object, JumpEndEventArgs> handler = (object sender, JumpEndEventArgs e)=> 
                {
                    var jumptype = e.JumpType;
                    if (jumptype == null)
                        return;

                    // Locking the recording copy makes handler calls evaluate one jump at a time.
                    lock (srcRecording)
                    {
                        var startindex = dataBuffer.IndexByTime(e.StartTime);
                        var endindex = dataBuffer.IndexByTime(e.EndTime);
                        if (startindex >= endindex)
                        {
                            return;
                        }

                        try
                        {
                            var recordingcopy = srcRecording.DeepCopyTo(new Recording(Guid.Empty), false, false, true, false, false);

                            var extraValue = (jumptype == jtp?.JumpType) ? jtp?.JumpParamValue : null;
                            if (!extraValue.HasValue && jumptype.HasJumpParam)
                            {
                                extraValue = jumptype.JumpParamDefaultValue;
                            }

                            var jump = EvaluatorFactory.GenerateJump(dataBuffer.Slice(startindex, endindex - startindex + 1), recordingcopy, jumptype, e.Limb, e.StartTime, e.EndTime, SamplingFrequency, jumpDetector.AnyWeight, extraValue);
                            if (jump == null || jump.Trials.Count == 0)
                            {
                                return;
                            }

                            Dispatcher.BeginInvoke(new Action(() => JumpDetected?.Invoke(this, new DataServiceJumpEventArgs(new PlatformRecordingJump(e.PlatformIdx, recordingcopy, jump), isReprocessed: true, isComplete: e.IsComplete))));
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                };

                jumpDetector.JumpEnd += new EventHandler<JumpEndEventArgs>(handler.Invoke);
                jumpDetector.JumpTypeParam = jtp;
                // Only a positive weight is set on the detector as the accepted weight.
                if (acceptedWeight > 0)
                {
                    jumpDetector.SetAcceptedWeight(acceptedWeight);
                }

                await jumpDetector.ManualDetectAsync(dataBuffer, srcRecording.SamplingFrequency, default).ConfigureAwait(false);
            }
        }
        #endregion Reprocess_Methods
    }
}
