/*
 * Keeps the most recent jumps, each paired with its recording, and publishes them one at a time
 * through the Jump event while monitoring is on. A refill starts when IsJumpRunning or JumpCount
 * gets a new value, or when the client service raises Flush, and nothing waits for it to finish.
 * It first raises Jump with a null payload, then fetches recent jump ids and loads each jump and
 * its recording from the client service unless it is already cached. A version counter lets a
 * newer refill silence an older one still awaiting loads. A lock guards the two caches that
 * overlapping refills share.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Event Arguments used with <see cref="MonitorService.Jump" /> for retrieving the next count.
    /// </summary>
    public class MonitorServiceJumpEventArgs : EventArgs
    {
        /// <summary>
        /// Platform Recording Jump
        /// </summary>
        public PlatformRecordingJump PlatformRecordingJump { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public MonitorServiceJumpEventArgs(PlatformRecordingJump platformRecordingJump)
        {
            PlatformRecordingJump = platformRecordingJump;
        }
    }

    /// <summary>
    /// Monitor Service
    /// </summary>
    public class MonitorService : BaseService, IMonitorService
    {
        #region Fields

        /// <summary>
        /// Set to null by Unlink. A refill reads it once into a local, and a null value is treated
        /// like a request to stop.
        /// </summary>
        private IClientService _ClientService;

        private bool _IsJumpRunning;
        private int _JumpCount;
        /// <summary>
        /// Incremented by every refill. Each refill keeps its own number and stops publishing once
        /// this field has moved past it.
        /// </summary>
        private int _RefillVersion;

        /// <summary>
        /// Guards both caches, because overlapping refills and their continuations can touch them
        /// at the same time.
        /// </summary>
        private readonly object _Locker = new object();
        /// <summary>
        /// Caches are keyed by entity id and store only non-null results. They are emptied only all
        /// at once by _ClearCache, when monitoring stops, the client is unavailable or a refill
        /// throws.
        /// </summary>
        private readonly Dictionary<Guid, Recording> _MonitorRecordings = new Dictionary<Guid, Recording>();
        private readonly Dictionary<Guid, Jump> _MonitorJumps = new Dictionary<Guid, Jump>();

        #endregion

        #region Initialization

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        /// <param name="clientService">The client service</param>
        /// <exception cref="ArgumentNullException"><paramref name="clientService"/> is <c>null</c></exception>
        public MonitorService(IClientService clientService)
        {
            if (clientService == null)
                throw new ArgumentNullException(nameof(clientService));
            _ClientService = clientService;
            // Removed again in Unlink. Each Flush restarts the refill.
            _ClientService.Flush += _ClientService_Flush;
        }

        /// <summary>
        /// Unlink the client service
        /// </summary>
        protected override void Unlink()
        {
            // Makes a second Unlink a no-op.
            if (_ClientService == null)
                return;
            _ClientService.Flush -= _ClientService_Flush;
            _ClientService = null;
        }
        #endregion

        #region Public Properties/Methods

        /// <summary>
        ///     Is a jump running?
        /// </summary>
        /// <remarks>This is set by any class.</remarks>
        public bool IsJumpRunning
        {
            get => _IsJumpRunning;
            set
            {
                // Only a real change restarts the refill. Turning monitoring off goes through the
                // same path and clears the caches.
                if (!SetProperty(ref _IsJumpRunning, value))
                    return;
                _RefillJumps();
            }
        }

        /// <summary>
        ///     The required maximum count of jumps to monitor.
        /// </summary>
        /// <remarks>This is set by any class.</remarks>
        public int JumpCount
        {
            get => _JumpCount;
            set
            {
                // Negative counts are clamped, so -3 becomes 0, which the refill treats as a
                // request to clear the caches.
                if (value < 0)
                    value = 0;
                if (!SetProperty(ref _JumpCount, value))
                    return;
                _RefillJumps();
            }
        }

        /// <summary>
        ///     Event raised if a new jump is required (start of jump or new jump to refill after last jump removed).
        /// </summary>
        public event EventHandler<MonitorServiceJumpEventArgs> Jump;

        #endregion

        
        #region Private Methods

        private void _ClientService_Flush(object sender, EventArgs e)
        {
            _RefillJumps();
        }

        /// <summary>
        /// Callers discard the returned task, so the property setters and the Flush handler return
        /// before any jump is loaded.
        /// </summary>
        private Task _RefillJumps()
        {
            return _RefillJumpsTask(true);
        }

        private void _ClearCache()
        {
            lock (_Locker)
            {
                _MonitorRecordings.Clear();
                _MonitorJumps.Clear();
            }
        }

        private bool _FindRecording(Guid recordingId, out Recording recording)
        {
            // _CacheRecording never stores null, so a hit here always yields a recording.
            lock (_Locker)
                return _MonitorRecordings.TryGetValue(recordingId, out recording) && recording != null;
        }

        private bool _CacheRecording(Guid recordingId, Recording recording)
        {
            if (recording == null)
                return false;
            lock (_Locker)
            {
                _MonitorRecordings[recordingId] = recording;
                return true;
            }
        }

        private bool _FindJump(Guid jumpId, out Jump jump)
        {
            lock (_Locker)
                return _MonitorJumps.TryGetValue(jumpId, out jump) && jump != null;
        }

        private bool _CacheJump(Guid jumpId, Jump jump)
        {
            if (jump == null)
                return false;
            lock (_Locker)
            {
                _MonitorJumps[jumpId] = jump;
                return true;
            }
        }
        private async Task _RefillJumpsTask(bool release)
        {
            // Example: JumpCount set to 3 and then to 5 in quick succession starts refills with
            // versions 1 and 2. When the first resumes after an await, it sees 2 and returns
            // without raising more events.
            var version = Interlocked.Increment(ref _RefillVersion);
            try
            {
                // Both values are read once, so the rest of the run works with one count and one
                // client even if the fields change meanwhile.
                var jumpCount = JumpCount;
                var clientService = _ClientService;
                // clear requested?
                if (jumpCount == 0 || !IsJumpRunning || clientService == null)
                {
                    // clear cache
                    _ClearCache();
                    return;
                }

                // always provide message client service is busy
                Jump?.Invoke(this, new MonitorServiceJumpEventArgs(null));

                // flush if offline
                if (!clientService.IsAvailable)
                {
                    // The null event above has already been raised, so when the client is
                    // unavailable subscribers get only that event.
                    _ClearCache();
                    return;
                }

                // load jumps
                var jumpIdCollection = await clientService.Tests
                    .GetIdCollectionByHistoryAsync(null, jumpCount, DateTimeExtensions.RecentValue);
                // Counts only the jumps actually published. With three ids where the second jump
                // has no recording, the events carry indexes 0 and 1.
                var index = 0;
                foreach (var jumpId in jumpIdCollection)
                {
                    // find in cache
                    Jump jump = null;
                    if (!_FindJump(jumpId.Id, out jump))
                    {
                        jump = await clientService.Tests.LoadByIdAsync(jumpId.Id);
                        // Checked right after each load and before caching, because a newer refill
                        // may have started during the await.
                        if (version != Volatile.Read(ref _RefillVersion))
                            return;
                        _CacheJump(jumpId.Id, jump);
                    }

                    // A jump that failed to load, or that has no recording reference, is skipped
                    // and the loop goes on with the next id.
                    if (jump == null)
                        continue;

                    // find recording id from jump
                    var recordingId = jump.Recording?.EntityId;
                    if (recordingId == null)
                        continue;

                    // find in cache
                    Recording recording;
                    if (!_FindRecording(recordingId.Id, out recording))
                    {
                        // load recording
                        recording = await clientService.Recordings.LoadByIdAsync(recordingId.Id);
                        if (version != Volatile.Read(ref _RefillVersion))
                            return;
                        _CacheRecording(recordingId.Id, recording);
                    }

                    if (recording == null)
                        continue;

                    // return jump event
                    if (version != Volatile.Read(ref _RefillVersion))
                        return;
                    // The version is rechecked just before publishing, because cache hits skip the
                    // checks after the loads.
                    Jump?.Invoke(this, new MonitorServiceJumpEventArgs(new PlatformRecordingJump(index++, recording, jump)));
                }
            }
            catch (Exception)
            {
                // invalid platform or recording has changed or no recording/jumps found
                _ClearCache();
            }
        }
        #endregion
    }
}
