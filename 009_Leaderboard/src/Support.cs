using ELTENOR.Core;
using ELTENOR.Model;
using Serilog;
using Serilog.Core;
using System.Diagnostics;
using ELTENOR.Library;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;
using ELTENOR.Library.Utils;

namespace Leaderboard
{
    public static class Support
    {
        public static void OpenLogFile()
        {
            // The trace file and its sources are set up first, so the Trace lines below are
            // written to it.
            ELTENOR.Core.Support.OpenLogFile(
                "Leaderboard",
                TraceOptions.DateTime,
                31,
                10
            ); // creates log file

            // Include N-squared Platform trace sources as part of our log file

            ELTENOR.Core.Support.AddLogFileListenerSource(
                "Leaderboard",
                "ELTENOR.Client",
                "ELTENOR.ClientLog",
                "ELTENOR.ClientCache",
                "ELTENOR.ClientProgress",
                "ELTENOR.ClientProvider",
                "ELTENOR.Model",
                "ELTENOR.Data",
                "ELTENOR.Platform",
                "ELTENOR.Evaluation",
                "ELTENOR.ImportExport",
                "ELTENOR.OperationLog");

            // Throw a few logging lines into the listener trace source
            var info = AppInfo.Info;

            // These lines go to the "Leaderboard" trace source attached above, so they are written
            // to the log file.
            Trace.TraceInformation("Welcome to Leaderboard !!!");
            Trace.TraceInformation("SessionId: " + info.SessionId);
            Trace.TraceInformation("SupportId: " + info.SupportId);

            // Setup settings-based logging context enrichment & logging level switching
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("Application", info.AppId)
                .Enrich.WithProperty("SessionId", info.SessionId)
                .Enrich.WithProperty("SupportId", info.SupportId)
                .Enrich.WithAssemblyVersion()
                .ReadFrom.AppSettings()
                .CreateLogger();

            Log.ForContext<App>()
                .ForContext("OperatingSystem", info.OSInfo)
                .ForContext("OSCulture", info.OSCulture)
                .ForContext("CurrentCulture", info.AppCulture)
                .ForContext("UserAgent", info.UserAgent)
                .ForContext("AcceptLanguage", info.AcceptLanguage)
                .Information("LorreTra Leaderboard Started");

            // Initialize a file-only OperationLog session
            ELTENOR.Library.OperationLog.Init();
        }

        /// <summary>
        /// Writes what the trace file holds so far, e.g. before a fatal error closes the program.
        /// </summary>
        public static void FlushLogFile()
        {
            ELTENOR.Core.Support.FlushLogFile();
        }

        /// <summary>
        /// Runs in reverse order of OpenLogFile. The locker report and the goodbye line are written
        /// while the trace file is still open, and Log.CloseAndFlush runs last to flush buffered
        /// Serilog sinks.
        /// </summary>
        public static void CloseLogFile()
        {
            // Force inclusion of the process (source) static locker operation logs
            StaticLocker.Report(ELTENOR.Library.TraceSource.GetCreate("Leaderboard"));

            ELTENOR.Library.OperationLog.Exit();
            Trace.TraceInformation("Goodbye from Leaderboard !!!");
            ELTENOR.Core.Support.CloseLogFile();
            Log.CloseAndFlush();
        }
    }
}
