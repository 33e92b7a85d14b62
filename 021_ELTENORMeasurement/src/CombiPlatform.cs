/*
 * Combines several child platforms into one: each child is added once, subscribed to, and given
 * the shared Config; Initialize then builds one combined platform list in which each initialized
 * child's entries follow those of the children before it. Commands and the SamplingFrequency and
 * Output setters go to every initialized child, in parallel when IsParallel is set. Child events
 * come back through handlers that shift platform indexes by the child's offset, and recording
 * state is recomputed from all children. Handlers that compare and then update the combined
 * recording state run under one shared lock.
 */
using ELTENOR.Library;
using ELTENOR.Platform;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Measurement
{
    /// <summary>
    /// <para>
    /// <b>CombiPlatform</b> is an aggregation of any number of <see cref="IPlatform"/> objects.
    /// Adding to the platform collection is done using the <see cref="AddChildPlatform"/> method.
    /// This class is used to combine platforms e.g. a second motion tracking system etc.
    /// </para>
    /// </summary>
    /// <seealso cref="PlatformBase" />
    public class CombiPlatform : PlatformBase
    {
        #region Private Members

        /// <summary>
        /// Kept in the order children were added. In serial mode that is the order in which they
        /// are initialized and commanded, and it sets their index offsets.
        /// </summary>
        private List<_ChildPlatform> _childPlatforms = new List<_ChildPlatform>();

        /// <summary>
        /// Serializes the child event handlers that read and then rewrite combined state, since
        /// children may raise events from different threads.
        /// </summary>
        private object _locker = new object();

        /// <summary>
        /// True only while Initialize runs, so that children changing IsInitialized mid-initialize
        /// do not clear the combined flag.
        /// </summary>
        private bool _isInitialising;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether parallel initialise, zero, start, pause and stop is enabled.
        /// </summary>
        /// <value><c>true</c> if initialise, zero, start, pause and stop is parallel; otherwise, <c>false</c>.</value>
        public bool IsParallel { get; set; } = true;

        /// <summary>
        /// Gets the number of child platform.
        /// </summary>
        public int ChildCount => _childPlatforms.Count;

        /// <summary>
        /// Gets the platform breakdown of the child.
        /// </summary>
        public List<int> ChildPlatformCounts => _childPlatforms.Select(child => child.PlatformCount).ToList();

        /// <inheritdoc/>
        public override string PlatformTitle => _PlatformStringProperty(p => p.PlatformTitle);

        /// <summary>
        /// Gets or sets the sampling frequency of the recording.
        /// </summary>
        public override int SamplingFrequency
        {
            get => base.SamplingFrequency;
            set
            {
                // Only initialized children receive the value. It is also stored locally, so the
                // getter returns it even when no child is initialized.
                _PlatformAction(p => p.SamplingFrequency = value);
                base.SamplingFrequency = value;
            }
        }

        /// <summary>
        /// Gets or sets the output type for the recording.
        /// </summary>
        public override ELTENOR.Sample.RecordingOutput Output
        {
            get => base.Output;
            set
            {
                // Same pattern as SamplingFrequency: uninitialized children are skipped, and the
                // base keeps the value.
                _PlatformAction(p => p.Output = value);
                base.Output = value;
            }
        }

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="CombiPlatform"/> class.
        /// </summary>
        public CombiPlatform()
        {
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void InternalDispose(bool disposing)
        {
            if (disposing)
            {
                // The combined platform owns its children: it detaches the same eight handlers
                // AddChildPlatform attached and then disposes each child.
                foreach (var platform in _childPlatforms)
                {
                    var p = platform.Platform;

                    p.StoppedRecording -= _OnChildStoppedRecording;
                    p.PausedRecording -= _OnChildPausedRecording;
                    p.StartedRecording -= _OnChildStartedRecording;
                    p.PropertyChanged -= _OnChildPropertyChanged;
                    p.PointsReceived -= _OnChildPointsReceived;
                    p.SamplingError -= _OnChildSamplingError;
                    p.SamplingAction -= _OnChildSamplingAction;
                    p.StatusUpdated -= _OnChildStatusUpdated;

                    p.Dispose();
                }

                _childPlatforms.Clear();
            }

            base.InternalDispose(disposing);
        }

        #endregion

        /// <summary>
        /// Adds the platform.
        /// </summary>
        /// <param name="platform">The platform to add.</param>
        public void AddChildPlatform(IPlatform platform)
        {
            // Null or already disposed platforms are ignored silently. A new child keeps an offset
            // of -1 and gets no combined platform entries until the next Initialize.
            if (platform == null || platform.IsDisposed)
                return;

            _ChildPlatform child = new _ChildPlatform(platform);
            _childPlatforms.Add(child);

            platform.SamplingAction += _OnChildSamplingAction;
            platform.SamplingError += _OnChildSamplingError;
            platform.PointsReceived += _OnChildPointsReceived;
            platform.PropertyChanged += _OnChildPropertyChanged;
            platform.StartedRecording += _OnChildStartedRecording;
            platform.PausedRecording += _OnChildPausedRecording;
            platform.StoppedRecording += _OnChildStoppedRecording;
            platform.StatusUpdated += _OnChildStatusUpdated;

            // Gives the child the current configuration at once; OnConfigChanged keeps it in step
            // afterwards.
            platform.Config = Config;
        }

        /// <inheritdoc/>
        public override bool Initialize()
        {
            // Both flags are cleared first, so callers see an uninitialized, unzeroed platform
            // while children are being set up.
            IsInitialized = false;
            IsZeroed = false;

            try
            {
                _isInitialising = true;

                ClearPlatforms();

                int init_count = 0;

                if (IsParallel)
                {
                    // Parallel.ForEach returns only after every child has finished Initialize.
                    Parallel.ForEach(_childPlatforms, cp =>
                    {
                        if (cp.Platform.Initialize())
                            init_count++;
                    });
                }
                else
                {
                    foreach (var cp in _childPlatforms)
                    {
                        if (cp.Platform.Initialize())
                            init_count++;
                    }
                }

                // The combined list is rebuilt only after all children have tried to initialize,
                // so offsets reflect which ones succeeded.
                _UpdatePlatforms();

                // At least one child must succeed. For example, two of three children initializing
                // still gives true.
                IsInitialized = init_count > 0;
                return IsInitialized;
            }
            finally
            {
                _isInitialising = false;
            }
        }

        /// <inheritdoc/>
        public override void Release()
        {
            _PlatformAction(p => p.Release());

            // Recomputes the combined flags from the children's own state after they release.
            // Offsets are not cleared, so released children still count as long as their offset is
            // at least 0.
            _UpdateProperties();
        }

        /// <inheritdoc/>
        public override void ZeroPlatform()
        {
            IsZeroed = false;
            _PlatformAction(p => p.ZeroPlatform());
            // Set once every initialized child's ZeroPlatform call has returned, without checking
            // each child's own IsZeroed.
            IsZeroed = true;
        }

        /// <inheritdoc/>
        public override void StartRecording()
        {
            _PlatformAction(p => p.StartRecording());
        }

        /// <inheritdoc/>
        public override void PauseRecording(bool pause)
        {
            _PlatformAction(p => p.PauseRecording(pause));
        }

        /// <inheritdoc/>
        public override void StopRecording()
        {
            _PlatformAction(p => p.StopRecording());
        }

        /// <inheritdoc/>
        protected override void OnConfigChanged()
        {
            foreach (var platform in _childPlatforms)
            {
                platform.Platform.Config = Config;
            }

            base.OnConfigChanged();
        }

        #region Child Event Handling

        /// <summary>
        /// Remaps the child-local PlatformIdx into the combined list by adding the child's offset.
        /// Events from unknown senders are dropped.
        /// </summary>
        private void _OnChildSamplingAction(object sender, Sample.SamplingActionEventArgs e)
        {
            var platform = _FindChildPlatform(sender);

            if (platform != null)
                OnSamplingAction(new Sample.SamplingActionEventArgs(platform.PlatformIdxBase + e.PlatformIdx, e.Action));
        }

        private void _OnChildSamplingError(object sender, Sample.SamplingErrorEventArgs e)
        {
            lock (_locker)
            {
                // Passed through with the same arguments, without any index remapping.
                OnSamplingError(e);
            }
        }

        private void _OnChildPointsReceived(object sender, Model.PointsReceivedEventArgs e)
        {
            var platform = _FindChildPlatform(sender);

            if (platform != null)
            {
                // Example: if the first child's offset is 0 and the second child's offset is 2, a
                // second-child event with PlatformIdx 1 becomes index 3 here.
                OnPointsReceived(new Model.PointsReceivedEventArgs(platform.PlatformIdxBase + e.PlatformIdx, e.DataPoints));
            }
        }

        private void _OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // One child dropping out of initialization is enough to clear the combined flag,
            // although Initialize needs only one child to set it.
            if (e.PropertyName == nameof(IPlatform.IsInitialized) && IsInitialized && !_isInitialising)
                lock (_locker)
                {
                    if (!(sender as IPlatform).IsInitialized)
                        IsInitialized = false;
                }
        }

        private void _OnChildStartedRecording(object sender, EventArgs e)
        {
            lock (_locker)
            {
                // Raised only while the combined platform is not yet recording, so the first child
                // to start raises it and later ones do not, once IsRecording has become true.
                if (!IsRecording)
                    OnStartedRecording();

                _UpdateProperties();
            }
        }

        private void _OnChildPausedRecording(object sender, EventArgs e)
        {
            lock (_locker)
            {
                var paused = IsPaused;
                _UpdateProperties();

                // Raised only when the combined IsPaused changes, that is, when the first child
                // pauses or the last paused child resumes.
                if (paused != IsPaused)
                    OnPausedRecording(IsPaused);
            }
        }

        private void _OnChildStoppedRecording(object sender, EventArgs e)
        {
            lock (_locker)
            {
                var recoring = IsRecording;
                _UpdateProperties();

                // Raised only on the change from recording to not recording, which happens when
                // the last recording child stops.
                if (recoring && !IsRecording)
                    OnStoppedRecording();
            }
        }

        private void _OnChildStatusUpdated(object sender, global::ELTENOR.Platform.StatusUpdatedEventArgs e)
        {
            var platform = _FindChildPlatform(sender);

            if (platform != null)
                OnStatusUpdated(new StatusUpdatedEventArgs(e.PowerStatus, platform.PlatformIdxBase + e.PlatformIdx));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Linear search by reference identity; returns null when the sender is not one of this
        /// platform's children.
        /// </summary>
        private _ChildPlatform _FindChildPlatform(object platform)
        {
            foreach (var child in _childPlatforms)
            {
                if (ReferenceEquals(child.Platform, platform))
                    return child;
            }
            return null;
        }

        private void _UpdatePlatforms()
        {
            ClearPlatforms();

            foreach (var child in _childPlatforms)
            {
                if (child.IsInitialized)
                {
                    // Called before reading the child's Platforms list.
                    child.Platform.SetActivePlatforms(null);
                    // The offset is the combined PlatformCount read before this child's entries
                    // are added. Assuming it grows with each AddPlatform, a first child with 2
                    // entries gets offset 0 and the next child gets offset 2.
                    child.PlatformIdxBase = PlatformCount;

                    foreach (var info in child.Platform.Platforms)
                        AddPlatform(info);
                }
                else
                    child.PlatformIdxBase = -1;
            }
        }

        private void _UpdateProperties()
        {
            int init_count = 0;
            int zero_count = 0;
            int record_count = 0;
            int pause_count = 0;
            int platform_count = 0;

            // Only children with an offset of at least 0 count. Initialized, recording and paused
            // need any one of them, while zeroed needs all of them. With no counted children, 0 ==
            // 0 makes IsZeroed true.
            foreach (var child in _childPlatforms)
            {
                if (child.PlatformIdxBase >= 0)
                {
                    if (child.Platform.IsInitialized)
                        init_count++;

                    if (child.Platform.IsZeroed)
                        zero_count++;

                    if (child.Platform.IsRecording)
                        record_count++;

                    if (child.Platform.IsPaused)
                        pause_count++;

                    platform_count++;
                }
            }

            IsInitialized = init_count > 0;
            IsZeroed = zero_count == platform_count;
            IsRecording = record_count > 0;
            IsPaused = pause_count > 0;
        }

        /// <summary>
        /// Uninitialized children are skipped. In parallel mode the call blocks until every action
        /// has finished, and exceptions from children arrive wrapped in an AggregateException.
        /// </summary>
        private void _PlatformAction(Action<IPlatform> action)
        {
            if (IsParallel)
            {
                Parallel.ForEach(_childPlatforms, cp =>
                {
                    if (cp.IsInitialized)
                        action(cp.Platform);
                });
            }
            else
            {
                foreach (var platform in _childPlatforms)
                {
                    if (platform.IsInitialized)
                        action(platform.Platform);
                }
            }
        }

        /// <summary>
        /// Reads every child, initialized or not, skips blank results and joins the rest with ", ";
        /// returns an empty string if none remain.
        /// </summary>
        private string _PlatformStringProperty(Func<IPlatform, string> action)
        {
            List<string> strings = new List<string>();

            foreach (var child in _childPlatforms)
            {
                string str = action(child.Platform);
                if (!string.IsNullOrWhiteSpace(str))
                    strings.Add(str);
            }

            return string.Join(", ", strings);
        }

        #endregion

        #region Internal Class

        /// <summary>
        /// Pairs a child with its offset into the combined platform list.
        /// </summary>
        private class _ChildPlatform
        {
            public IPlatform Platform { get; set; }
            public bool IsInitialized => Platform?.IsInitialized == true;
            public int PlatformCount => Platform?.PlatformCount ?? 0;
            public int PlatformIdxBase { get; set; } = -1;

            public _ChildPlatform(IPlatform platform)
            {
                Platform = platform;
            }
        }

        #endregion
    }
}
