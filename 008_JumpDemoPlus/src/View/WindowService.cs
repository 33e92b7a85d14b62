/*
 * Looks for an open window whose view model reports the requested type. If none is found, it takes
 * the main window given at construction or creates a client-log or leaderboard window. It then
 * shows, restores and activates the window and returns its view model.
 */
using System.Linq;
using System.Windows;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Shows the program's windows by type; a window already open is brought forward rather than
    /// opened twice.
    /// </summary>
    public class WindowService : IWindowService
    {
        private readonly Window _MainWindow;

        public WindowService(Window mainWindow)
        {
            _MainWindow = mainWindow;
        }

        public IWindowViewModel ShowWindow(WindowTypeEnum type)
        {
            // A window matches only through its DataContext. With no current Application this is
            // null, so a window is chosen below.
            var window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => (w.DataContext as IWindowViewModel)?.ViewType == type);
            if (window == null)
            {
                switch (type)
                {
                    case WindowTypeEnum.Main:
                        window = _MainWindow;
                        break;
                    case WindowTypeEnum.ClientLog:
                        window = new ClientLogWindow();
                        break;
                    case WindowTypeEnum.Leaderboard:
                        window = new LeaderboardWindow();
                        break;
                    default:
                        // Other window types open nothing and give null.
                        return null;
                }
            }

            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
            return window.DataContext as IWindowViewModel;
        }
    }
}
