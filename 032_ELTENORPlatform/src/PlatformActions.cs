using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Sample;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Passes a provider's samples on and adds the sampling actions to the stream of each
    /// platform: Started before its first samples, Paused at its last sample when paused,
    /// Unpaused before its first samples after a pause, and Stopped at its last sample.
    /// </summary>
    /// <remarks>
    /// A provider calls <see cref="Initialise"/> when sampling starts, <see cref="HandleSamples"/>
    /// for each batch of samples, <see cref="Pause"/> when pausing and <see cref="Stop"/> when
    /// sampling has ended. Samples after a pause resume the stream; samples outside
    /// Initialise..Stop (e.g. still buffered when sampling stopped) are dropped.
    /// </remarks>
    public class PlatformActions
    {
        private readonly object _locker = new object();

        /// <summary>
        /// Set by <see cref="Initialise"/> and cleared by <see cref="Stop"/>.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// The state of each platform that has sent samples since <see cref="Initialise"/>, by
        /// platform index.
        /// </summary>
        private readonly SortedDictionary<int, _PlatformState> _platforms = new SortedDictionary<int, _PlatformState>();

        /// <summary>
        /// Occurs for each sampling action of a platform.
        /// </summary>
        public event EventHandler<SamplingActionEventArgs> SamplingAction;

        /// <summary>
        /// Occurs for each batch of samples, after any action that the batch starts.
        /// </summary>
        public event EventHandler<SamplesReceivedEventArgs> SamplesReceived;

        /// <summary>
        /// Gets whether any platform has sent samples since <see cref="Initialise"/> and not
        /// been stopped.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Gets whether the stream is paused: set by <see cref="Pause"/>, cleared by the next
        /// samples.
        /// </summary>
        public bool IsPaused { get; private set; }

        /// <summary>
        /// Starts a new stream; nothing is raised until samples arrive.
        /// </summary>
        public void Initialise()
        {
            lock (_locker)
            {
                _platforms.Clear();
                IsStarted = false;
                IsPaused = false;
                _isActive = true;
            }
        }

        /// <summary>
        /// Raises Started (first batch) or Unpaused (first batch after a pause) for the platform,
        /// at the time of the batch's first sample, then the samples. An empty batch is ignored.
        /// </summary>
        public void HandleSamples(int platformIdx, IList<SamplePoint> samplePoints)
        {
            // Null points are passed on as they are but carry no time.
            var first = samplePoints?.FirstOrDefault(p => p != null);
            if (first == null)
                return;

            ISampleAction action = null;
            lock (_locker)
            {
                if (!_isActive)
                    return;

                if (!_platforms.TryGetValue(platformIdx, out var state))
                {
                    _platforms[platformIdx] = state = new _PlatformState();
                    action = new SampleActionStarted(first.Time);
                }
                else if (state.IsPaused)
                {
                    action = new SampleActionUnpaused(first.Time);
                }

                state.IsPaused = false;
                state.LastTime = samplePoints.Last(p => p != null).Time;
                IsStarted = true;
                IsPaused = false;
            }

            if (action != null)
                SamplingAction?.Invoke(this, new SamplingActionEventArgs(platformIdx, action));

            SamplesReceived?.Invoke(this, new SamplesReceivedEventArgs(platformIdx, samplePoints));
        }

        /// <summary>
        /// Pauses the stream, raising Paused for each started platform at its last sample time.
        /// </summary>
        public void Pause()
        {
            var actions = new List<SamplingActionEventArgs>();
            lock (_locker)
            {
                if (IsPaused || !_isActive)
                    return;

                IsPaused = true;
                foreach (var platform in _platforms.Where(p => !p.Value.IsPaused))
                {
                    platform.Value.IsPaused = true;
                    actions.Add(new SamplingActionEventArgs(platform.Key, new SampleActionPaused(platform.Value.LastTime)));
                }
            }

            foreach (var args in actions)
                SamplingAction?.Invoke(this, args);
        }

        /// <summary>
        /// Ends the stream, raising Stopped for each started platform at its last sample time. Does
        /// nothing when not started.
        /// </summary>
        public void Stop()
        {
            var actions = new List<SamplingActionEventArgs>();
            lock (_locker)
            {
                foreach (var platform in _platforms)
                    actions.Add(new SamplingActionEventArgs(platform.Key, new SampleActionStopped(platform.Value.LastTime)));

                _platforms.Clear();
                IsStarted = false;
                IsPaused = false;
                _isActive = false;
            }

            foreach (var args in actions)
                SamplingAction?.Invoke(this, args);
        }

        private class _PlatformState
        {
            public bool IsPaused { get; set; }
            public double LastTime { get; set; }
        }
    }
}
