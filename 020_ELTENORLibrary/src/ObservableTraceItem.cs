/*
 * Holds one captured trace event and cannot be changed after construction. It stores a running
 * sequence Count, a timestamp, the source, thread, event type, id and message. ToString joins all
 * seven fields with " - " and renders Type through ToValueString.
 */
using System;

namespace ELTENOR.Library
{
    public class ObservableTraceItem
    {
        public int Count { get; }
        public DateTime DateTime { get; }
        public string Source { get; }
        public string ThreadId { get; }
        public TraceEventTypeEx Type { get; }
        public int Id { get; }
        public string Message { get; }

        public ObservableTraceItem(int count, DateTime dt, string source, string threadId, TraceEventTypeEx type, int id, string message)
        {
            Count = count;
            DateTime = dt;
            Source = source;
            ThreadId = threadId;
            Type = type;
            Id = id;
            Message = message;
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} - {2} - {3} - {4} - {5} - {6}", Count, DateTime, Source, ThreadId, Type.ToValueString(), Id, Message);
        }
    }
}
