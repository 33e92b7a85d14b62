/*
 * Shows one plate's battery state as percentage text, a battery image picked by percentage band,
 * an overlay icon for the charger state, and a tooltip. The PowerStatus dependency property drives
 * it all. The constructor and the property-changed callback both call UpateControls, which
 * rebuilds all four visuals from the status and clears them when the status is null.
 */
using ELTENOR.Platform;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
	/// <summary>
	/// Interaction logic for PowerStatusIndicator.xaml
	/// </summary>
	public partial class PowerStatusIndicator : UserControl
	{
		public PowerStatusIndicator()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the named elements exist; with the default null
			// value this clears the display.
			UpateControls(PowerStatus);
		}

		/// <summary>
		/// Defaults to null, so nothing shows until a status is bound; every change is routed
		/// through OnPowerStatusChanged.
		/// </summary>
		public static DependencyProperty PowerStatusProperty = DependencyProperty.Register("PowerStatus", typeof(PowerStatus), typeof(PowerStatusIndicator), new FrameworkPropertyMetadata(null,
			new PropertyChangedCallback(OnPowerStatusChanged)));

		public PowerStatus PowerStatus
		{
			get { return (PowerStatus)GetValue(PowerStatusProperty); }
			set { SetValue(PowerStatusProperty, value); }
		}

		/// <summary>
		/// A new value that is not a PowerStatus becomes null through the cast, which clears the
		/// display instead of throwing.
		/// </summary>
		private static void OnPowerStatusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as PowerStatusIndicator)?.UpateControls(e.NewValue as PowerStatus);
		}

		private void UpateControls(PowerStatus powerStatus)
		{
			if (powerStatus != null)
			{
				PercentageText.Text = $"{ powerStatus.Percentage }%";
				BatteryIndicator.Source = BatteryImageSource(powerStatus);

				// The battery level line is set first; the charger branches below append a second
				// line to this tooltip.
				ToolTip = $"Plate battery status is { PowerStatus.BatteryLevel }";

				if (powerStatus.ChargerState == PowerChargerState.FastCharging)
				{
					InfoIcon.Source = new BitmapImage(new Uri(@"pack://application:,,,/LorreTra.LorreTraProviderConfigUI;component/Resources/BoltOverlay.png"));
					ToolTip = $"{ToolTip?.ToString()}\r\nPlate is fast charging";
				}
				else if (powerStatus.ChargerState == PowerChargerState.SlowCharging)
				{
					InfoIcon.Source = new BitmapImage(new Uri(@"pack://application:,,,/LorreTra.LorreTraProviderConfigUI;component/Resources/BoltOverlay.png"));
					ToolTip = $"{ToolTip?.ToString()}\r\nPlate is slow charging";
				}
				else if (powerStatus.ChargerState == PowerChargerState.Paused)
				{
					InfoIcon.Source = new BitmapImage(new Uri(@"pack://application:,,,/LorreTra.LorreTraProviderConfigUI;component/Resources/PausedOverlay.png"));
					ToolTip = $"{ToolTip?.ToString()}\r\nPlate charging is paused, unplug and plug the USB connection back in to continue charging";
				}
				else if (powerStatus.ChargerState == PowerChargerState.FaultedCharging)
				{
					InfoIcon.Source = new BitmapImage(new Uri(@"pack://application:,,,/LorreTra.LorreTraProviderConfigUI;component/Resources/BoltOverlayError.png"));
					ToolTip = $"{ToolTip?.ToString()}\r\nCharge status indicates there is a charging fault";
				}
				else
				{
					// Any other charger state shows no overlay, and the tooltip keeps only the
					// battery level line.
					InfoIcon.Source = null;
				}
			}
			else
			{
				PercentageText.Text = "";
				BatteryIndicator.Source = null;
				ToolTip = null;
				InfoIcon.Source = null;
			}
		}

		private string FormatTimeRemaining(int minutesRemaining)
		{
			// Splits minutes into hours and zero-padded minutes, e.g. 125 gives "2:05".
			return $"{ minutesRemaining / 60 }:{ minutesRemaining % 60:D2}";
		}

		private ImageSource BatteryImageSource(PowerStatus powerStatus)
		{
			// -1 marks a missing status so the check below returns no image.
			int batteryPercentage = powerStatus?.Percentage ?? -1;

			if (batteryPercentage < 0)
				return null;

			// Each band includes its lower bound: 75 gives Battery80.png, 10 gives Battery20.png,
			// 9 gives BatteryEmpty.png.
			string imageFilename = (batteryPercentage >= 90) ? "Battery100.png" :
				(batteryPercentage >= 70) ? "Battery80.png" :
				(batteryPercentage >= 50) ? "Battery60.png" :
				(batteryPercentage >= 30) ? "Battery40.png" :
				(batteryPercentage >= 10) ? "Battery20.png" :
				"BatteryEmpty.png";

			return new BitmapImage(new Uri(@"pack://application:,,,/LorreTra.LorreTraProviderConfigUI;component/Resources/" + imageFilename));
		}
	}
}
