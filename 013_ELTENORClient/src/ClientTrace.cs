/*
 * Gives the client one shared place for its trace sources and a set of trace flags that turn
 * detailed tracing on or off. TraceFlags can be changed at run time. A change is written to Source
 * and then announced through the static Changed event, so listeners can re-read the Is…
 * properties. Each Is… property tests one ClientTraceFlag against the current flags.
 */
using System;

using ELTENOR.Library;

namespace ELTENOR.Client
{
    public static class ClientTrace
    {
        /// <summary>
        /// Five named sources, each obtained through TraceSource.GetCreate by name when the class
        /// is first used.
        /// </summary>
        public static TraceSource Source { get; } = TraceSource.GetCreate("ELTENOR.Client");
        public static TraceSource LogSource { get; } = TraceSource.GetCreate("ELTENOR.ClientLog");
        public static TraceSource CacheSource { get; } = TraceSource.GetCreate("ELTENOR.ClientCache");
        public static TraceSource ProgressSource { get; } = TraceSource.GetCreate("ELTENOR.ClientProgress");
        public static TraceSource ProviderSource { get; } = TraceSource.GetCreate("ELTENOR.ClientProvider");

        /// <summary>
        /// Raised with a null sender, because the class is static and there is no instance to pass.
        /// </summary>
        public static event EventHandler Changed;

        /// <summary>
        /// Starts at Release, so only the flags contained in Release are active until TraceFlags is
        /// set.
        /// </summary>
        private static ClientTraceFlag _traceFlags = ClientTraceFlag.Release;

        public static ClientTraceFlag TraceFlags
        {
            get
            {
                return _traceFlags;
            }
            set
            {
                // Setting the same value returns early, so nothing is logged and Changed is not
                // raised for a change that does nothing.
                if (_traceFlags == value)
                    return;

                Source.TraceInformation($"Changed client trace flags from {_traceFlags} to {value}");
                _traceFlags = value;
                Changed?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// HasFlag is true only when every bit of the tested flag is set, so a flag made of several
        /// bits needs all of them.
        /// </summary>
        public static bool IsTraceState => TraceFlags.HasFlag(ClientTraceFlag.State);

        public static bool IsTraceControl => TraceFlags.HasFlag(ClientTraceFlag.Control);

        public static bool IsTraceCacheContainment => TraceFlags.HasFlag(ClientTraceFlag.CacheContainment);

        public static bool IsTraceCacheLinkage => TraceFlags.HasFlag(ClientTraceFlag.CacheLinkage);

        public static bool IsTraceCachePostProcessing => TraceFlags.HasFlag(ClientTraceFlag.CachePostProcessing);

        public static bool IsTraceRegistered => TraceFlags.HasFlag(ClientTraceFlag.Registered);

        public static bool IsTraceReport => TraceFlags.HasFlag(ClientTraceFlag.Report);

        public static bool IsTraceProgress => TraceFlags.HasFlag(ClientTraceFlag.Progress);

        public static bool IsTraceLogStack => TraceFlags.HasFlag(ClientTraceFlag.LogStack);

        public static bool IsTraceLogEmbedded => TraceFlags.HasFlag(ClientTraceFlag.LogEmbedded);

        public static bool IsTraceLogId => TraceFlags.HasFlag(ClientTraceFlag.LogId);

        public static bool IsTraceLogSync => TraceFlags.HasFlag(ClientTraceFlag.LogSync);

        public static bool IsTraceLogGroup => TraceFlags.HasFlag(ClientTraceFlag.LogGroup);

        public static bool IsTraceLauncher => TraceFlags.HasFlag(ClientTraceFlag.Launcher);

        public static bool IsTraceMutex => TraceFlags.HasFlag(ClientTraceFlag.Mutex);

        public static bool IsTraceDemandQueue => TraceFlags.HasFlag(ClientTraceFlag.DemandQueue);

        public static bool IsTraceSequenceActivation => TraceFlags.HasFlag(ClientTraceFlag.SequenceActivation);

        public static bool IsTracePermission => TraceFlags.HasFlag(ClientTraceFlag.Permission);

        public static bool IsTraceSync => TraceFlags.HasFlag(ClientTraceFlag.Sync);

        public static bool IsTraceUpdateTimer => TraceFlags.HasFlag(ClientTraceFlag.UpdateTimer);
    }
}
