using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Contract of a force platform provider plug-in: it finds and zeroes its platforms and
    /// streams their samples and sampling actions.
    /// </summary>
    public interface IPlatformProvider : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the name identifying the provider, also used as the key of its stored config.
        /// </summary>
        string ProviderName { get; }

        /// <summary>
        /// Gets the title shown to the user.
        /// </summary>
        string ProviderTitle { get; }

        /// <summary>
        /// Gets a line on the provider's state (e.g. not initialised, platforms found).
        /// </summary>
        string ProviderInfo { get; }

        /// <summary>
        /// Gets the licence bits the activation must hold for the provider to be loaded; 0 loads
        /// it always.
        /// </summary>
        ushort ProviderFlags { get; }

        bool CanEditProviderConfig { get; }

        int PlatformCount { get; }

        IReadOnlyList<PlatformInfo> Platforms { get; }

        /// <summary>
        /// Gets the plate information service of the provider, or null.
        /// </summary>
        IPlateInfoService PlateInfoService { get; }

        IProviderConfig ProviderConfig { get; }

        bool IsInitialized { get; }

        bool IsZeroed { get; }

        bool IsSampling { get; }

        /// <summary>
        /// Gets or sets whether sampling is paused.
        /// </summary>
        bool IsPaused { get; set; }

        event EventHandler<SamplesReceivedEventArgs> SamplesReceived;

        event EventHandler<SamplingActionEventArgs> SamplingAction;

        event EventHandler<SamplingErrorEventArgs> SamplingError;

        event EventHandler<StatusUpdatedEventArgs> StatusUpdated;

        /// <summary>
        /// Occurs with a firmware update message for the user; a null or blank message withdraws
        /// the last one.
        /// </summary>
        event EventHandler<ValueEventArgs<string>> FirmwareMessage;

        /// <summary>
        /// Registers the provider with its stored configuration (empty when none is stored).
        /// </summary>
        /// <returns>True if the provider is available.</returns>
        bool RegisterProvider(string configData);

        /// <summary>
        /// Edits the configuration with the provider's own editor.
        /// </summary>
        /// <returns>True if the configuration was changed.</returns>
        bool EditProviderConfig(object parent);

        bool SetProviderConfig(IProviderConfig config);

        /// <summary>
        /// Sets where to look for firmware updates; null for none.
        /// </summary>
        void SetProviderFirmwareSource(IProviderFirmwareSource firmwareSource);

        bool Initialize();

        Task<bool> InitializeAsync();

        void Release();

        /// <summary>
        /// Activates the platforms with the given indices; null or empty activates all.
        /// </summary>
        /// <returns>The number of platforms activated.</returns>
        int SetActivePlatforms(IEnumerable<int> platforms = null);

        bool StartSampling(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ);

        Task<bool> StartSamplingAsync(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ);

        bool StopSampling();

        Task<bool> StopSamplingAsync();

        bool Tare();

        bool Tare(int tareFrequency);

        Task<bool> TareAsync();

        Task<bool> TareAsync(int tareFrequency);

        /// <summary>
        /// Reads the status (e.g. power) of the platforms, raising StatusUpdated.
        /// </summary>
        /// <returns>True if the status could be read.</returns>
        Task<bool> UpdateStatusAsync();
    }
}
