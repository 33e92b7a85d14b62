using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using static ELTENOR.Platform.PlatformTrace;

namespace ELTENOR.Measurement
{
    /// <summary>
    /// This class provides a base for all ELTENOR platforms along with some platform specific 
    /// properties and general methods.
    /// </summary>
    public abstract class PlatformBase : BindableBase, IPlatform
    {
        /// <summary>
        /// Starts with a default instance so Config is non-null until a caller assigns one;
        /// assigning null is accepted and stored as-is.
        /// </summary>
        private PlatformConfig _config = new PlatformConfig();
        private bool _isInitialised;
        private bool _isDisposed;
        private bool _isZeroed;
        private bool _isRecording;
        private bool _isPaused;
        private int _sampleFrequency;
        /// <summary>
        /// Defaults to recording every output aspect; nothing here checks it against
        /// MinimumRequiredOutput.
        /// </summary>
        private RecordingOutput _output = RecordingOutputs.All; 
        private RecordingOutput _minimumRequiredOutput;
        /// <summary>
        /// Only ClearPlatforms and AddPlatform change this list, so PlatformCount and Platforms
        /// change notifications stay in step with its contents.
        /// </summary>
        private List<PlatformInfo> _platforms = new List<PlatformInfo>();

        /// <summary>
        /// Gets the platform trace source used to send trace output.
        /// </summary>
        public static TraceSource Trace => Source;

        /// <summary>
        /// Initialises a new instance of the <see cref="PlatformBase"/>.
        /// </summary>
        public PlatformBase()
        {
        }

        // PROPERTIES

        /// <summary>
        /// Gets or sets the platform configuration information. 
        /// </summary>
        public virtual PlatformConfig Config
        {
            get => _config;
            set
            {
                // ConfigChanged fires only when SetProperty reports a different value, so
                // reassigning the same instance raises no event.
                if (SetProperty(ref _config, value, nameof(Config)))
                {
                    OnConfigChanged();
                }
            }
        }

        /// <summary>
        /// Gets the title used to identify the platform/application to others outside the ELTENOR. 
        /// </summary>
        public abstract string PlatformTitle { get; }

        /// <summary>
        /// Gets a Boolean value indicating whether the platform is successfully initialised.
        /// </summary>
        public virtual bool IsInitialized
        {
            get => _isInitialised; 
            protected set => SetProperty(ref _isInitialised, value, nameof(IsInitialized));
        }

        /// <summary>
        /// Gets a Boolean value indicating if the platform is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get => _isDisposed; 
            protected set => SetProperty(ref _isDisposed, value, nameof(IsDisposed));
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the platform is zeroed.
        /// </summary>
        public virtual bool IsZeroed
        {
            get => _isZeroed; 
            protected set => SetProperty(ref _isZeroed, value, nameof(IsZeroed));
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the platform is recording.
        /// </summary>
        public virtual bool IsRecording
        {
            get => _isRecording; 
            protected set => SetProperty(ref _isRecording, value, nameof(IsRecording));
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the platform is paused.
        /// </summary>
        public virtual bool IsPaused
        {
            get => _isPaused; 
            protected set => SetProperty(ref _isPaused, value, nameof(IsPaused));
        }

        /// <summary>
        /// Gets the number of platforms which are defined/found in the connected device(s).
        /// </summary>
        public virtual int PlatformCount => _platforms.Count;

        /// <summary>
        /// Gets the collection of platforms found in the device(s).
        /// </summary>
        public virtual IReadOnlyList<PlatformInfo> Platforms => _platforms;

        /// <summary>
        /// Gets or sets the rate at which samples are recorded.
        /// </summary>
        /// <remarks>
        /// If the platform does not support sampling, this value will be <b>0</b>.
        /// </remarks>
        public virtual int SamplingFrequency
        {
            get => _sampleFrequency; 
            set
            {
                // OnSamplingFrequencyChanged runs only on a real change; setting the current value
                // again does nothing.
                if (SetProperty(ref _sampleFrequency, value, nameof(SamplingFrequency)))
                {
                    OnSamplingFrequencyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating which aspects of the of sampling sources are to be recorded.
        /// </summary>
        public virtual RecordingOutput Output
        {
            get { return _output; }

            // Stored without comparing to MinimumRequiredOutput; any enforcement of that floor is
            // left to derived types or callers.
            set { SetProperty(ref _output, value, nameof(Output)); }
        }

        /// <summary>
        /// Gets the minimum value that can be used as the <see cref="Output"/> property value.
        /// </summary>
        public virtual RecordingOutput MinimumRequiredOutput
        {
            get { return _minimumRequiredOutput; }

            set { SetProperty(ref _minimumRequiredOutput, value, nameof(MinimumRequiredOutput)); }
        }

        // EVENTS


        /// <summary>
        /// Occurs when the platform configuration is changed.
        /// </summary>
        public event EventHandler ConfigChanged;

        /// <summary>
        /// Occurs when the platform begins recording.
        /// </summary>
        public event EventHandler StartedRecording;

        /// <summary>
        /// Occurs when the platform stops recording.
        /// </summary>
        public event EventHandler StoppedRecording;

        /// <summary>
        /// Occurs when the platform pauses or resumes recording.
        /// </summary>
        public event EventHandler<PausedRecordingEventArgs> PausedRecording;

        /// <summary>
        /// Occurs when the received sampling data requires processing.
        /// </summary>
        public event EventHandler<SamplingActionEventArgs> SamplingAction;

        /// <summary>
        /// Occurs when there is an error with the received sampling data.
        /// </summary>
        public event EventHandler<SamplingErrorEventArgs> SamplingError;

        /// <summary>
        /// Occurs when dynamic data is received.
        /// </summary>
        public event EventHandler<PointsReceivedEventArgs> PointsReceived;

        /// <summary>
        /// Occurs when status information is received.
        /// </summary>
        /// <remarks>
        /// Status events are not necessarily related to the currently running platform and therefore
        /// will occur independent of any particular instance of this type. This event is a mechanism
        /// for aggregating device status messages and overriding these messages if required.
        /// </remarks>
        public event EventHandler<StatusUpdatedEventArgs> StatusUpdated;

        // METHODS

        public void Dispose()
        {
            // Makes Dispose idempotent so InternalDispose and the shared-instance reset run at
            // most once.
            if (IsDisposed) { return; }

            // Cleanup runs before IsDisposed is raised, so observers of the IsDisposed change see
            // a platform that has already released its resources.
            InternalDispose(true);
            IsDisposed = true;
            // Suppressing finalization is harmless even without a finalizer here and covers
            // derived types that add one.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides should call this base version so the shared Platform.Instance slot is still
        /// cleared.
        /// </summary>
        protected virtual void InternalDispose(bool disposing)
        {
            // Resets the shared instance only when it is this object, so disposing another
            // platform leaves the current one registered; skipped on the non-disposing path.
            if (disposing && this == Platform.Instance)
            {
                Platform.ResetInstance();
            }
        }

        /// <summary>
        /// Specifies which of the available platforms should be activated for recording.
        /// </summary>
        /// <param name="platforms">
        /// A collection of platform indexes that the active platforms should be set to. This should
        /// not be confused with platform IDs which are the codes assigned by the platform for identification.
        /// If it is set to <see langword="null"/> then the active platforms will be <b>all</b> available
        /// platform.
        /// </param>
        /// <returns>
        /// The number of active platforms.
        /// </returns>
        public virtual int SetActivePlatforms(IEnumerable<int> platforms = null)
        {
            // The base ignores the requested indexes and reports every detected platform as
            // active; drivers that can select a subset must override.
            return PlatformCount;
        }

        /// <summary>
        /// Restores settings when the platform has finished recording.
        /// </summary>
        public virtual void Release()
        {
            // Typically this won't be needed
        }

        /// <summary>
        /// Initializes the platform asynchronously on the task scheduler.
        /// </summary>
        /// <returns>
        /// A <see cref="bool"/> value indicating if initialization was successful.
        /// </returns>
        public virtual Task<bool> InitializeAsync()
        {
            // Runs Initialize synchronously on the calling thread and wraps the result; the
            // returned task is already complete, so overrides that block should do their own
            // offloading.
            return TaskUtils.FromBool(Initialize());
        }

        /// <summary>
        /// Starts platform recording asynchronously on the task scheduler.
        /// </summary>
        public virtual Task StartRecordingAsync()
        {
            // Any exception from StartRecording is thrown directly to the caller rather than
            // captured in the returned task.
            StartRecording();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stops platform recording asynchronously on the task scheduler.
        /// </summary>
        public virtual Task StopRecordingAsync()
        {
            StopRecording();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Zeros the platforms asynchronously on the task scheduler.
        /// </summary>
        public virtual Task ZeroPlatformAsync()
        {
            ZeroPlatform();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Accesses the platform asynchronously to determine if it is accessible and operational. 
        /// </summary>
        public virtual Task<bool> UpdateStatusAsync()
        {
            // The base reports the device as operational without touching it.
            return TaskUtils.TrueTask;
        }

        /// <summary>
        /// Initializes the platform.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if initialized successfully, otherwise <see langword="false"/>.
        /// </returns>
        public abstract bool Initialize();

        /// <summary>
        /// Zeros the platform(s).
        /// </summary>
        public abstract void ZeroPlatform();

        /// <summary>
        /// Starts platform recording.
        /// </summary>
        public abstract void StartRecording();

        /// <summary>
        /// Stops platform recording.
        /// </summary>
        public abstract void StopRecording();

        /// <summary>
        /// Pauses or resumes recording.
        /// </summary>
        /// <param name="pause">
        /// <see langword="false"/> to resume recording, otherwise <see langword="true"/>.
        /// </param>
        public abstract void PauseRecording(bool pause);

        /// <summary>
        /// Clears the <see cref="Platforms"/> collection.
        /// </summary>
        protected void ClearPlatforms()
        {
            // Returning early on an empty list avoids raising change notifications when nothing
            // changed.
            if (_platforms.Count == 0) { return; }

            _platforms.Clear();
            // Both names are raised because PlatformCount and Platforms are derived from the same
            // list and have no setters to notify for them.
            OnPropertyChanged(nameof(PlatformCount));
            OnPropertyChanged(nameof(Platforms));
        }

        /// <summary>
        /// Adds a platform to the <see cref="Platforms"/> collection.
        /// </summary>
        /// <param name="platform"></param>
        protected void AddPlatform(PlatformInfo platform)
        {
            // Null and duplicate entries are not rejected; each add raises both notifications, so
            // adding N platforms raises 2N events.
            _platforms.Add(platform);
            OnPropertyChanged(nameof(PlatformCount));
            OnPropertyChanged(nameof(Platforms));
        }

        /// <summary>
        /// Sets a new zero point for the platform at the specified index.
        /// </summary>
        protected void SetPlatformCurrentZero(int platIdx, SamplePoint zero)
        {
            // Stores a deep copy so later changes to the caller's sample cannot move the stored
            // zero; an out-of-range index throws from the list indexer.
            _platforms[platIdx].CurrentZero = zero.DeepCopy();
        }

        /// <summary>
        /// Calls the <see cref="ConfigChanged"/> event handler.
        /// </summary>
        protected virtual void OnConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the <see cref="SamplingFrequency"/> property value changes.
        /// </summary>
        protected virtual void OnSamplingFrequencyChanged()
        {
        }

        /// <summary>
        /// Calls the <see cref="SamplingAction"/> event handler.
        /// </summary>
        protected virtual void OnSamplingAction(SamplingActionEventArgs e)
        {
            SamplingAction?.Invoke(this, e);
        }

        /// <summary>
        /// Calls the <see cref="SamplingError"/> event handler.
        /// </summary>
        protected virtual void OnSamplingError(SamplingErrorEventArgs e)
        {
            SamplingError?.Invoke(this, e);
        }

        /// <summary>
        /// Calls the <see cref="PointsReceived"/> event handler.
        /// </summary>
        protected virtual void OnPointsReceived(PointsReceivedEventArgs e)
        {
            PointsReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Calls the <see cref="StartedRecording"/> event handler.
        /// </summary>
        protected virtual void OnStartedRecording()
        {
            StartedRecording?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Calls the <see cref="StoppedRecording"/> event handler.
        /// </summary>
        protected virtual void OnStoppedRecording()
        {
            StoppedRecording?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Calls the <see cref="PausedRecording"/> event handler.
        /// </summary>
        protected virtual void OnPausedRecording(bool pause)
        {
            // A fresh args object carries the pause flag, so one event serves both pause (true)
            // and resume (false).
            PausedRecording?.Invoke(this, new PausedRecordingEventArgs(pause));
        }

        /// <summary>
        /// Calls the <see cref="SamplingAction"/> event handler.
        /// </summary>
        protected void OnSamplingAction(int platformIdx, ISampleAction action)
        {
            OnSamplingAction(new SamplingActionEventArgs(platformIdx, action));
        }

        /// <summary>
        /// Calls the <see cref="SamplingAction"/> event handler for all platforms.
        /// </summary>
        protected void OnSamplingAction(ISampleAction action, int count, int index = 0)
        {
            // A count below 1 raises a single event with index -1, addressing all platforms at
            // once instead of any specific one.
            if (count < 1)
            {
                OnSamplingAction(new SamplingActionEventArgs(-1, action));
                return;
            }

            // Raises one event per platform, numbered from the offset; for example count 2 with
            // index 1 targets platforms 1 and 2.
            for (int c = 0; c < count; c++)
            {
                OnSamplingAction(new SamplingActionEventArgs(c + index, action));
            }
        }

        /// <summary>
        /// Calls the <see cref="PointsReceived"/> event handler.
        /// </summary>
        protected void OnPointsReceived(int platformIdx, IList<DataPoint> dataPoints)
        {
            OnPointsReceived(new PointsReceivedEventArgs(platformIdx, dataPoints));
        }

        /// <summary>
        /// Calls the <see cref="StatusUpdated"/> event handler.
        /// </summary>
        protected virtual void OnStatusUpdated(StatusUpdatedEventArgs e)
        {
            // Kept virtual so derived types can rewrite or suppress device status messages before
            // subscribers see them.
            StatusUpdated?.Invoke(this, e);
        }
    }
}
