/*
 * Application entry point that sets up process-wide services before any window appears and tears
 * them down on exit. The constructor calls StaticLocker.Initialise, then OnStartup shows a splash
 * screen, registers the unexpected-exception handler, initializes AppInfo, opens the log, applies
 * trace flags from the command line, installs a global key handler and the culture, initializes
 * Services, and finally hands the splash its status text and auto-close timeout. If both
 * "--verbose" and "--noclienttrace" are passed, "--verbose" wins because of the else-if.
 * Ctrl+Shift key chords on any window change trace flags or toggle extended mode at runtime.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using ELTENOR.Client;
using ELTENOR.Core;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.WPFLibrary;

namespace Leaderboard
{
  public partial class App : Application
  {
    #region cTor
    public App()
    {
      StaticLocker.Initialise();
    }
    #endregion // cTor

    #region Overrides of Application

    protected override void OnStartup(StartupEventArgs e)
    {
      var splash = new SplashWindow(null)
      {
        SplashImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Splash.png", UriKind.Absolute))
      };
      // The splash is shown first so it stays visible while the slower initialization below,
      // including Services.Init, runs.
      splash.Show();
      base.OnStartup(e);
      // Support.FlushLogFile is passed as a delegate to the unexpected-exception handler.
      UnexpectedExceptionHandler.Register(this, Support.FlushLogFile, true);

      // Initialize / compute the AppInfo singleton class with basic information about the current process
      AppInfo.Init(Leaderboard.Properties.Resources.APP_ID, @"SOFTWARE\Example Systems\LorreTra");
      Support.OpenLogFile();

      // Handle "--verbose" command line and "--noclienttrace" command line:
      if (e.Args.Any(arg => arg == "--verbose"))
        ClientTrace.TraceFlags = ClientTraceFlag.All;
      else if (e.Args.Any(arg => arg == "--noclienttrace"))
        ClientTrace.TraceFlags = ClientTraceFlag.None;

      // A class handler on Window covers every window in the application, including ones opened
      // later, without each window subscribing itself.
      EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyUpEvent,
                                        new KeyEventHandler(_OnWindowKeyUp));
      // WPF otherwise formats bound numbers and dates as en-US; this makes all elements default to
      // the current culture. It may be called only once per type, so it must stay in startup.
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                                                         new FrameworkPropertyMetadata(
                                                            XmlLanguage.GetLanguage(
                                                                System.Globalization.CultureInfo.CurrentCulture.
                                                                  IetfLanguageTag)));
      Services.Init();
      splash.StatusText = "";
      splash.AutoCloseTimeout = 2000;
    }

    protected override void OnExit(ExitEventArgs e)
    {
      // Shutdown runs in reverse of startup: services are disposed before the log file is closed.
      Services.Dispose();
      Support.CloseLogFile();
      base.OnExit(e);
    }

    #endregion // Overrides of Application

    private void _OnWindowKeyUp(object sender, KeyEventArgs e)
    {
      // Only the left Ctrl and left Shift keys count; for example, right Ctrl+Shift+A does
      // nothing.
      if (!Keyboard.IsKeyDown(Key.LeftCtrl) || !Keyboard.IsKeyDown(Key.LeftShift))
        return;
      switch (e.Key)
      {
        // Enable all trace flags (CTRL+SHIFT+A)
        case Key.A:
          // Each case assigns the whole flag set, replacing the previous flags rather than adding
          // to them.
          ClientTrace.TraceFlags = ClientTraceFlag.All;
          break;
        // Client state and test loading (CTRL+SHIFT+R)
        case Key.R:
          ClientTrace.TraceFlags =
            ClientTraceFlag.DemandQueue |
            ClientTraceFlag.State |
            ClientTraceFlag.LogEmbedded |
            ClientTraceFlag.LogEmbedded | // We also the raw data for recording
            ClientTraceFlag.Mutex; // and ole data
          break;
        // Debug mode (CTRL+SHIFT+D)
        case Key.D:
          ClientTrace.TraceFlags =
            ClientTraceFlag.LogEmbedded |
            ClientTraceFlag.LogEmbedded |
            ClientTraceFlag.State |
            ClientTraceFlag.CachePostProcessing |
            ClientTraceFlag.Sync |
            ClientTraceFlag.Control |
            ClientTraceFlag.Progress |
            ClientTraceFlag.DemandQueue |
            ClientTraceFlag.Mutex;
          break;
        // Toggle extended mode (CTRL+SHIFT+E)
        case Key.E:
          // This is a toggle, so pressing Ctrl+Shift+E twice restores the original mode.
          Services.AppStateService.IsExtendedMode =
            !Services.AppStateService.IsExtendedMode;
          break;
      }
    }
  }
}
