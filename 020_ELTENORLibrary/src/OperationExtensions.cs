/*
 * Helpers that classify operation phases and convert operation levels. IsStart matches only Start,
 * while IsEnd treats Finish, Success, Warning, Error and Cancel as ending an operation, so phases
 * such as Single and Active are neither. The level mappings fold None, Verbose, Trace and Debug
 * into TraceEventType.Verbose. Serilog keeps Debug as its own level.
 */
using Serilog.Events;
using System.Diagnostics;

namespace ELTENOR.Library
{
    public static class OperationExtensions
    {
        public static bool IsStart(this OperationPhase phase)
        {
            return phase == OperationPhase.Start;
        }

        public static bool IsEnd(this OperationPhase phase)
        {
            switch (phase)
            {
                case OperationPhase.Finish:
                case OperationPhase.Success:
                case OperationPhase.Warning:
                case OperationPhase.Error:
                case OperationPhase.Cancel:
                    return true;
                default:
                    return false;
            }
        }

        public static TraceEventType ToTraceEventType(this OperationLevel level)
        {
            switch (level)
            {
                case OperationLevel.None:
                case OperationLevel.Verbose:
                case OperationLevel.Trace:
                case OperationLevel.Debug: return TraceEventType.Verbose;
                // Any level not listed maps to Information, so neither mapping ever yields a
                // warning or error level.
                default: return TraceEventType.Information;
            }
        }

        public static LogEventLevel ToLogEventLevel(this OperationLevel level)
        {
            switch (level)
            {
                case OperationLevel.None:
                case OperationLevel.Verbose:
                case OperationLevel.Trace: return (LogEventLevel.Verbose);
                case OperationLevel.Debug: return (LogEventLevel.Debug);
                default: return (LogEventLevel.Information);
            }
        }
    }
}
