using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LorreTra.LorreTraProvider;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
    /// <summary>
    /// Interaction logic for LorreTraConfigWindow.xaml
    /// </summary>
    public partial class LorreTraConfigWindow
    {
        private readonly LorreTraConfigViewModel _viewModel;
        private bool _isProviderRestored;
        
        /// <summary>
        /// The view model needs this window for its UIHelper, and it must exist before the bindings
        /// in InitializeComponent.
        /// </summary>
        public LorreTraConfigWindow(LorreTraPlatformProvider provider)
        {
            // Create initial empty data context to bind to the view
            _viewModel = new LorreTraConfigViewModel(provider, new UIHelper(this));

            // Set data context
            DataContext = _viewModel;

            // Build UI
            InitializeComponent();
        }

        /// <summary>
        /// Devices are loaded only after the window is shown, so the initialising state is visible
        /// to the user.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            // Initialise from the current config on open
            await _viewModel.InitializeAsync();
        }

        private async void Window_Closing(object sender, CancelEventArgs e)
        {
            // This is the second pass, after the restore, so the close is allowed through.
            if (_isProviderRestored)
                return;

            // Hold the close until the provider has been restored
            var result = DialogResult;
            // The handler returns to WPF at the first await, so Cancel must be set before it.
            e.Cancel = true;

            // Check for a modified config and reinit provider if required
            await _viewModel.RestoreProviderAsync();

            _isProviderRestored = true;
            // Setting DialogResult on the modal window closes it again, and that re-entry passes
            // the guard above. A close without a result, such as the title bar button, uses
            // Close() instead.
            if (result != null)
                DialogResult = result;
            else
                Close();
        }

        private async void OnUpdateFirmwareClick(object sender, RoutedEventArgs e)
        {
            // Update device firmware, get the data context from button on the row we clicked
            if (((Button) e.Source).DataContext is LorreTraPlatformItem lorreTraPlatform)
            {
                var dialog = new FirmwareUpdateWindow(lorreTraPlatform) { Owner = this };
                // This call is modal, so the flag below is read only after the update window has
                // closed.
                dialog.ShowDialog();

                // Refresh list afters close
                if (dialog.IsRefreshRequiredAfterClose)
                    await _viewModel.InitializeAsync();
            }
        }

        /// <summary>
        /// Window_Closing runs RestoreProviderAsync again. Config has just been reset from
        /// _initConfig, so that second call changes nothing.
        /// </summary>
        private async void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Recover provider to original config
            await _viewModel.RestoreProviderAsync();
            
            // Cancel changes
            DialogResult = false;
        }

        /// <summary>
        /// SaveAsync copies Config into _initConfig, so the restore during closing finds no
        /// difference.
        /// </summary>
        private async void OnSaveClick(object sender, RoutedEventArgs e)
        {
            // Update config and initialise provider
            await _viewModel.SaveAsync();

            // Save changes
            DialogResult = true;
        }
    }
}
