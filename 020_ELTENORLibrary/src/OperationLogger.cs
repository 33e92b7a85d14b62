/*
 * Writes operation items to a TraceSource and to Serilog while tracking operations that are still
 * running. In Add, a Start gets a new ActiveId and a snapshot stored in the active table. An end
 * phase uses that snapshot to fill in duration, level and value, then removes the entry, and
 * Handle writes the item. Poll asks each active entry whether another hour has passed and logs a
 * copy for each elapsed hour. The table and the id counter are changed under a lock, while writing
 * happens outside it.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ELTENOR.Library
{
    public class OperationLogger
    {
        private Locker Locker { get; } = new Locker(nameof(OperationLog));
        private long _currentActiveId;
        private Dictionary<long, ActiveOperationItem> _active = new Dictionary<long, ActiveOperationItem>();

        public long Add(OperationItem item)
        {
            if (item == null || !item.IsValid)
                return 0;

            // Other phases, such as Single, are logged without touching the active table.
            if (item.Phase.IsStart())
                SetActive(item);

            else if (item.Phase.IsEnd())
                ResetActive(item);

            Handle(item);
            // For a Start this is the newly assigned id; for any other phase it is the id the
            // caller supplied.
            return item.ActiveId;
        }

        private static TraceSource _trace { get; } = TraceSource.GetCreate("ELTENOR.OperationLog");
        private readonly ILogger _log = Serilog.Log.ForContext<OperationLogger>();

        private void Handle(OperationItem item)
        {
            if (item == null || !item.IsValid)
                return;

            // Every valid item goes to the trace source, but Trace-level items are not sent on to
            // Serilog.
            _trace?.TraceEvent(item.Level.ToTraceEventType(), 0, item.ToString());

            if (item.Level != OperationLevel.Trace)
            {
                // Eight templates cover each combination of value, message and duration, so
                // missing parts leave no empty placeholders; Duration is rounded to whole seconds
                // here.
                var level = item.Level.ToLogEventLevel();
                if (item.IsValue)
                {
                    if (item.IsMessage)
                    {
                        if (item.IsDuration)
                            _log?.Write(level, "{App} {Name} {Value} {Phase} @ {DateTime} ({Duration}s) - {Message}",
                                item.App, item.Name, item.Value, item.Phase, item.DateTime, item.Duration.RoundTo(0), item.Message);
                        else
                            _log?.Write(level, "{App} {Name} {Value} {Phase} @ {DateTime} - {Message}",
                               item.App, item.Name, item.Value, item.Phase, item.DateTime, item.Message);
                    }
                    else
                    {
                        if (item.IsDuration)
                            _log?.Write(level, "{App} {Name} {Value} {Phase} @ {DateTime} ({Duration}s)",
                                item.App, item.Name, item.Value, item.Phase, item.DateTime, item.Duration.RoundTo(0));
                        else
                            _log?.Write(level, "{App} {Name} {Value} {Phase} @ {DateTime}",
                               item.App, item.Name, item.Value, item.Phase, item.DateTime);
                    }
                }
                else
                {
                    if (item.IsMessage)
                    {
                        if (item.IsDuration)
                            _log?.Write(level, "{App} {Name} {Phase} @ {DateTime} ({Duration}s) - {Message}",
                                 item.App, item.Name, item.Phase, item.DateTime, item.Duration.RoundTo(0), item.Message);
                        else
                            _log?.Write(level, "{App} {Name} {Phase} @ {DateTime} - {Message}",
                                 item.App, item.Name, item.Phase, item.DateTime, item.Message);
                    }
                    else
                    {
                        if (item.IsDuration)
                            _log?.Write(level, "{App} {Name} {Phase} @ {DateTime} ({Duration}s)",
                                 item.App, item.Name, item.Phase, item.DateTime, item.Duration.RoundTo(0));
                        else
                            _log?.Write(level, "{App} {Name} {Phase} @ {DateTime}",
                                 item.App, item.Name, item.Phase, item.DateTime);
                    }
                }
            }
        }

        private void SetActive(OperationItem item)
        {
            using (Locker.Lock())
            {
                // Ids start at 1 and only grow, which keeps 0 free to mean no operation; any id
                // already on a Start item is replaced.
                item.ActiveId = ++_currentActiveId;
                _active[item.ActiveId] = new ActiveOperationItem(item);
            }
        }

        private void ResetActive(OperationItem item)
        {
            using (Locker.Lock())
            {
                // This step is skipped only when the end item already has a duration, a value and
                // its own level. Otherwise the start's level always replaces the end item's level,
                // and the snapshot supplies the duration and value if they are missing.
                if (!item.IsDuration || !item.IsValue || item.Level == OperationLevel.None)
                {
                    var active = _active.FindValue(item.ActiveId);
                    if (active != null)
                    {
                        if (!item.IsDuration)
                            item.Duration = active.Duration + active.DurationTimer.DiffSeconds;

                        item.Level = active.Level;

                        if (active.IsValue && !item.IsValue)
                            item.Value = active.Value;
                    } 
                }

                // The entry is removed even when the id was unknown or the step above was skipped;
                // removing a missing key does nothing.
                _active.Remove(item.ActiveId);
            }
        }

        public void Poll()
        {
            List<OperationItem> items = null;
            using (Locker.Lock())
            {
                foreach (var active in _active.Values)
                {
                    // At most 100 notices are produced per entry per Poll.
                    for (int i = 0; i < 100; i++) // limit just in case
                    {
                        if (!active.CheckNotify())
                            break;

                        if (items == null)
                            items = new List<OperationItem>();

                        // A copy is logged, so later changes to the active entry do not alter the
                        // queued item; the copy keeps phase Active.
                        items.Add(active.Copy());
                    }
                }
            }

            if (items == null)
                return;

            // Items are written after the lock is released, so slow sinks do not hold up Add on
            // other threads.
            foreach (var item in items)
            {
                Handle(item);
            }
        }
    }
}
