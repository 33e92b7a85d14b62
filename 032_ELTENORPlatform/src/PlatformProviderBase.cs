using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Base of the platform providers: holds the provider state with change notification, raises
    /// the provider events, and gives the asynchronous and optional members a default.
    /// </summary>
    public abstract class PlatformProviderBase : BindableBase, IPlatformProvider
    {
        private string _providerInfo;
        private IProviderConfig _providerConfig;
        private bool _isInitialized;
        private bool _isZeroed;
        private bool _isSampling;
        private bool _isPaused;
        private bool _isDisposed;

        /// <summary>
        /// Gets the platform trace source.
        /// </summary>
        public static TraceSource Trace => PlatformTrace.Source;

        // PROPERTIES

        public abstract string ProviderName { get; }

        public abstract string ProviderTitle { get; }

        public abstract ushort ProviderFlags { get; }

        public abstract int PlatformCount { get; }

        public abstract IReadOnlyList<PlatformInfo> Platforms { get; }

        public virtual bool CanEditProviderConfig => false;

        public virtual IPlateInfoService PlateInfoService => null;

        public string ProviderInfo
        {
            get => _providerInfo;
            protected set => SetProperty(ref _providerInfo, value, nameof(ProviderInfo));
        }

        /// <summary>
        /// Gets or sets the provider configuration. Setting a configuration that differs (by
        /// Equals) from the current one calls <see cref="OnConfigChanged"/>; an equal one is
        /// ignored and the current one kept.
        /// </summary>
        public IProviderConfig ProviderConfig
        {
            get => _providerConfig;
            protected set
            {
                if (SetProperty(ref _providerConfig, value, nameof(ProviderConfig)))
                {
                    OnConfigChanged();
                }
            }
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            protected set => SetProperty(ref _isInitialized, value, nameof(IsInitialized));
        }

        public bool IsZeroed
        {
            get => _isZeroed;
            protected set => SetProperty(ref _isZeroed, value, nameof(IsZeroed));
        }

        public bool IsSampling
        {
            get => _isSampling;
            protected set => SetProperty(ref _isSampling, value, nameof(IsSampling));
        }

        public bool IsPaused
        {
            get => _isPaused;
            set => SetProperty(ref _isPaused, value, nameof(IsPaused));
        }

        // EVENTS

        public event EventHandler<SamplesReceivedEventArgs> SamplesReceived;

        public event EventHandler<SamplingActionEventArgs> SamplingAction;

        public event EventHandler<SamplingErrorEventArgs> SamplingError;

        public event EventHandler<StatusUpdatedEventArgs> StatusUpdated;

        public event EventHandler<ValueEventArgs<string>> FirmwareMessage;

        // METHODS

        public void Dispose()
        {
            if (_isDisposed) { return; }

            InternalDispose(true);
            _isDisposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called from Dispose with <paramref name="disposing"/> true, and from the finalizers of
        /// the providers with false.
        /// </summary>
        protected virtual void InternalDispose(bool disposing)
        {
        }

        public abstract bool RegisterProvider(string configData);

        /// <summary>
        /// The base has no editor and changes nothing.
        /// </summary>
        public virtual bool EditProviderConfig(object parent)
        {
            return false;
        }

        /// <summary>
        /// Sets <see cref="ProviderConfig"/>.
        /// </summary>
        public virtual bool SetProviderConfig(IProviderConfig config)
        {
            ProviderConfig = config;
            return true;
        }

        /// <summary>
        /// The base does not look for firmware updates.
        /// </summary>
        public virtual void SetProviderFirmwareSource(IProviderFirmwareSource firmwareSource)
        {
        }

        public abstract bool Initialize();

        public virtual Task<bool> InitializeAsync()
        {
            return Task.Run(() => Initialize());
        }

        /// <summary>
        /// The base holds nothing to release.
        /// </summary>
        public virtual void Release()
        {
        }

        /// <summary>
        /// The base ignores the indices and reports all platforms active.
        /// </summary>
        public virtual int SetActivePlatforms(IEnumerable<int> platforms = null)
        {
            return PlatformCount;
        }

        public abstract bool StartSampling(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ);

        public virtual Task<bool> StartSamplingAsync(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
        {
            return Task.Run(() => StartSampling(sampleFrequency, outputs, minimumRequiredOutputs));
        }

        public abstract bool StopSampling();

        public virtual Task<bool> StopSamplingAsync()
        {
            return Task.Run(() => StopSampling());
        }

        public abstract bool Tare();

        /// <summary>
        /// The base tares at the provider's own tare frequency.
        /// </summary>
        public virtual bool Tare(int tareFrequency)
        {
            return Tare();
        }

        public virtual Task<bool> TareAsync()
        {
            return Task.Run(() => Tare());
        }

        public virtual Task<bool> TareAsync(int tareFrequency)
        {
            return Task.Run(() => Tare(tareFrequency));
        }

        /// <summary>
        /// The base has no status to read and reports success.
        /// </summary>
        public virtual Task<bool> UpdateStatusAsync()
        {
            return TaskUtils.TrueTask;
        }

        /// <summary>
        /// Called when <see cref="ProviderConfig"/> changes.
        /// </summary>
        protected virtual void OnConfigChanged()
        {
        }

        protected virtual void OnSamplesReceived(SamplesReceivedEventArgs e)
        {
            SamplesReceived?.Invoke(this, e);
        }

        protected virtual void OnSamplingAction(SamplingActionEventArgs e)
        {
            SamplingAction?.Invoke(this, e);
        }

        protected virtual void OnSamplingError(SamplingErrorEventArgs e)
        {
            SamplingError?.Invoke(this, e);
        }

        protected virtual void OnStatusUpdated(StatusUpdatedEventArgs e)
        {
            StatusUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// Raises <see cref="FirmwareMessage"/>; null withdraws the last message.
        /// </summary>
        protected virtual void OnFirmwareMessage(string message)
        {
            FirmwareMessage?.Invoke(this, new ValueEventArgs<string>(message));
        }
    }
}
