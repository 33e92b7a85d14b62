/*
 * Declares the contract for a measurement platform. It extends IPointSource, raises
 * property-change and StatusUpdated notifications, and is disposable. It exposes initialization,
 * zeroing and recording control in both synchronous and Task-based forms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;

namespace ELTENOR.Measurement
{
    public interface IPlatform : IPointSource, INotifyPropertyChanged, IDisposable
    {
        event System.EventHandler<StatusUpdatedEventArgs> StatusUpdated;

        PlatformConfig Config { get; set; }

        bool IsInitialized { get; }
        bool IsDisposed { get; }

        IReadOnlyList<PlatformInfo> Platforms { get; }

        bool IsZeroed { get; }
        bool IsRecording { get; }
        bool IsPaused { get; }

        string PlatformTitle { get; }

        RecordingOutput Output { get; set; }
        RecordingOutput MinimumRequiredOutput { get; set; }

        /// <summary>
        /// The platforms argument defaults to null, so callers may omit it; the returned count's
        /// meaning is left to implementations.
        /// </summary>
        int SetActivePlatforms(IEnumerable<int> platforms = null);

        bool Initialize();

        void Release();

        void ZeroPlatform();
        void StartRecording();
        void StopRecording();
        void PauseRecording(bool pause);

        /// <summary>
        /// Task-based counterparts of the calls above; InitializeAsync, like Initialize, yields a
        /// bool result.
        /// </summary>
        Task<bool> InitializeAsync();
        Task StartRecordingAsync();
        Task StopRecordingAsync();
        Task ZeroPlatformAsync();

        Task<bool> UpdateStatusAsync();
    }
}
