/*
 * Dialog that hosts the calibration view model. Each Measure click runs one step, and the dialog
 * closes with a true result only after the upper step succeeds.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorreTra.IxtaLinProvider
{
	/// <summary>
	/// Interaction logic for IxtaLinCalibrateWindow.xaml
	/// </summary>
	public partial class IxtaLinCalibrateWindow : Window
	{
		internal IxtaLinCalibrateViewModel ViewModel { get; private set; }

		public IxtaLinCalibrateWindow(IxtaLinPlatformProvider provider, IxtaLinPlatformConfig config, Window owner)
		{
			Owner = owner;

			ViewModel = new IxtaLinCalibrateViewModel(provider, config);

			this.DataContext = ViewModel;
			InitializeComponent();
		}


		async void OnMeasureClick(object sender, RoutedEventArgs e)
		{
			try {
				if(await ViewModel.MeasureAsync()) {
					this.DialogResult = true;
					this.Close();
				}

			} catch(Exception ex) {
				// Validation and measurement errors are shown in a message box and leave the
				// dialog open for another try.
				IxtaLinUIHelper.ShowErrorMessage(this, ex.Message);
			}
		}

		void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}
	}
}
