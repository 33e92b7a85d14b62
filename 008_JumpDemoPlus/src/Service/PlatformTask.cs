/*
 * Wraps a force platform so that initialisation, taring and recording commands run one after
 * another on a background chain, while platform state is read straight through. Each command is
 * queued by SetTask and returns at once, and failures surface through the Exception event rather
 * than to the caller. Property changes from the platform are forwarded on the dispatcher captured
 * at construction. Dispose detaches that handler and disposes the platform only when the wrapper
 * was told it owns it.
 */
using ELTENOR.Library;
using ELTENOR.Measurement;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace JumpDemoPlus.Service
{
    public class PlatformTask : BindableBase
    {
        private IPlatform _Platform = null;
        private Task _Task = null;

        protected Dispatcher Dispatcher { get; }
        public IPlatform RawPlatform => _Platform;
        public bool AutoZero { get; }
        public bool Disposable { get; }
        public PlatformTask(IPlatform platform, bool disposable = false, bool autoZero = true)
        {
            if (platform == null) { throw new ArgumentNullException(nameof(platform)); }
            // This captures the dispatcher of the constructing thread, so the object must be
            // created on the thread that is meant to receive forwarded property changes.
            Dispatcher = Dispatcher.CurrentDispatcher;
            _Platform = platform;
            Disposable = disposable;
            AutoZero = autoZero;
            _Platform.PropertyChanged += _Platform_PropertyChanged;
        }

        public bool IsPlatform(IPlatform platform) => (platform == _Platform);

        public PlatformConfig Config
        {
            get => _Platform.Config;
            set => _Platform.Config = value;
        }
        public string PlatformTitle => _Platform.PlatformTitle;
        public bool IsInitialized => _Platform.IsInitialized;
        public bool IsDisposed => _Platform.IsDisposed;
        public bool IsPaused => _Platform.IsPaused;
        public bool IsRecording => _Platform.IsRecording;
        public bool IsZeroed => _Platform.IsZeroed;
        public RecordingOutput Output
        {
            get => _Platform.Output;
            set => _Platform.Output = value;
        }
        public int SamplingFrequency
        {
            get => _Platform.SamplingFrequency;
            set => _Platform.SamplingFrequency = value;
        }
        public int PlatformCount => _Platform.PlatformCount;

        public IReadOnlyList<PlatformInfo> Platforms => _Platform.Platforms;

        public event EventHandler Initialising;
        public event EventHandler Initialised;
        public event EventHandler Zeroing;
        public event EventHandler Zeroed;
        public event EventHandler<ExceptionEventArgs> Exception;
        /// <summary>
        /// Every call adds one link to a single chain. The first action starts the chain, and each
        /// later action runs after the link before it, whether or not that link faulted. A fault
        /// raises Exception for the action that threw, so a later action, such as a retry, still
        /// runs.
        /// </summary>
        private void SetTask(Action action)
        {
            if (_Task == null) { _Task = Task.Run(action).ContinueWith((t) => { Exception?.Invoke(this, new ExceptionEventArgs(t.Exception)); throw t.Exception; }, TaskContinuationOptions.OnlyOnFaulted); }
            else { _Task = _Task.ContinueWith((t) => { action.Invoke(); }).ContinueWith((t) => { Exception?.Invoke(this, new ExceptionEventArgs(t.Exception)); throw t.Exception; }, TaskContinuationOptions.OnlyOnFaulted); }
        }
        public bool Initialize()
        {
            // On the chain, if the platform is not yet initialised and Initialize reports false,
            // the throw skips Initialised and the tare and raises Exception instead. With AutoZero
            // the tare runs in the same link, so a tare failure also faults this link.
            SetTask(() =>
            {
                Initialising?.Invoke(this, EventArgs.Empty);
                if (!_Platform.IsInitialized && !_Platform.Initialize()) { throw new Exception("Unable to detect and initialise any force platforms"); }
                Initialised?.Invoke(this, EventArgs.Empty);
                if (AutoZero) { _ZeroPlatform(); }
            });
            // True only means the work was queued; success or failure is reported later through
            // the events.
            return true;
        }
        public void Release()
        {
            _Platform.Release();
        }
        public int SetActivePlatforms(IEnumerable<int> platforms = null)
        {
            return PlatformCount;
        }
        public void PauseRecording(bool pause)
        {
            SetTask(() =>
            {
                _Platform.PauseRecording(pause);
            });
        }
        public void StartRecording()
        {
            SetTask(() =>
            {
                _Platform.StartRecording();
            });
        }
        public void StopRecording()
        {
            SetTask(() =>
            {
                _Platform.StopRecording();
            });
        }
        public void ZeroPlatform()
        {
            SetTask(() =>
            {
                _ZeroPlatform();
            });
        }
        /// <summary>
        /// Completes as soon as the work is queued, not when the platform has initialised; the same
        /// holds for the other Async methods below.
        /// </summary>
        public Task<bool> InitializeAsync() => TaskUtils.FromBool(Initialize());
        public Task StartRecordingAsync()
        {
            StartRecording();
            return Task.CompletedTask;
        }
        public Task StopRecordingAsync()
        {
            StopRecording();
            return Task.CompletedTask;
        }
        public Task ZeroPlatformAsync()
        {
            ZeroPlatform();
            return Task.CompletedTask;
        }

        private void _ZeroPlatform()
        {
            Zeroing?.Invoke(this, EventArgs.Empty);
            _Platform.ZeroPlatform();
            // The tare result is checked by reading IsZeroed after the call. If it is false, the
            // throw stops Zeroed from being raised and faults the current link.
            if (!_Platform.IsZeroed) { throw new Exception("Platform tare failed"); }
            Zeroed?.Invoke(this, EventArgs.Empty);
        }

        private void _Platform_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handlers of the forwarded change run on the captured dispatcher: directly when
            // already on its thread, otherwise queued with BeginInvoke without waiting.
            if (Dispatcher.CheckAccess()) { DoPropertyChanged(e); }
            else { Dispatcher.BeginInvoke((Action)(() => DoPropertyChanged(e)), new object[] { }); }
        }

        #region IDisposable Support

        private bool disposedValue = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _Platform.PropertyChanged -= _Platform_PropertyChanged;
                    // The platform is disposed only when this wrapper was built with disposable
                    // true; otherwise the caller keeps ownership and only the handler is removed.
                    if (Disposable) { _Platform.Dispose(); }
                }
                // Set even when disposing is false, so a second call does nothing.
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
