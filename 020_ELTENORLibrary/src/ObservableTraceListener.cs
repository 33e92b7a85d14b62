/*
 * A TraceListener that collects message-bearing TraceEvent calls into an observable collection
 * owned by the Dispatcher of the thread that created it. Events from any thread are appended to a
 * pending list under a lock. The first event into an empty pending list schedules a single
 * Render-priority dispatcher callback after a 100 ms delay. That callback moves the whole batch
 * into Items at once and then trims the oldest entries. Only the TraceEvent overloads that carry a
 * message or format add entries; the other trace and write overrides record nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ELTENOR.Library
{
    /// <summary>
    /// Trace listener for TraceSource
    /// </summary>
    public class ObservableTraceListener : TraceListener
    {
        public SourceLevels Level { get; }
        /// <summary>
        /// SourceLevels flags are tested bitwise against the event type. For example, with
        /// SourceLevels.Warning the Error and Warning types pass and Information does not.
        /// </summary>
        protected bool CheckLevel(TraceEventType level) => (((int)level & (int)Level) != 0);

        /// <summary>
        /// Number of newest items kept when trimming; 0 or less turns trimming off.
        /// </summary>
        public int Purge { get; set; }
        /// <summary>
        /// Size Items may reach before it is trimmed, and values below Purge are raised to Purge.
        /// For example, with Purge 1000 and PurgeLevel 1200, Items grows to 1201 and is then cut
        /// back to 1000.
        /// </summary>
        public int PurgeLevel { get; set; }

        public ObservableCollectionEx<ObservableTraceItem> Items { get; } = new ObservableCollectionEx<ObservableTraceItem>();

        public bool IsLocalTime { get; set; } = true;

        protected Dispatcher Dispatcher { get; }
        /// <summary>
        /// Sequence number given to each captured event. It is incremented under the lock, so the
        /// first item gets 1.
        /// </summary>
        public int Count { get; protected set; }

        public override bool IsThreadSafe => true;

        protected Locker _locker = new Locker(nameof(ObservableTraceListener));
        
        public ObservableTraceListener(SourceLevels level = SourceLevels.All)
        {
            Level = level;
            TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ThreadId;
            this.Name = "Observable";
            // Captured at construction, so the listener has to be created on the thread whose
            // dispatcher owns Items.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Set before clearing, so a delayed append or a queued flush that runs later returns
            // without touching Items.
            disposed = true;

            if (disposing)
                Items.Clear();

            base.Dispose(disposing);
        }
        private bool disposed;

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            _Append(eventCache, source, eventType, id, message);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // When args is null the format string is used as the message as it stands, without
            // calling string.Format.
            _Append(eventCache, source, eventType, id, args == null ? format : string.Format(format, args));
        }

        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }

        private async void _Append(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            try
            {
                // Blank messages and types outside Level are dropped before Count advances, so the
                // numbering has no gaps.
                if (Dispatcher == null || string.IsNullOrWhiteSpace(message) || !CheckLevel(eventType))
                    return;

                using (_locker.Lock())
                {
                    bool _first = _items == null;
                    if (_first)
                        _items = new List<ObservableTraceItem>();

                    // eventCache.DateTime is converted to local time unless IsLocalTime is false.
                    _items.Add(new ObservableTraceItem(++Count, IsLocalTime ? eventCache.DateTime.ToLocalTime() : eventCache.DateTime.ToUniversalTime(), source, eventCache.ThreadId, (TraceEventTypeEx)eventType, id, message));

                    // Only the caller that created the pending list schedules a flush; later
                    // callers just add to it.
                    if (!_first)
                        return;
                }

                // Events traced during this delay join the same batch and are delivered in one
                // dispatcher call.
                await Task.Delay(100).ConfigureAwait(false);

                if (disposed)
                    return;

                _beginPoke();
            }
            catch (Exception)
            {
            }
        }

        private void _beginPoke()
        {
            // BeginInvoke queues the work and returns at once; Items is changed only on the
            // dispatcher thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                using (TimerStats.Monitor("ObservableTraceListener-HandlePoke"))
                {
                    _handlePoke();
                }

            }), DispatcherPriority.Render);
        }
        /// <summary>
        /// Pending batch shared between tracing threads and the dispatcher, guarded by _locker;
        /// null means no flush is scheduled.
        /// </summary>
        protected List<ObservableTraceItem> _items;

        private void _handlePoke()
        {
            try
            {
                List<ObservableTraceItem> items = null;
                using (_locker.Lock())
                {
                    items = _items;
                    if (items == null)
                        return;

                    // Clearing the field under the lock lets the next traced event start a new
                    // batch and schedule a new flush.
                    _items = null;
                }

                if (disposed)
                    return;

                Items.AddRange(items);

                int purge = Purge;
                if (purge <= 0)
                    return;

                int purgeLevel = PurgeLevel;
                if (purgeLevel < purge)
                    purgeLevel = purge;

                if (Items.Count <= purgeLevel)
                    return;

                // Removes the oldest entries from the front, leaving exactly Purge items.
                Items.RemoveRange(0, Items.Count - purge);
            }
            catch (Exception)
            {
            }
        }
    }
}
