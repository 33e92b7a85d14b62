/*
 * Copies the bound settings' Pwd into a PasswordBox and copies typing back, since
 * PasswordBox.Password cannot take a data binding. The model-to-box direction runs on DataContext
 * change, on Loaded and whenever Settings.Current raises PropertyChanged for "Pwd"; the
 * box-to-model direction runs on PasswordChanged. The _isUpdatingPwd flag stops each direction
 * from triggering the other. Pressing Return in the box runs the Online or Submit command.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Interaction logic for ClientSettingsControl.xaml
    /// </summary>
    public partial class ClientSettingsControl : UserControl
    {
        public ClientSettingsControl()
        {
            InitializeComponent();
            DataContextChanged += ClientSettingsControl_DataContextChanged;
            Loaded += ClientSettingsControl_Loaded;
        }
        private void ClientSettingsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            {
                ClientSettingsViewModel dataContext = e.OldValue as ClientSettingsViewModel;
                if (dataContext != null)
                {
                    // Unhooking the previous Current keeps its password changes from overwriting
                    // the box once a different model is bound.
                    dataContext.Settings.Current.PropertyChanged -= Current_PropertyChanged;
                }
            }

            {
                ClientSettingsViewModel dataContext = e.NewValue as ClientSettingsViewModel;
                if (dataContext != null)
                {
                    dataContext.Settings.Current.PropertyChanged += Current_PropertyChanged;
                }
            }
            // Fills the box from the new model; if the new DataContext is not a settings model,
            // the box keeps its text.
            _updatePwd();
        }
        private void ClientSettingsControl_Loaded(object sender, RoutedEventArgs e)
        {
            _updatePwd();
        }
        private void Current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Pwd")
                _updatePwd();
        }
        private ClientSettingsViewModel ViewModel => this.DataContext as ClientSettingsViewModel;

        private bool _isUpdatingPwd = false;
        private void _updatePwd()
        {
            // Setting _password.Password raises PasswordChanged, which without this guard would
            // write the same value straight back into Pwd.
            if (_isUpdatingPwd)
                return;
            if (_password == null)
                return;
            var viewModel = ViewModel;
            if (viewModel == null)
                return;

            _isUpdatingPwd = true;
            _password.Password = viewModel.Settings.Current.Pwd;
            _isUpdatingPwd = false;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_isUpdatingPwd)
                return;
            if (_password == null)
                return;
            var viewModel = ViewModel;
            if (viewModel == null)
                return;

            _isUpdatingPwd = true;
            // If Pwd raises PropertyChanged here, _updatePwd sees the flag and returns, so the box
            // is not reset while the user types.
            viewModel.Settings.Current.Pwd = _password.Password;
            _isUpdatingPwd = false;
        }
        private void PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return && e.Key != Key.Return)
                return;

            var viewModel = ViewModel;
            if (viewModel == null)
                return;

            // The key is marked handled whenever a settings model is bound, even if neither
            // command is enabled; Online takes precedence over Submit.
            e.Handled = true;
            if (viewModel.IsOnlineEnabled)
                viewModel.OnlineCommand?.Execute(null);
            else if (viewModel.IsSubmitEnabled)
                viewModel.SubmitCommand?.Execute(null);
        }
    }
}
