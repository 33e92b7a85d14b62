using System;
using System.ComponentModel;
using System.Windows;
using JumpDemoPlus.Properties;
using JumpDemoPlus.Service;
using JumpDemoPlus.ViewModel;

namespace JumpDemoPlus.View
{
    public class MainWindowBase : AppWindow<MainWindowViewModel>
    {
        /// <summary>
        /// The main window keeps its placement; it has no visible flag, since it is always open.
        /// </summary>
        public MainWindowBase() : base("MainWindowPlacement", null)
        {
        }
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml: hosts the current main view and overlay of the
    /// navigate service, the banner and the client status bar.
    /// </summary>
    public partial class MainWindow : MainWindowBase
    {
        public MainWindow()
        {
            // The view side of the services, which the view models reach through AppControl.
            AppControl.WindowService = new WindowService(this);
            AppControl.DialogService = new DialogService();

            InitializeComponent();

            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MainWindow_Loaded;

            ViewModel.InitialiseUI();

            // Windows that were open when the program last closed are opened again.
            if (Settings.Default.ClientLogWindowVisible)
            {
                AppControl.WindowService.ShowWindow(WindowTypeEnum.ClientLog);
            }
            if (Settings.Default.LeaderboardWindowVisible)
            {
                AppControl.WindowService.ShowWindow(WindowTypeEnum.Leaderboard);
            }
        }

        /// <summary>
        /// Closing is first put to the app (an active recording or pending uploads may keep it
        /// open); the window closes once the app reports IsClosing.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (ViewModel == null || ViewModel.IsClosing)
            {
                return;
            }
            e.Cancel = true;
            ViewModel.Close();
        }

        protected override void OnViewModelPropertyChanged(String propertyName)
        {
            if (propertyName == nameof(MainWindowViewModel.IsClosing) && ViewModel?.IsClosing == true)
            {
                // Deferred, since IsClosing may be set while the window's own Closing event runs.
                Dispatcher.BeginInvoke(new Action(Close));
            }
        }

        /// <summary>
        /// Brings the window forward, for a second copy of the program that was started.
        /// </summary>
        public void ShowMainWindow()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
        }
    }
}
