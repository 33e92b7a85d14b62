/*
 * Shows a splash window with version, info and status labels that closes on a timer or through its
 * key and mouse handlers, fading out first. The Closing handler catches the first close request
 * and cancels it. It then animates opacity to zero over FadeoutTime milliseconds and closes the
 * window for real. AutoCloseTimeout drives a dispatcher timer whose tick starts that same close
 * path.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
	public partial class SplashWindow : Window
	{
		public SplashWindow(Window owner = null)
		{
			InitializeComponent();

			// Set window owner.
			if (owner != null)
				Owner = owner;

			// Start timeout timer.
			_timer = new DispatcherTimer();
			_timer.Tick += _OnTimerTimeout;
			FadeoutTime = 500;
			// Zero keeps the timer stopped, so the window stays open until closed, unless
			// Show(int) or this property later sets a positive timeout.
			AutoCloseTimeout = 0;
			StatusText = "";

			// Show the three-part version number and the revision.
			var assemblyName = Assembly.GetCallingAssembly().GetName();
			// ToString(3) gives major.minor.build. MinorRevision is a signed 16-bit value, so the
			// ushort cast shows a revision of 40000 as 40000 rather than -25536.
			labelVersion.Content = string.Format(WPFLibrary.Properties.Resources.SPLASH_VERSION, assemblyName.Version.ToString(3), ((ushort)assemblyName.Version.MinorRevision).ToString());
			Trace.TraceInformation(labelVersion.Content + " " + InfoText);
		}

		public void Show(int autoCloseTimeout)
		{
			// Zero or negative keeps whatever timeout was already set.
			if (autoCloseTimeout > 0)
				AutoCloseTimeout = autoCloseTimeout;
			Show();
		}

		public string InfoText
		{
			get
			{
				return labelInfo.Content as string;
			}
			set
			{
				labelInfo.Content = value;
			}
		}

		public Color InfoColour
		{
			set
			{
				labelInfo.Foreground = new SolidColorBrush(value);
			}
		}

		public Color VersionColour
		{
			set
			{
				labelVersion.Foreground = new SolidColorBrush(value);
			}
		}

		public Color StatusColour
		{
			set
			{
				labelStatus.Foreground = new SolidColorBrush(value);
			}
		}

		public ImageSource SplashImageSource
		{
			set
			{
				splashImage.Source = value;
			}
		}

		public ImageSource CustomImageSource
		{
			set
			{
				customImage.Source = value;
				customImage.Visibility = (value != null) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public string StatusText
		{
			get
			{
				return labelStatus.Content as string;
			}
			set
			{
				labelStatus.Content = value;
			}
		}

		public int AutoCloseTimeout
		{
			get
			{
				return _closeTimeout;
			}
			set
			{
				// Each assignment stops and restarts the countdown, so the window closes the given
				// number of milliseconds after the latest assignment.
				_SetupCloseTimer(value);
				_closeTimeout = value;
			}
		}

		public int FadeoutTime { get; set; }

		private int _closeTimeout;
		private DispatcherTimer _timer = new DispatcherTimer();

		private void _SetupCloseTimer(int timeout)
		{
			// Setup the close timer to close this if we have a timeout.
			if (timeout > 0)
			{
				_timer.Stop();
				_timer.Interval = TimeSpan.FromMilliseconds(timeout);
				_timer.Start();
			}
			else if (_timer.IsEnabled)
				_timer.Stop();
		}

		private void _OnTimerTimeout(object sender, EventArgs e)
		{
			// Stopping prevents repeat ticks; Close then goes through the fade-out.
			_timer.Stop();
			this.Close();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
				this.Close();
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.Close();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Unsubscribe so that the later Close() is not intercepted again.
			this.Closing -= Window_Closing;

			// Cancel this close; the window is closed again once the fade-out completes.
			e.Cancel = true;

			// Start a closing animation.
			var animation = new DoubleAnimation(0.0, TimeSpan.FromMilliseconds(FadeoutTime));
			// A FadeoutTime of 0 gives a zero-length animation. A close request made while fading
			// is no longer intercepted and closes the window at once.
			animation.Completed += (s, _) => this.Close();
			this.BeginAnimation(OpacityProperty, animation);
		}
	}
}
