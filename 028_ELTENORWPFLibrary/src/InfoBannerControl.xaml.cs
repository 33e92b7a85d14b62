using System;
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{

	public partial class InfoBannerControl : UserControl
	{
		/// <summary>
		/// Registered without metadata, so the default is null and the banner's TextBlock, bound by
		/// ElementName to _this, shows nothing until InfoText is set.
		/// </summary>
		public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register("InfoText", typeof(string), typeof(InfoBannerControl));
		
		public string InfoText
		{
			get { return (string)GetValue(InfoTextProperty); }
			set { SetValue(InfoTextProperty, value); }
		}
		public event EventHandler InfoTextClick;
		public event EventHandler CloseClick;

		public InfoBannerControl()
		{
			InitializeComponent();
		}

		private void Info_Click(object sender, RoutedEventArgs e)
		{
			// Forwards the original RoutedEventArgs, so handlers get this control as sender, not
			// the inner Button.
			InfoTextClick?.Invoke(this, e);
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			CloseClick?.Invoke(this, e);
		}

	}
}
