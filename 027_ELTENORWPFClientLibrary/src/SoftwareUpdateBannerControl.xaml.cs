/*
 * A banner shows while an update is assigned and hides when the update is cleared, with its text
 * taken from resources. Clicking the text opens the update's download URL and logs the outcome;
 * any failure is logged and shown in a message box. Show and hide animate the control's height
 * over 250 ms. Those storyboards are built only once the control has a rendered height, and until
 * then visibility is simply toggled.
 */
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.WPFClientLibrary.Properties;
using ELTENOR.WPFLibrary.Util;
using Serilog;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace ELTENOR.WPFClientLibrary
{
	public partial class SoftwareUpdateBannerControl
	{
		#region UpdateAvailable
		public SoftwareUpdate UpdateAvailable
		{
			get => GetValue(UpdateAvailableProperty) as SoftwareUpdate;
			set => SetValue(UpdateAvailableProperty, value);
		}
		public static readonly DependencyProperty UpdateAvailableProperty =
			DependencyProperty.Register(
				"UpdateAvailable",
				typeof(SoftwareUpdate),
				typeof(SoftwareUpdateBannerControl),
				new FrameworkPropertyMetadata(
					null,
					SoftwareUpdate_Changed
				)
			);

		private static void SoftwareUpdate_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as SoftwareUpdateBannerControl;
			if (c == null)
				return;
			c.OnSoftwareUpdateChanged();
		}
		#endregion UpdateAvailable

		#region ctor

		public SoftwareUpdateBannerControl()
		{
			InitializeComponent();
			// The change callback does not fire for the default null value, so the call here sets
			// the initial text and hides the banner.
			OnSoftwareUpdateChanged();
		}

		#endregion

		#region Event Handlers
		private void OnSoftwareUpdateChanged()
		{
			if (UpdateAvailable != null)
			{
				banner.InfoText = string.Format(Properties.Resources.UPDATE_AVAILABLE_INFO_TEXT, AppInfo.Info.AppName);
				_Show();
			}
			else
			{
				banner.InfoText = Properties.Resources.NO_UPDATE_AVAILABLE_INFO_TEXT;
				_Hide();
			}
		}

		private void Banner_InfoTextClick(object sender, EventArgs e)
		{
			var updateAvailable = UpdateAvailable;
			try
			{
				// A null update, a missing URL or a relative URL fails to parse here, and the
				// catch reports it like a launch failure.
				if (!Uri.TryCreate(updateAvailable?.DownloadUrl, UriKind.Absolute, out Uri uriResult))
				{
					throw new Exception("Invalid download Uri " + updateAvailable?.DownloadUrl);
				}
				// The original string is passed on, not the parsed Uri.
				System.Diagnostics.Process.Start(updateAvailable.DownloadUrl);
				Log.ForContext<SoftwareUpdateBannerControl>().Information("Downloading software update {AppId}/{UpdateVersion}", updateAvailable.AppId, updateAvailable.Version);
			}
			catch (Exception ex)
			{
				Log.ForContext<SoftwareUpdateBannerControl>().Error(ex, "Failed to download software update {AppId}/{UpdateVersion}", updateAvailable?.AppId, updateAvailable?.Version);
				MessageBox.Show("Unable to download the update - " + ex.Message);
			}
		}

		private void Banner_CloseClick(object sender, EventArgs e)
		{
			_Hide();
		}
		#endregion Event Handlers


		#region Control show/hide support
		Storyboard _hideStoryboard = null;
		Storyboard _showStoryboard = null;
		private void _Hide()
		{
			_SetupStoryboards();
			if (_hideStoryboard != null)
			{
				_hideStoryboard.Begin();
			}
			else
			{
				// This is reached when no storyboard exists yet, for example on the constructor's
				// first call before layout, so the banner collapses without animation.
				Visibility = Visibility.Collapsed;
			}
		}
		private void _Show()
		{
			Visibility = Visibility.Visible;
			// Before the first animated hide builds the storyboards, the banner just becomes
			// visible.
			_showStoryboard?.Begin();
		}
		private void _SetupStoryboards()
		{
			// Both storyboards are built together, only once, and only after the control has a
			// positive ActualHeight. That height is the animation's start or end value, so a zero
			// height would give a zero-length animation.
			if (_hideStoryboard != null || ActualHeight <= 0)
				return;
			_hideStoryboard = new Storyboard();
			DoubleAnimation _HeightOut = new DoubleAnimation()
			{
				To = 0,
				From = ActualHeight,
				Duration = new Duration(TimeSpan.FromMilliseconds(250)),
			};
			Storyboard.SetTarget(_HeightOut, this);
			Storyboard.SetTargetProperty(_HeightOut, new PropertyPath("Height"));
			_hideStoryboard.Children.Add(_HeightOut);

			_showStoryboard = new Storyboard();
			DoubleAnimation _HeightIn = new DoubleAnimation()
			{
				To = ActualHeight,
				From = 0,
				Duration = new Duration(TimeSpan.FromMilliseconds(250)),
			};
			Storyboard.SetTarget(_HeightIn, this);
			Storyboard.SetTargetProperty(_HeightIn, new PropertyPath("Height"));
			_showStoryboard.Children.Add(_HeightIn);
		}
		#endregion Control show/hide support
	}
}
