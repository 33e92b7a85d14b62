/*
 * Runs a two-step calibration for one force platform: the user enters a lower known mass and
 * measures, then an upper mass and measures again. MeasureAsync sends each call to the current
 * step, and the IsLower and IsUpper flags advance only after a successful lower measurement. Both
 * steps read from the shared provider through _MeasureAsync, which sets IsMeasuring for the view
 * while the reading is awaited. The upper step turns the two readings into a slope and intercept
 * and writes them to the platform's config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ELTENOR.Library;
using ELTENOR.Sample;

namespace LorreTra.IxtaLinProvider
{
	public class IxtaLinCalibrateViewModel : BindableBase
	{
		IxtaLinPlatformProvider _provider;
		IxtaLinPlatformConfig _config;

		/// <summary>
		/// Position of this platform in the provider's platform list, used to pick its entry out of
		/// every measurement list.
		/// </summary>
		int _platformIdx;


		public double? LowerMass
		{
			get { return _lowerMass; }
			set { SetProperty(ref _lowerMass, value); }
		}


		public bool IsLower
		{
			get { return _isLower; }
			set { SetPropertyWithDependants(ref _isLower, value, "IsLowerVisibility"); }
		}

		public Visibility IsLowerVisibility
		{
			get { return _isLower ? Visibility.Visible : Visibility.Collapsed; }
		}


		public double? UpperMass
		{
			get { return _upperMass; }
			set { SetProperty(ref _upperMass, value); }
		}


		public bool IsUpper
		{
			get { return _isUpper; }
			set { SetPropertyWithDependants(ref _isUpper, value, "IsUpperVisibility"); }
		}

		public Visibility IsUpperVisibility
		{
			get { return _isUpper ? Visibility.Visible : Visibility.Collapsed; }
		}


		public bool IsMeasuring
		{
			get { return _isMeasuring; }
			set { SetPropertyWithDependants(ref _isMeasuring, value, "IsMeasuringVisibility"); }
		}

		public Visibility IsMeasuringVisibility
		{
			get { return _isMeasuring ? Visibility.Visible : Visibility.Collapsed; }
		}


		public ForceComponents LowerMeasure { get; private set; }

		public ForceComponents UpperMeasure { get; private set; }


		public IxtaLinCalibrateViewModel(IxtaLinPlatformProvider provider, IxtaLinPlatformConfig config)
		{
			_provider = provider ?? throw new ArgumentNullException(nameof(provider));
			_config = config ?? throw new ArgumentNullException(nameof(config));

			var idx = provider.IxtaLinPlatforms.FindItemIndex(p => p.DeviceId == config.DeviceId);
			if(idx < 0) {
				throw new ArgumentException($"Unable to find platform {config.DeviceId} in provider Platforms list");
			}
			_platformIdx = idx;
		}


		/// <summary>
		/// Returns false after the lower step, so the caller waits for the upper one, and true once
		/// calibration values are stored. Validation failures throw IxtaLinCalibrationException and
		/// leave the step unchanged.
		/// </summary>
		public async Task<bool> MeasureAsync()
		{
			if(IsLower) {
				await _MeasureLowerAsync();
				return false;
			}

			await _MeasureUpperAsync();
			return true;
		}



		async Task _MeasureLowerAsync()
		{
			if(!LowerMass.HasValue) {
				throw new IxtaLinCalibrationException(Properties.Resources.ERROR_CALIBRATE_LOWER_REQUIRED);
			}

			// Range must be 10 - 50 kg
			if(LowerMass < 10 || LowerMass > 50) {
				throw new IxtaLinCalibrationException(Properties.Resources.ERROR_CALIBRATE_LOWER_RANGE);
			}

			LowerMeasure = (await _MeasureAsync())[_platformIdx];

			IsLower = false;
			IsUpper = true;
		}


		async Task _MeasureUpperAsync()
		{
			if(!UpperMass.HasValue) {
				throw new IxtaLinCalibrationException(Properties.Resources.ERROR_CALIBRATE_UPPER_REQUIRED);
			}

			// Range must be 50kg+
			var lower = LowerMass.GetValueOrDefault();
			var upper = UpperMass.GetValueOrDefault();

			// The upper mass must exceed the lower by at least 50: for example 20 and 80 pass,
			// while 20 and 60 fail.
			if(upper - lower < 50) {
				throw new IxtaLinCalibrationException(Properties.Resources.ERROR_CALIBRATE_UPPER_RANGE);
			}

			UpperMeasure = (await _MeasureAsync())[_platformIdx];

			// Each reading is reduced to the sum of its four vertical components, and the two sums
			// must differ by at least 1000.
			var minDiff = LowerMeasure.Fz1 + LowerMeasure.Fz2 + LowerMeasure.Fz3 + LowerMeasure.Fz4;
			var maxDiff = UpperMeasure.Fz1 + UpperMeasure.Fz2 + UpperMeasure.Fz3 + UpperMeasure.Fz4;
			if(maxDiff - minDiff < 1000) {
				throw new IxtaLinCalibrationException(Properties.Resources.ERROR_CALIBRATE_MEASURE_RANGE);
			}

			var slope = Math.Round(MathHelper.Kilo2Newton(upper - lower) / (maxDiff - minDiff), 8);
			if(slope < 0.01 || slope > 0.1) {
				throw new IxtaLinCalibrationException(Properties.Resources.ERROR_CALIBRATE_MEASURE_SLOPE);
			}

			_config.Slope = slope;
			// The intercept is chosen so that Slope times (reading sum minus Intercept) gives back
			// the converted lower mass at the lower reading's sum.
			_config.Intercept = Math.Round(minDiff - MathHelper.Kilo2Newton(lower) / _config.Slope, 2);
			_config.LastCalibrated = DateTime.Now;
		}


		async Task<List<ForceComponents>> _MeasureAsync()
		{
			IsMeasuring = true;
			try {
				var components = await _provider.MeasureAsync(2000);
				// A missing list, or one too short to hold this platform's entry, counts as a
				// failed measurement.
				if(components == null || _platformIdx >= components.Count) {
					throw new IxtaLinCalibrationException(Properties.Resources.ERROR_CALIBRATE_MEASURE_FAILED);
				}
				return components;

			} finally {
				IsMeasuring = false;
			}
		}

		double? _lowerMass;
		double? _upperMass;

		bool _isLower = true;
		bool _isUpper;
		bool _isMeasuring;
	}
}
