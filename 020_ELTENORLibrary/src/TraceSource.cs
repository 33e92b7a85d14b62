/*
 * Wraps System.Diagnostics tracing with a static registry of named sources and helpers that format
 * listener output. TraceSource.GetCreate hands out one instance per name from a map guarded by a
 * Locker, and AddListener and RemoveListener attach or detach a listener across those sources and,
 * optionally, the global Trace listeners. The Trace* methods are marked Conditional("TRACE") and
 * funnel into one TraceEvent, which casts the extended event type and swallows exceptions.
 * TraceListenerExtensions lets a listener write each event's header and footer in a single-line or
 * a multi-line layout, picking fields by its TraceOutputOptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace ELTENOR.Library
{
  #region Diagnostics

  public static class TraceListenerExtensions
  {
    /// <summary>
    /// The single-line layout puts the cache fields in the header and only the logical operation
    /// stack in the footer. The multi-line layout puts just source, type and id in the header and
    /// everything else in indented footer lines, so the header and footer must be called with the
    /// same flag.
    /// </summary>
    public static void WriteHeaderFormat(this TraceListener self, string source, TraceEventTypeEx eventType, int id, TraceEventCache eventCache, bool isSingleLineFormat, bool isLocalTime)
    {
      if (isSingleLineFormat)
        self.WriteHeaderSingleLine(source, eventType, id, eventCache, isLocalTime);
      else
        self.WriteHeaderMultiLine(source, eventType, id);
    }

    /// <summary>
    /// isLocalTime only matters for the multi-line footer here, since the single-line footer writes
    /// no time.
    /// </summary>
    public static void WriteFooterFormat(this TraceListener self, TraceEventCache eventCache, bool isSingleLineFormat, bool isLocalTime)
    {
      if (isSingleLineFormat)
        self.WriteFooterSingleLine(eventCache);
      else
        self.WriteFooterMultiLine(eventCache, isLocalTime);
    }

    /// <summary>
    /// True when any flag in opts is set on the listener, so passing several flags at once means
    /// "any of", not "all of".
    /// </summary>
    public static bool IsEnabled(this TraceListener self, TraceOptions opts)
    {
      return (opts & self.TraceOutputOptions) != 0;
    }


    #region Multi Line Format

    public static void WriteHeaderMultiLine(this TraceListener self, string source, TraceEventTypeEx eventType, int id)
    {
      // {0} : {1} : {2} : 
      self.Write(string.Format(CultureInfo.InvariantCulture, "{0} : {1} : {2} : ", source, eventType.ToString(), id.ToString(CultureInfo.InvariantCulture)));
    }

    public static void WriteFooterMultiLine(this TraceListener self, TraceEventCache eventCache, bool isLocalTime)
    {
      // Without a cache there are no fields to write, so the footer is empty.
      if (eventCache == null)
        return;

      // Indents each field line one level under the header; the decrement at the end restores the
      // level.
      self.IndentLevel++;
      if (self.IsEnabled(TraceOptions.ProcessId))
        self.WriteLine("ProcessId=" + eventCache.ProcessId);

      if (self.IsEnabled(TraceOptions.LogicalOperationStack))
      {
        self.Write("LogicalOperationStack=");
        var stack = eventCache.LogicalOperationStack;
        bool first = true;
        // Items are joined with ", " and the empty WriteLine closes the line; an empty stack still
        // writes the label followed by a line break.
        foreach (var item in stack)
        {
          if (!first)
            self.Write(", ");
          else
            first = false;

          self.Write(item.ToString());
        }
        self.WriteLine(string.Empty);
      }

      if (self.IsEnabled(TraceOptions.ThreadId))
        self.WriteLine("ThreadId=" + eventCache.ThreadId);
      if (self.IsEnabled(TraceOptions.DateTime))
      {
        // Converting to local or UTC first makes the "o" round-trip string carry the matching
        // offset or Z suffix.
        var dt = isLocalTime ? eventCache.DateTime.ToLocalTime() : eventCache.DateTime.ToUniversalTime();
        self.WriteLine("DateTime=" + dt.ToString("o", CultureInfo.InvariantCulture));
      }
      if (self.IsEnabled(TraceOptions.Timestamp))
        self.WriteLine("Timestamp=" + eventCache.Timestamp);
      if (self.IsEnabled(TraceOptions.Callstack))
        self.WriteLine("Callstack=" + eventCache.Callstack);

      self.IndentLevel--;
    }

    #endregion

    #region Single Line Format

    public static void WriteHeaderSingleLine(this TraceListener self, string source, TraceEventTypeEx eventType, int id, TraceEventCache eventCache, bool isLocalTime)
    {
      // With a null cache only the source : type : id part is written. Each enabled field is
      // followed by " : ", so with ProcessId 1200 and ThreadId 5 enabled, the line starts "P1200 :
      // T5 : " before the source.
      if (eventCache != null)
      {
        // NOTE there should not be additional space between info.DateTime and info.Timestamp
        if (self.IsEnabled(TraceOptions.DateTime))
        {
          var dt = isLocalTime ? eventCache.DateTime.ToLocalTime() : eventCache.DateTime.ToUniversalTime();
          self.Write(dt.ToString("o", CultureInfo.InvariantCulture) + " : ");
        }
        if (self.IsEnabled(TraceOptions.Timestamp))
          self.Write(eventCache.Timestamp + " : ");
        if (self.IsEnabled(TraceOptions.ProcessId))
          self.Write("P" + eventCache.ProcessId + " : ");
        if (self.IsEnabled(TraceOptions.ThreadId))
          self.Write("T" + eventCache.ThreadId + " : ");
        if (self.IsEnabled(TraceOptions.Callstack))
          self.Write("C" + eventCache.Callstack + " : ");
      }

      // {0} : {1} : {2} : 
      self.Write(string.Format(CultureInfo.InvariantCulture, "{0} : {1} : {2} : ", source, eventType.ToString(), id.ToString(CultureInfo.InvariantCulture)));
    }





    public static void WriteFooterSingleLine(this TraceListener self, TraceEventCache eventCache)
    {
      if (eventCache == null)
        return;

      // Only the logical operation stack goes into the single-line footer; WriteHeaderSingleLine
      // has already written the other fields.
      if (self.IsEnabled(TraceOptions.LogicalOperationStack))
      {
        self.IndentLevel++;
        self.Write("LogicalOperationStack=");
        var stack = eventCache.LogicalOperationStack;
        bool first = true;
        foreach (var item in stack)
        {
          if (!first)
            self.Write(", ");
          else
            first = false;

          self.Write(item.ToString());
        }
        self.WriteLine(string.Empty);
        self.IndentLevel--;
      }

    }

    #endregion
  }



  public class TraceSource : System.Diagnostics.TraceSource
  {
    /// <summary>
    /// Keyed by source name. GetCreate, SourceNames and Sources touch it only while holding Locker.
    /// </summary>
    protected static Dictionary<string, TraceSource> SourceMap { get; } = new Dictionary<string, TraceSource>();

    /// <summary>
    /// Protected, so outside code gets instances from GetCreate, which keeps one per name.
    /// </summary>
    protected TraceSource(string name) : base(name) { }

    public override string ToString() { return Name; }


    /// <summary>
    /// Looks up the name, then creates and stores a new source on a null result, all under the
    /// lock, so two threads asking for the same name share one instance.
    /// </summary>
    public static TraceSource GetCreate(string name)
    {
      using (Locker.Lock())
      {
        var result = SourceMap.FindValue(name);
        if (result == null)
          SourceMap[name] = result = new TraceSource(name);
        return result;
      }
    }

    protected static Locker Locker = new Locker("TraceSource");
    /// <summary>
    /// Both return lists copied under the lock, so callers can enumerate them while other threads
    /// add sources.
    /// </summary>
    public static IEnumerable<string> SourceNames { get { using (Locker.Lock()) { return SourceMap.Keys.ToList(); } } }
    public static IEnumerable<TraceSource> Sources { get { using (Locker.Lock()) { return SourceMap.Values.ToList(); } } }

    /// <summary>
    /// Creates any missing sources by name and adds the same listener instance to each one; with
    /// alsoTrace it also joins the global Trace listeners. A null listener is ignored.
    /// </summary>
    public static void AddListener(IEnumerable<string> names, TraceListener listener, bool alsoTrace)
    {
      if (listener == null)
        return;

      foreach (var name in names)
        GetCreate(name).Listeners.Add(listener);

      if (alsoTrace)
        Trace.Listeners.Add(listener);
    }

    /// <summary>
    /// Removes the listener from each source registered at the time of the call, using the Sources
    /// snapshot.
    /// </summary>
    public static void RemoveListener(TraceListener listener, bool alsoTrace)
    {
      if (listener == null)
        return;

      foreach (var source in Sources)
        source.Listeners.Remove(listener);

      if (alsoTrace)
        Trace.Listeners.Remove(listener);
    }


    /// <summary>
    /// Invokes the action when it is non-null. Like the other Conditional methods, calls are
    /// dropped entirely when the caller is compiled without the TRACE symbol, so the action and its
    /// side effects are dropped too.
    /// </summary>
    [Conditional("TRACE")]
    public void RunTraceLocked(Action a)
    {
      if (a != null)
        a();
    }


    /// <summary>
    /// Swallows any exception from the base call, such as a format string that doesn't match its
    /// arguments or a failing listener, so a trace call does not throw into the caller.
    /// </summary>
    [Conditional("TRACE")]
    public void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
    {
      try { base.TraceEvent(eventType, id, format, args); }
      catch (Exception) { }
    }

    /// <summary>
    /// The extended type is cast to TraceEventType, so its numeric value decides how the source
    /// switch and the listener filters treat it.
    /// </summary>
    [Conditional("TRACE")]
    public void TraceEvent(TraceEventTypeEx eventType, int id, string format, params object[] args) { TraceEvent((TraceEventType)eventType, id, format, args); }

    /// <summary>
    /// Message overloads pass the text as the argument to "{0}", so braces inside the message are
    /// printed rather than parsed as format items.
    /// </summary>
    [Conditional("TRACE")]
    public void TraceVerbose(string message) { TraceEvent(TraceEventType.Verbose, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceVerbose(string format, params object[] args) { TraceEvent(TraceEventType.Verbose, 0, format, args); }

    [Conditional("TRACE")]
    public void TraceSuccess(string message) { TraceEvent(TraceEventTypeEx.Success, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceSuccess(string format, params object[] args) { TraceEvent(TraceEventTypeEx.Success, 0, format, args); }


    [Conditional("TRACE")]
    public void TraceImportantSuccess(string message) { TraceEvent(TraceEventTypeEx.ImportantSuccess, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceImportantSuccess(string format, params object[] args) { TraceEvent(TraceEventTypeEx.ImportantSuccess, 0, format, args); }



    [Conditional("TRACE")]
    public void TraceAction(string message) { TraceEvent(TraceEventTypeEx.Action, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceAction(string format, params object[] args) { TraceEvent(TraceEventTypeEx.Action, 0, format, args); }



    [Conditional("TRACE")]
    public void TraceImportantAction(string message) { TraceEvent(TraceEventTypeEx.ImportantAction, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceImportantAction(string format, params object[] args) { TraceEvent(TraceEventTypeEx.ImportantAction, 0, format, args); }



    [Conditional("TRACE")]
    public void TraceCancel(string message) { TraceEvent(TraceEventTypeEx.Cancel, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceCancel(string format, params object[] args) { TraceEvent(TraceEventTypeEx.Cancel, 0, format, args); }



    [Conditional("TRACE")]
    public void TraceWarning(string message) { TraceEvent(TraceEventType.Warning, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceWarning(string format, params object[] args) { TraceEvent(TraceEventType.Warning, 0, format, args); }

    [Conditional("TRACE")]
    public void TraceError(string message) { TraceEvent(TraceEventType.Error, 0, "{0}", message); }

    [Conditional("TRACE")]
    public void TraceError(string format, params object[] args) { TraceEvent(TraceEventType.Error, 0, format, args); }




    /// <summary>
    /// The text from FullMessage is traced as a single error event.
    /// </summary>
    [Conditional("TRACE")]
    public void TraceExceptionFullMessage(Exception ex)
    {
      if (ex == null)
        return;

      TraceError(ex.FullMessage());
    }



        [Conditional("TRACE")]
        public void TraceExceptionStack(Exception ex, bool traceMessage = true, string pre = null, bool traceError = false)
        {
            if (ex == null)
                return;

            // A non-blank pre is prepended to the summary line and to every stack line.
            var hasPre = !pre.IsEmptyOrWhiteSpace();

            string stack;

            if (traceMessage)
            {
                // For example, pre "  " and an InvalidOperationException with message "x" give "
                // InvalidOperationException - x", traced as an error or as verbose depending on
                // traceError.
                var info = (hasPre ? pre : "") + (ex.GetType()?.Name ?? "Exception") + " - " + ex.Message;
                if (traceError)
                    TraceError(info);
                else
                    TraceVerbose(info);
            }

            // Stack lines are traced as verbose whatever traceError says, one event per line after
            // splitting on newlines.
            stack = ex.StackTrace;
            if (!string.IsNullOrWhiteSpace(stack))
            {
                foreach (var line in stack.SplitClean("\n"))
                    TraceVerbose(hasPre ? pre + line : line);
            }
                


        }
    }

  #endregion
}
