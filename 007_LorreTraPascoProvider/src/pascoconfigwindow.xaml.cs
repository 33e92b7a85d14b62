using System;
using ELTENOR.Library;
using System.Windows;

namespace LorreTra.PascoProvider
{
    // Code-behind class for PascoConfig.
    // This will be called when configuring the build-in Pasco provider.
    public partial class PascoConfigWindow : Window
    {
        public PascoConfigWindow(PascoPlatformProvider provider, Window owner)
        {
            Owner = owner;
            _provider = provider;
            _viewModel = new PascoConfigViewModel(provider, new PascoUIHelper(this));
            DataContext = _viewModel;
            InitializeComponent();
        }

        // INITIALISATION

        // The window has been loaded and is being rendered (i.e. before being made visible)
        private async void OnContentRendered(object sender, EventArgs e)
        {
            // Initialise, configure and populate view model
            if (!await _viewModel.InitializeAsync())
            {
                // Closing with false reports cancellation to the caller when the first detection
                // fails.
                DialogResult = false;
                Close();
            }
        }

        // USER INTERACTIONS

        private async void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Revert, e.g. any reconfiguration has been performed and stop any activity
            await _viewModel.RestoreAsync();
            // Set only after the restore completes, so the provider is back in its starting setup
            // before the dialog returns.
            DialogResult = false;
            Close();
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            // Save keeps the provider initialised with the pending config as it currently stands.
            DialogResult = true;
            Close();
        }

        // TOPLEVEL CONTROL FIELDS

        private PascoPlatformProvider _provider;
        private PascoConfigViewModel _viewModel;
    }
}
