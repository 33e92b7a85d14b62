/*
 * Static debug hooks with empty bodies; each carries [Conditional("DEBUG")], so the compiler drops
 * calls to them unless the calling build defines DEBUG.
 */
using System.Diagnostics;

namespace ELTENOR.WPFLibrary
{
  public static class DebugRefs
  {
    /// <summary>
    /// When a call is dropped, its argument expressions are not evaluated either, so side effects
    /// inside them disappear in non-DEBUG builds.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Init(bool traceChanges = true, bool traceReports = true, int reportPeriod = 60, bool initialReport = true)
    {
    }

    [Conditional("DEBUG")]
    public static void Exit()
    {
    }

    [Conditional("DEBUG")]
    public static void Add(object obj)
    {
    }

    [Conditional("DEBUG")]
    public static void Dispose(object obj)
    {
    }

    [Conditional("DEBUG")]
    public static void Info()
    {
    }

    [Conditional("DEBUG")]
    public static void Report(string msg, bool final = false)
    {
    }
  }
}
