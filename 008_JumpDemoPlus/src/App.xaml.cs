/*
 * Handles start-up and shutdown of the WPF application and makes sure only one copy of it runs.
 * OnStartup opens the trace log, applies command-line trace switches, shows a splash window and
 * upgrades the user settings. It then claims a named mutex; a later process instead signals a
 * named event and shuts down, and the first process's background thread answers that signal by
 * bringing its main window forward. Only the surviving instance configures Serilog, creates
 * AppControl and the main window. OnExit releases the handles and AppControl, cleans temp folders
 * and closes both logs last.
 */
using System;
using System.Diagnostics;
using System.IO.Packaging;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using JumpDemoPlus.ViewModel;
using ELTENOR.WPFLibrary;
using ELTENOR.Core;
using Newtonsoft.Json;
using System.Linq;
using JumpDemoPlus.Model;
using JumpDemoPlus.Properties;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Measurement;
using Serilog;

namespace JumpDemoPlus
{
    public partial class App
    {
        #region Private Data Members

        /// <summary>
        /// Every process running the app opens the mutex and event by these names, so they must
        /// match across instances or the single-instance check stops working.
        /// </summary>
        const string _appMutexId = "{D0914AED-128F-496F-9049-F452BE5C00BD}";
        const string _appEventId = "{EA4FC18F-06FE-466B-95F2-8DD57AA6C313}";

        /// <summary>
        /// The mutex and event are created in _CheckSingleInstance and AppControl in OnStartup; all
        /// three are disposed in OnExit.
        /// </summary>
        Mutex _appMutex = null;
        EventWaitHandle _appEventHandle = null;
        AppControl _AppControl = null;

        #endregion

        #region Public Static Properties
        
        public static ELTENOR.Library.TraceSource Trace
        {
            get { return AppTrace.Source; }
        }

        #endregion

        #region Constructor
        
        public App()
        {
            // Paired with StaticLocker.Report in OnExit, which writes its result to Trace.
            StaticLocker.Initialise();
        }

        #endregion

        #region Overrides
        
        protected override void OnStartup(StartupEventArgs e)
        {
            // Opened first so that every later trace message, including the welcome lines, reaches
            // the file.
            Support.OpenLogFile(
              logName: "LorreTraJump",
              options: TraceOptions.DateTime | TraceOptions.ThreadId,
              keepDays: 31,
              minCount: 10);
            Support.AddLogFileListenerSource(
                "JumpDemoPlus",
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
                "ELTENOR.OperationLog"
              );

            // Arguments must match exactly; --verbose is tested first, so it wins when both
            // switches are given, and with neither the trace flags stay unchanged.
            if (e.Args.Any(arg => arg.Equals("--verbose")))
            {
                ClientTrace.TraceFlags = ClientTraceFlag.All;
            }
            else if (e.Args.Any(arg => arg.Equals("--noclienttrace")))
            {
                ClientTrace.TraceFlags = ClientTraceFlag.None;
            }

            base.OnStartup(e);
            
            // Support.FlushLogFile is passed in so pending log output can be flushed when an
            // unexpected exception is handled.
            UnexpectedExceptionHandler.Register(this, Support.FlushLogFile, false);

            AppInfo.Init(JumpDemoPlus.Properties.Resources.APP_ID, "SOFTWARE\\ELTENOR Technologies\\LorreTra");

            var splashWindow = new SplashWindow(null)
            {
                SplashImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Splash.png", UriKind.Absolute))
            };
            splashWindow.Show();

            Trace.TraceInformation("Welcome to LorreTra Jump !!!");
            Trace.TraceInformation("SessionId: " + AppInfo.Info.SessionId);
            Trace.TraceInformation("SupportId: " + AppInfo.Info.SupportId);

            // Runs before the single-instance check, so a second copy still upgrades or resets
            // settings before it exits.
            _InitSettings();
            // When another instance already holds the mutex, this one has already signalled it;
            // returning skips creating the logger and window.
            if (!_CheckSingleInstance())
            {
                Shutdown();
                return;
            }

            // Sinks and levels come from the app config through ReadFrom.AppSettings; the enriched
            // properties are added to every event.
            Serilog.Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("Application", AppInfo.Info.AppId)
                .Enrich.WithProperty("SessionId", AppInfo.Info.SessionId)
                .Enrich.WithProperty("SupportId", AppInfo.Info.SupportId)
                .Enrich.WithAssemblyVersion()
                .ReadFrom.AppSettings()
                .CreateLogger();
            Serilog.Log.ForContext("OperatingSystem", AppInfo.Info.OSInfo)
                .ForContext("OSCulture", AppInfo.Info.OSCulture)
                .ForContext("CurrentCulture", AppInfo.Info.AppCulture)
                .ForContext("UserAgent", AppInfo.Info.UserAgent)
                .ForContext("AcceptLanguage", AppInfo.Info.AcceptLanguage)
                .Information("LorreTra Jump Started");

            OperationLog.Init();

            _AppControl = new AppControl();
            
            splashWindow.StatusText = "";
            splashWindow.AutoCloseTimeout = 2000;
            // The listener thread casts MainWindow to View.MainWindow, so this is the window it
            // raises on a second launch.
            MainWindow = new View.MainWindow();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // After the handles and AppControl are released, the log file and Serilog are closed
            // last so earlier messages are still written.
            base.OnExit(e);
            
            _appEventHandle?.Dispose();
            _appEventHandle = null;

            _appMutex?.Dispose();
            _appMutex = null;

            _AppControl?.Dispose();
            _AppControl = null;

            //Clean all temp folders folder
            PathUtils.CleanTempFolders();

            StaticLocker.Report(Trace);
            OperationLog.Exit();

            Trace.TraceInformation("Goodbye from LorreTra Jump !!!");
            Support.CloseLogFile();
            Serilog.Log.CloseAndFlush();
        }

        #endregion

        #region Private Member Functions
        /// <summary>
        /// Initialize app settings for current user
        /// </summary>
        private void _InitSettings()
        {
            try
            {
                // New version upgrade checks the settings flag.
                // If call into Upgrade() resets the flag to false, 
                // and the app settings will not be updated.
                if (Settings.Default.UpgradeSettings)
                {
                    // Upgrade copies the previous version's user settings; the two library
                    // settings objects are upgraded in the same pass because they share this one
                    // flag.
                    Settings.Default.Upgrade();
                    ELTENOR.Evaluation.Properties.Settings.Default.Upgrade();
                    ELTENOR.Measurement.Properties.Settings.Default.Upgrade();
                    Settings.Default.UpgradeSettings = false;
                    Settings.Default.Save();
                    ELTENOR.Evaluation.Properties.Settings.Default.Save();
                    ELTENOR.Measurement.Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                // Any failure during upgrade or save resets all three settings objects to defaults
                // and clears the flag, so the next start does not retry the upgrade.
                Trace.TraceError("Unable to load application user.config settings file, reverting to defaults - " + ex.Message);
                Settings.Default.Reset();
                Settings.Default.UpgradeSettings = false;
                ELTENOR.Evaluation.Properties.Settings.Default.Reset();
                ELTENOR.Measurement.Properties.Settings.Default.Reset();
                Settings.Default.Save();
                ELTENOR.Evaluation.Properties.Settings.Default.Save();
                ELTENOR.Measurement.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Allow only one instance of the running application. If already an instance is running,
        /// bring it to front.
        /// </summary>
        /// <returns>True if current instance is not an running instance, else false</returns>
        private bool _CheckSingleInstance()
        {
            bool CreatedNew;
            // initiallyOwned is true; CreatedNew is true only when this process created the named
            // mutex, which marks it as the first instance.
            _appMutex = new Mutex(true, _appMutexId, out CreatedNew);
            // Auto-reset, so each Set wakes the waiting thread exactly once and the event returns
            // to unsignalled.
            _appEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset, _appEventId);

            if (CreatedNew)
            {
                // Each signal from a later instance ends one WaitOne; the call is marshalled onto
                // the UI thread with BeginInvoke because this thread cannot touch the window.
                Thread appThread = new Thread(new ThreadStart(() =>
                {
                    while (_appEventHandle.WaitOne())
                    {
                        Current.Dispatcher.BeginInvoke((Action)(() => ((View.MainWindow)MainWindow).ShowMainWindow()));
                    }
                }));

                // A background thread does not keep the process alive, so the endless wait loop
                // does not block shutdown.
                appThread.IsBackground = true;
                appThread.Start();
            }
            else
            {
                // Wakes the first instance's listener; this process then returns false and shuts
                // itself down.
                _appEventHandle.Set();
            }

            return CreatedNew;
        }

        #endregion
    }
}
