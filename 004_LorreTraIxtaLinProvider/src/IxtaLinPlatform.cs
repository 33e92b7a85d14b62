namespace LorreTra.IxtaLinProvider
{
	using System;
	using System.Collections.Generic;

	using LorreTra.IxtaLinProvider.Properties;

	using LorreTra.DorriNor.XPV7;

	using ELTENOR.Library;
	using ELTENOR.Platform;
	using ELTENOR.Sample;

	public class IxtaLinPlatform
	{
		public String DeviceId 
		{
			get
			{
				return this._device?.DeviceId;
			}
		}

		public IxtaLinPlatformConfig Config { get; private set; }

		public PlatformInfo Platform { get; private set; }

        public static TraceSource Trace 
		{
			get
			{
				return PlatformTrace.Source;
			}
		}

        /// <summary>
        /// Decimal places kept when rounding scaled forces and components.
        /// </summary>
        private const int ROUND_DPS = 2;
		/// <summary>
		/// Number of leading samples discarded at the start of each measurement before averaging
		/// begins.
		/// </summary>
		private const int MEASURE_SAMPLES_MARGIN = 100;

        private DorriNor.XPV7.XPV7Device _device;

        /// <summary>
        /// _sampleTimebase is the timestamp given to the next point and advances by _samplePeriod
        /// (1/frequency) per converted sample. For example, at 1000 Hz the timestamps run 0, 0.001,
        /// 0.002 s.
        /// </summary>
        private double _samplePeriod;
		private double _sampleTimebase;

        private bool _includeComponents;
        private bool _includeCustom;

        /// <summary>
        /// Counts samples seen in the current measurement. It starts negative so the first
        /// MEASURE_SAMPLES_MARGIN samples are skipped. Once it is non-negative it equals the number
        /// of samples summed into the _measureFz accumulators.
        /// </summary>
        private int _measureDataSamples;
        private int _measureMinSamples = 1000;
        private double _measureFz1;
		private double _measureFz2;
		private double _measureFz3;
		private double _measureFz4;

        /// <summary>
        /// Per-channel tare averages and their sum. Both stay unset until SetTareMeasure runs, and
        /// until then no sample points are produced.
        /// </summary>
        private ForceComponents _tareMeasure;
        private double _tareFz;

		public IxtaLinPlatform(DorriNor.XPV7.XPV7Device device, IxtaLinPlatformConfig config)
		{
			if (device == null)
			{
				throw new ArgumentNullException("device");
			}

			this.Platform = new PlatformInfo(
                deviceId: device.DeviceId,
                shortName: device.Info.SerialNo, 
				name: Resources.PROVIDER_NAME_IXTALIN + ";" + device.Info.ModelNo + "," + device.Info.SerialNo + "," + device.Info.VersionNo,
				recordingType: RecordingType.Single, 
				supportedOutputs: RecordingOutput.ForceZ | RecordingOutput.ForceComponents | RecordingOutput.CustomComponents);
			this._device = device;
			this.Config = config ?? new IxtaLinPlatformConfig(device.DeviceId);
		}

        public void InitMeasure(int measurePeriodMS)
        {
            this._measureFz1 = 0;
            this._measureFz2 = 0;
            this._measureFz3 = 0;
            this._measureFz4 = 0;
            // The target sample count comes from the period and the device rate. For example, 1000
            // ms at 1000 Hz gives 1000 samples. With the 100-sample margin, 1100 samples must be
            // read before the measurement is complete.
            this._measureMinSamples = measurePeriodMS * this._device.Settings.SampleFrequency / 1000;
            this._measureDataSamples = -1 * MEASURE_SAMPLES_MARGIN;
        }

        // Read samples returning true if sufficient data avaiulable to compelte measurement
        public bool ReadMeasureSamples()
        {
            var samples = this._device.PopSamples();
            // A null batch contributes nothing, and null samples inside a batch are skipped by
            // _DeviceSampleMeasure.
            samples?.ForEach(s => this._DeviceSampleMeasure(s));
            // Samples keep being summed after the target is reached until the caller stops
            // reading. CompleteMeasure divides by the actual count, so the average stays correct.
            return this._measureDataSamples >= this._measureMinSamples;
        }

		public ForceComponents CompleteMeasure()
		{
            // This check is what rejects a measurement that ended early, for example when the
            // caller's wait timed out before enough samples arrived.
            if (this._measureDataSamples < this._measureMinSamples)
            {
                throw new IxtaLinException(Resources.ERROR_IXTALIN_TARE_TOO_FEW_SAMPLES, this.Platform.Name, this._measureMinSamples);              
            }

            // Each channel sum becomes that channel's mean raw count. The accumulators are
            // overwritten, so CompleteMeasure must not be called twice without a new InitMeasure.
            this._measureFz1 /= this._measureDataSamples;
            this._measureFz2 /= this._measureDataSamples;
            this._measureFz3 /= this._measureDataSamples;
            this._measureFz4 /= this._measureDataSamples;

            ForceComponents measure = new ForceComponents(
                fz1: this._measureFz1,
                fz2: this._measureFz2,
                fz3: this._measureFz3,
                fz4: this._measureFz4
            );

            IxtaLinPlatform.Trace.TraceInformation(this.Platform.Name + " measure complete - " + measure.ToString());
            return measure;
		}

		public void SetTareMeasure(ForceComponents measure)
		{
            double fzAvg = MathUtils.Average(measure.Fz1, measure.Fz2, measure.Fz3, measure.Fz4);
            double fzMax = MathUtils.Max(measure.Fz1, measure.Fz2, measure.Fz3, measure.Fz4);
            double fzMin = MathUtils.Min(measure.Fz1, measure.Fz2, measure.Fz3, measure.Fz4);
            // The measurement is rejected if the mean is below 1 or the channel spread exceeds 20%
            // of the mean. For example, 100, 110, 95, 105 has mean 102.5 and spread 15 (0.15), so
            // it is accepted. 100, 110, 50, 105 has mean 91.25 and spread 60 (0.66), so it is
            // rejected. The first test also keeps the division away from zero.
            if (fzAvg < 1.0 || (fzMax - fzMin)/fzAvg > 0.2)
            {
                throw new IxtaLinException(Resources.ERROR_IXTALIN_TARE_CHANNEL_PROBLEM, this.DeviceId);
            }

            this._tareMeasure = measure;
            // The tare total is the sum of the four channel averages and is subtracted from each
            // sample's four-channel sum.
            this._tareFz = measure.Fz1 + measure.Fz2 + measure.Fz3 + measure.Fz4;

            this.Platform.CurrentZero = new SamplePoint(0.0, new Force(this._tareFz), measure);

            IxtaLinPlatform.Trace.TraceVerbose(this.Platform.Name + " zero at " + this.Platform.CurrentZero.ToString());
        }

        public void StartSampling(int sampleFrequency, RecordingOutput outputs)
		{
		    // Only the device's own configured rate is accepted; the device rate is never changed
		    // here.
		    if (sampleFrequency != this._device.Settings.SampleFrequency)
            {
                throw new IxtaLinException("Unsupported sampling frequency");
            }

            this._includeComponents = outputs.HasFlag(RecordingOutput.ForceComponents);
			this._includeCustom = outputs.HasFlag(RecordingOutput.CustomComponents);

			// Timestamps restart at zero for each sampling run.
			this._sampleTimebase = 0;
			this._samplePeriod = 1.0 / sampleFrequency;

            this._device.StartSampling(0);

			PlatformTrace.Source.TraceInformation(this.Platform.Name + " sampling, Tare=" + this._tareFz + ", Slope=" + this.Config.Slope);
		}

		public List<SamplePoint> ReadSamples(bool readAndIgnore)
		{
			List<SamplePoint> points = new List<SamplePoint>();
			var samples = this._device.PopSamples();
            // When readAndIgnore is true the device queue is still drained, but its samples are
            // discarded. This keeps the backlog from building up while paused.
            if (samples == null || readAndIgnore)
			{
				return points;
			}
			foreach (var sample in samples)
			{
				SamplePoint point = this._DeviceSampleToSamplePoint(sample);
				if (point != null)
				{
					points.Add(point);
				}
			}
			return points;
		}

		public bool StopSampling(bool cleanUp = false)
		{
			try
			{
				this._device.StopSampling(cleanUp);
				return true;
			}
			catch (Exception ex)
			{
				if (!cleanUp)
				{
					Trace.TraceError(Resources.ERROR_IXTALIN_STOP_SAMPLING, ex.Message);
				}
				return false;
			}
		}
        
        private void _DeviceSampleMeasure(UInt16[] sample)
        {
            if (sample == null)
            {
                return;
            }

            // Samples arriving while the counter is still negative are counted but not summed,
            // which discards the start-up margin.
            if (this._measureDataSamples >= 0)
            {
                this._measureFz1 += (double)sample[0];
                this._measureFz2 += (double)sample[1];
                this._measureFz3 += (double)sample[2];
                this._measureFz4 += (double)sample[3];
            }
            this._measureDataSamples++;
        }

        private SamplePoint _DeviceSampleToSamplePoint(UInt16[] sample)
		{
            // Returning null before a tare makes ReadSamples drop the sample without advancing the
            // timebase.
            if (sample == null || this._tareMeasure == null)
			{
				return null;
			}

            double fz1 = sample[0];
            double fz2 = sample[1];
            double fz3 = sample[2];
            double fz4 = sample[3];

            // The total force is (sum of channels minus tare total) times Slope, rounded to 2
            // places. For example, with a sum of 4000, a tare of 3000 and slope 0.063224: 1000 ×
            // 0.063224 = 63.224, which becomes 63.22.
            Force force = new Force(Math.Round((fz1 + fz2 + fz3 + fz4 - this._tareFz) * this.Config.Slope, ROUND_DPS));
            ForceComponents components = this._includeComponents ?
                new ForceComponents(
                    Math.Round((fz1 - this._tareMeasure.Fz1) * this.Config.Slope, ROUND_DPS),
                    Math.Round((fz2 - this._tareMeasure.Fz2) * this.Config.Slope, ROUND_DPS),
                    Math.Round((fz3 - this._tareMeasure.Fz3) * this.Config.Slope, ROUND_DPS),
                    Math.Round((fz4 - this._tareMeasure.Fz4) * this.Config.Slope, ROUND_DPS)
                ) : null;
            // Custom components keep the unscaled raw counts for every channel, not the tared
            // values.
            IxtaLinCustomComponents custom = this._includeCustom ? new IxtaLinCustomComponents(sample) : null;
            
            SamplePoint point = new SamplePoint(this._sampleTimebase, force, components, custom);
            // The timebase advances only for converted samples, so timestamps count samples rather
            // than wall-clock time.
            this._sampleTimebase += this._samplePeriod;

            return point;
        }
    }
}
