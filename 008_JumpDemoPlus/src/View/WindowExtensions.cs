using System.Windows;
using ELTENOR.Library;

namespace JumpDemoPlus.View
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Records the window's life in the operation log: an operation named after the window
        /// type runs from its opening to its closing, and each activation polls the log so its
        /// periodic reports are written while the program is in use.
        /// </summary>
        public static void DriveOperationLog(this Window window)
        {
            var name = window.GetType().Name;
            long activeId = 0;
            window.SourceInitialized += (sender, e) => activeId = OperationLog.Start(name);
            window.Activated += (sender, e) => OperationLog.Poll();
            window.Closed += (sender, e) => OperationLog.Finish(name, activeId);
        }
    }
}
