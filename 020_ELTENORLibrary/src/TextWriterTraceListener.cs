/*
 * Writes each trace event to a file as a header, the message and a footer. The header and footer
 * go through WriteHeaderFormat and WriteFooterFormat, using the single-line and local-time flags.
 * The formatted overload only builds the message text and hands it to the plain overload.
 */
using System.Diagnostics;
using System.Globalization;

namespace ELTENOR.Library
{
    /// <summary>
    /// TextWriterTraceListener whose header and footer follow TraceListenerExtensions: with
    /// IsSingleLineFormat each event goes on one line, its cache fields in front of the message.
    /// </summary>
    public class TextWriterTraceListener : System.Diagnostics.TextWriterTraceListener
    {
        public bool IsSingleLineFormat { get; set; }
        public bool IsLocalTime { get; set; } = true;

        public TextWriterTraceListener(string fileName, string name) : base(fileName, name)
        {
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // When a filter rejects the event, nothing is written, so a header is never left
            // without its message and footer.
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
                return;
            this.WriteHeaderFormat(source, (TraceEventTypeEx)eventType, id, eventCache, IsSingleLineFormat, IsLocalTime);
            WriteLine(message);
            this.WriteFooterFormat(eventCache, IsSingleLineFormat, IsLocalTime);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // With no args the format is written as it stands, so braces in it are not parsed.
            // Otherwise it is formatted in the invariant culture.
            TraceEvent(eventCache, source, eventType, id, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
