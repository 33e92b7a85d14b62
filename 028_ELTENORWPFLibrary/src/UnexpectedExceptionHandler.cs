/*
 * Logs unhandled dispatcher exceptions and shows an error box for them through a single shared
 * instance. Register wires an application's DispatcherUnhandledException to ShowFatalErrorWindow
 * and stores the flush callback and application used later. ShowFatalErrorWindow can also be
 * called directly.
 */
using ELTENOR.Library;
using Serilog;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace ELTENOR.WPFLibrary {

   public class UnexpectedExceptionHandler {

      static UnexpectedExceptionHandler() {
         instance = new UnexpectedExceptionHandler();
      } // ctor

      public static UnexpectedExceptionHandler Instance { 
         get { return instance; }
      }

      public static void Register(Application app, Action flush, bool terminateOnException = true) {
         var handler = Instance;
         handler.Flush = flush;
         handler._appInstance = app;
         // Each call adds another subscription and replaces the stored flush callback and app.
         // With terminateOnException true, the exception stays unhandled, so WPF's default
         // handling ends the process once the box is closed.
         app.DispatcherUnhandledException += (s, e) => {
            handler.ShowFatalErrorWindow(e.Exception);
            // By default, we kill the application to stop an unknown state.  Users of this class may
            // choose to not have their application terminate unexpectedly.
            e.Handled = !terminateOnException;
         };
      } // Register()

      private UnexpectedExceptionHandler() {
      } // ctor()

      private bool IsMessageBoxActive {
         get;
         set;
      }

      public void ShowFatalErrorWindow(Exception e) {
         LogException(e);
         // Every exception is logged, but no second box opens while one is showing.
         // MessageBox.Show runs a modal message loop, so further dispatcher exceptions can arrive
         // during it.
         if (!IsMessageBoxActive) {
            IsMessageBoxActive = true;
            Action showBox = () => {
               try {
                  MessageBox.Show(
                     "An unexpected error has occurred and the application has to close. Please report this error along with the details below to Prirarel support:\r\n\r\n" + 
                     e.InnermostException().Message, "Unexpected Application Error");
               } catch (Exception ex) {
                  LogException(ex);
               }
               IsMessageBoxActive = false;
            };

            var dispatcher = _appInstance?.Dispatcher;
            // Invoke blocks until the box is closed on the application's thread; with no stored
            // app, the box shows on the calling thread.
            if ((dispatcher != null) && (!dispatcher.CheckAccess())) {
               // Execute on thread that owns _appInstance.
               dispatcher.Invoke(showBox);

            } else {
               showBox();
            }
         }
      }

      private void LogException(Exception ex) {
         Log.ForContext<UnexpectedExceptionHandler>().Error(ex, "Unhandled exception");
         Trace.TraceError("UNEXPECTED EXCEPTION:\r\n" + ex.FullMessage());
         // Flushing after each entry gets the log written before a terminating exception ends the
         // process.
         Flush?.Invoke();
      }

      Action Flush;
      static readonly UnexpectedExceptionHandler instance;
      Application _appInstance;

   } // class UnexpectedExceptionHandler
} // namespace ELTENOR.WPFLibrary
