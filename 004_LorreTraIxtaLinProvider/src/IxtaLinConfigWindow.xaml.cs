/*
 * Configuration dialog. It starts the provider after its first render, opens a calibration dialog
 * for each platform, and exposes the edited Config. It closes with a true DialogResult on Save and
 * a false one on Cancel or start-up failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorreTra.IxtaLinProvider
{
	/// <summary>
	/// Interaction logic for IxtaLinConfigWindow.xaml
	/// </summary>
	public partial class IxtaLinConfigWindow : Window
	{
		public IxtaLinConfig Config
		{
			get { return _viewModel.Config; }
		}


		public IxtaLinConfigWindow(IxtaLinPlatformProvider provider, Window owner)
		{
			Owner = owner;
			_provider = provider;

			_viewModel = new IxtaLinConfigViewModel(provider);
			DataContext = _viewModel;

			InitializeComponent();

		}


		void OnLoaded(object sender, RoutedEventArgs e)
		{
		}


		/// <summary>
		/// Initialising here, after the window has rendered, lets the window appear before the
		/// provider starts. A start-up failure closes the dialog with a false result.
		/// </summary>
		void OnContentRendered(object sender, EventArgs e)
		{
			try {
				_viewModel.Initialize();

			} catch(Exception ex) {
				IxtaLinUIHelper.ShowErrorMessage(this, string.Format(Properties.Resources.MSG_CONFIG_INIT_FAILURE, ex.Message), Properties.Resources.TITLE_CONFIG_INIT_FAILURE);
				DialogResult = false;
				Close();
			}
		}


		void OnCalibrateClick(object sender, RoutedEventArgs e)
		{
			try {
				// The platform's device id comes from the clicked element's Tag. Errors, including
				// a calibration window that cannot find the platform, are shown as messages.
				string deviceId = (sender as FrameworkElement).Tag as string;
				var config = Config.FindPlatformConfig(deviceId, true);

				var wnd = new IxtaLinCalibrateWindow(_provider, config, this);
				wnd.ShowDialog();

			} catch(Exception ex) {
				IxtaLinUIHelper.ShowErrorMessage(this, ex.Message);
			}
		}

		void OnCancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}


		void OnSaveClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		IxtaLinPlatformProvider _provider;
		IxtaLinConfigViewModel _viewModel;
	}
}
