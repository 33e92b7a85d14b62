namespace LorreTra.IxtaLinProvider
{
    using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Threading;
	using System.Timers;
	using System.Windows;

	using LorreTra.DorriNor.XPV7;
	using LorreTra.IxtaLinProvider.Properties;

	using ELTENOR.Library;
	using ELTENOR.Platform;
	using ELTENOR.Sample;

	public sealed class IxtaLinPlatformProvider : PlatformProviderBase
    {
		/// <summary>
		/// This is null until RegisterProvider or EditProviderConfig assigns a config, so
		/// Initialize must come after one of them.
		/// </summary>
		private IxtaLinConfig IxtaLinConfig
		{
			get
			{
				return this.ProviderConfig as IxtaLinConfig;
			}
		}

		public override string ProviderName
        {
            get
            {
                return Resources.PROVIDER_NAME_IXTALIN;
            }
        }

		public override string ProviderTitle
        {
            get
            {
                return Resources.PROVIDER_TITLE_IXTALIN;
            }
        }

		public override UInt16 ProviderFlags
        {
            get
            {
                return 0x20;
            }
        }

		public override bool CanEditProviderConfig
        {
            get
            {
                return true;
            }
        }

		public override int PlatformCount 
		{
			get
			{
				return this._platforms.Count;
			}
		}

		public override IReadOnlyList<PlatformInfo> Platforms
		{
			get
			{
				return this._platforms;
			}
		}

		internal ReadOnlyCollection<IxtaLinPlatform> IxtaLinPlatforms
		{
			get
			{
				return this._ixtaLinPlatforms.AsReadOnly();
			}
		}

		public IxtaLinPlatformProvider() 
		{
			this.IsInitialized = false;
			this.IsZeroed = false;
			this.ProviderInfo = Resources.PROVIDER_INFO_NOTREGISTERED;

			this.IsSampling = false;
			this.IsPaused = false;

			// These handlers are attached once here and detached only on an explicit dispose.
			this._platformActions.SamplingAction += this._platformActions_SamplingAction;
			this._platformActions.SamplesReceived += this._platformActions_SamplesReceived;
		}

        ~IxtaLinPlatformProvider()
        {
            this.InternalDispose(false);
        }

		/// <summary>
		/// Sampling is stopped and events unhooked only on an explicit dispose; the timer is
		/// released on both paths.
		/// </summary>
		protected override void InternalDispose(bool disposing)
		{
			if (disposing)
			{
				this._StopSampling(true);

				this._platformActions.SamplesReceived -= this._platformActions_SamplesReceived;
				this._platformActions.SamplingAction -= this._platformActions_SamplingAction;
			}
            if (this._sampleTimer != null)
            {
                this._sampleTimer.Dispose();
            }
            this._sampleTimer = null;
		}

		public override bool RegisterProvider(string configData)
		{
			// Check if the hardware is no attached and don't register if it isn't present
			// Doesn't work if driver not install, so assume false wants to fail quietly
			if (!XPV7Device.CheckForDrivers())
            {
                IxtaLinPlatformProvider.Trace.TraceInformation("IxtaLin provider not registered, no drivers found");
				return false;
			}

            // A null, blank or unparsable config string yields null, and the provider then starts
            // from an empty config rather than failing registration.
            IxtaLinConfig config = IxtaLinConfig.Deserialize(configData);
			if (config != null)
			{
				this.ProviderConfig = config; // assign acceptable configuration
			}
			else
			{
				this.ProviderConfig = new IxtaLinConfig(); // replace obviouslykborken configuration with a fresh one
            }
			this.ProviderInfo = Resources.PROVIDER_INFO_NOTINITIALISED;
			return true;
		}

		public override bool EditProviderConfig(Object parent)
		{
			if (this.IsSampling)
			{
				throw new InvalidOperationException(Resources.ERROR_EDIT_CONFIG_SAMPLING);
			}

			bool reinitialise = false;

            IxtaLinConfigWindow configWindow = new IxtaLinConfigWindow(this, parent as Window);
            // Cancelling the dialog leaves the config and platforms untouched. On accept the new
            // config replaces the old one and the platforms are rebuilt, and Initialize may throw.
            if (configWindow.ShowDialog() == true)
			{
                this.ProviderConfig = configWindow.Config;
				this.Initialize();
				reinitialise = true;
			}

			return reinitialise;
		}

		public override bool Initialize()
		{
			if (this.IsSampling)
			{
				throw new InvalidOperationException(Resources.ERROR_IXTALIN_INITIALISE_SAMPLING);
			}

			this.IsInitialized = false;
			this.IsZeroed = false;

			// Both lists are cleared first, so a failed initialise leaves no platforms behind.
			this._platforms.Clear();
			this._ixtaLinPlatforms.Clear();
			this.ProviderInfo = Resources.PROVIDER_INFO_NOTINITIALISED;

			try
			{
                List<XPV7Device> devices = XPV7Device.FindDevices();
				if (devices.Count == 0)
				{
					Trace.TraceWarning(Resources.ERROR_IXTALIN_NO_PLATFORMS);
					this.ProviderInfo = Resources.PROVIDER_INFO_NOTPRESENT;
					return false;
				}

                // The first device's rate is the reference. Any mismatch sets it to -1, and since
                // later devices also differ from -1 it stays there. For example, rates 1000, 1000,
                // 500 end at -1 and initialisation throws.
                int sampleFrequency = devices[0].Settings.SampleFrequency;
                for (int ii = 0; ii < devices.Count; ii++)
                {
                    var device = devices[ii];
                    IxtaLinPlatformProvider.Trace.TraceInformation("IxtaLin device {0} - {1}Hz", device.DeviceId, device.Settings.SampleFrequency);
                    if (device.Settings.SampleFrequency != sampleFrequency)
                    {
                        sampleFrequency = -1;
                    }
                }
                if (sampleFrequency < 0)
                {
                    throw new IxtaLinException(Resources.ERROR_IXTALIN_FREQUENCY_NOT_COMMON);
                }
                // Rates below 200 Hz are rejected even when all devices agree.
                if (sampleFrequency < 200)
                {
                    throw new IxtaLinException(Resources.ERROR_IXTALIN_FREQUENCY_TOO_LOW);
                }
                this._supportedSamplingFrequency = sampleFrequency;

                for (int ii = 0; ii < devices.Count; ii++)
                {
                    // Missing config entries are created, so a newly seen device gets default
                    // calibration values added to the provider config.
                    IxtaLinPlatformConfig platformConfig = this.IxtaLinConfig.FindPlatformConfig(devices[ii].DeviceId, true);
                    IxtaLinPlatform platform = new IxtaLinPlatform(devices[ii], platformConfig);
                    this._ixtaLinPlatforms.Add(platform);
                    this._platforms.Add(platform.Platform);
                }

				this.ProviderInfo = String.Format(Resources.PROVIDER_INFO_IXTALIN, this.PlatformCount);
				this.IsInitialized = true;
			}
			catch (Exception ex)
			{
				// On any failure the lists are emptied and the provider is marked not present,
				// then the exception is rethrown to the caller.
				this._platforms.Clear();
				this._ixtaLinPlatforms.Clear();
				Trace.TraceError(Resources.ERROR_IXTALIN_CONFIG_FAILED, ex.Message);
				this.ProviderInfo = Resources.PROVIDER_INFO_NOTPRESENT;
				throw;
			}

			return this.IsInitialized;
		}

        public override void Release()
        {
			if (this.IsSampling)
			{
				throw new InvalidOperationException(Resources.ERROR_IXTALIN_RELEASE_SAMPLING);
			}
        }
        
        public override bool StartSampling(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
		{
			// A call while already sampling returns true without checking or applying the new
			// frequency or outputs.
			if (this.IsSampling)
			{
				return true;
            }
            if (!this.IsInitialized)
            {
                throw new InvalidOperationException(Resources.ERROR_IXTALIN_START_SAMPLING_NOTINITIALISED);
            }
            if (this.PlatformCount == 0)
			{
				throw new IxtaLinException(Resources.ERROR_IXTALIN_NO_PLATFORMS);
            }

			if (sampleFrequency != this._supportedSamplingFrequency)
			{
				throw new IxtaLinException(Resources.ERROR_IXTALIN_SAMPLEFREQ_UNSUPPORTED, this.ProviderName, sampleFrequency, this._supportedSamplingFrequency);
			}

			try
			{
				// Every platform is started before the timer is created, so the first tick already
				// finds each platform in its sampling state.
				this._ixtaLinPlatforms.ForEach(p => 
				{
					p.StartSampling(sampleFrequency, outputs);
				});

                if (this._sampleTimer != null)
                {
                    this._sampleTimer.Dispose();
                }
                // The timer is created fresh for each run with AutoReset off. Each tick restarts
                // it only after finishing, so ticks never overlap. The stop flags are cleared
                // before the first tick.
                this._sampleTimer = new System.Timers.Timer();
                this._sampleTimer.Elapsed += new ElapsedEventHandler(this._OnSampleTimerElapsed);
                this._sampleTimer.AutoReset = false;
                this._sampleTimer.Interval = MEASURE_SCAN_PERIOD;
                this._requestStopSampling = false;
                this._requestStopSamplingSuccess = false;
				this._sampleTimer.Start();

                this.IsSampling = true;
				this.IsPaused = false;

				this._platformActions.Initialise();

				Trace.TraceInformation(Resources.STATUS_IXTALIN_SAMPING_STARTED, sampleFrequency);
		  }
			catch (Exception ex)
			{
				// Any partial start is undone, including platforms that had already started,
				// before the failure is rethrown wrapped.
				this.StopSampling();
				throw new IxtaLinException(ex, Resources.ERROR_IXTALIN_START_RECORDING_FAILED, ex.Message);
			}
			return true;
		}

		public override bool StopSampling() 
		{
			return this._StopSampling(false);
		}

        // Tare interface to tare all platforms and wait for result
        public override bool Tare()
        {
            // IsZeroed is cleared first, so a tare that throws or fails partway leaves the
            // provider unzeroed.
            this.IsZeroed = false;
            // Blocks the caller until the measure ends; measures follow _ixtaLinPlatforms order,
            // so index ii pairs with the same plate.
            List<ForceComponents> measures = MeasureAsync(TARE_PERIOD).GetAwaiter().GetResult();

            if (measures == null)
            {
                return false;
            }
            // Each measure is applied to the platform at the same index, so the counts must match.
            if (measures.Count != this._ixtaLinPlatforms.Count)
            {
                throw new IxtaLinException("Measure and platform count mismatch within Tare, please report this error");
            }

            for (int ii = 0; ii < measures.Count; ii ++)
            {
                this._ixtaLinPlatforms[ii].SetTareMeasure(measures[ii]);
            }

            this.IsZeroed = true;
            return true;
        }

        // Full async implementation of measure including wait for completion
        // so we can handle cancellation internally in the provider
        public async System.Threading.Tasks.Task<List<ForceComponents>> MeasureAsync(int measurePeriodMS)
        {
			if (this.PlatformCount == 0)
			{
				throw new InvalidOperationException(Resources.ERROR_IXTALIN_NO_PLATFORMS);
			}
			if (!this.IsInitialized)
			{
				throw new InvalidOperationException(Resources.ERROR_IXTALIN_MEASURE_NOTINITIALISED);
			}
			if (this.IsSampling)
			{
				throw new InvalidOperationException(Resources.ERROR_IXTALIN_MEASURE_SAMPLING);
			}

			// Measure by turning on sampling and timing the event for specified period (using aggregated events and timer handling)
			// Read all existing data on sampling start to ensure queues are clear by the start of the measure
			this._ixtaLinPlatforms.ForEach(p => 
			{
				p.InitMeasure(measurePeriodMS);
			});

			try
			{
                // The event is reset and the measure flag raised before sampling starts, so the
                // first tick already routes samples into the measure accumulators.
                this._measureCompleteEvent.Reset();
                this._measureActive = true;
                this.StartSampling(this._supportedSamplingFrequency, RecordingOutput.ForceComponents);

                // Whether the wait ends by signal or after MEASURE_TIMEOUT, sampling is then
                // stopped. CompleteMeasure's sample-count check decides whether the result is
                // usable.
                await TaskUtils.WaitOneAsync(this._measureCompleteEvent, MEASURE_TIMEOUT);
                this.StopSampling();
            }
            finally
            {
                // The flag is cleared even when starting or waiting throws, so later sampling
                // ticks go back to producing sample points.
                this._measureActive = false;
            }

            List<ForceComponents> measures = new List<ForceComponents>();
		    // If any platform has too few samples, for example after a timeout, CompleteMeasure
		    // throws and no measures are returned.
		    this._ixtaLinPlatforms.ForEach(p =>
            {
                measures.Add(p.CompleteMeasure());
            });

            return measures;
		}

		private void _platformActions_SamplingAction(object sender, SamplingActionEventArgs args)
		{
			this.OnSamplingAction(args);
		}

		private void _platformActions_SamplesReceived(object sender, SamplesReceivedEventArgs args)
		{
			this.OnSamplesReceived(args);
		}

		private bool _StopSampling(bool cleanUp = false)
		{
            if (this._sampleTimer != null)
			{
				// The stop request asks the tick handler to finish its current pass and not
				// restart the timer. This waits up to 10 × 100 ms = 1 s for the handler to
				// acknowledge. If the timer stays idle for that long, the wait simply runs out.
				this._requestStopSampling = true;
				for (int ii = 0; !this._requestStopSamplingSuccess && ii < REQUEST_STOP_RETRIES; ii++)
				{
					Thread.Sleep(REQUEST_STOP_RETRY_TIMEOUT);
				}
			}
            // The timer is stopped and disposed whether or not the handler acknowledged, then
            // cleared so the next start builds a new one.
            if (this._sampleTimer != null)
            {
                this._sampleTimer.Stop();
                this._sampleTimer.Dispose();
                this._sampleTimer = null;
			}

			this.IsSampling = false;
			this.IsPaused = false;

			bool success = true;
			// Every platform is asked to stop even after one fails, and the result is false if any
			// failed.
			foreach (IxtaLinPlatform platform in this._ixtaLinPlatforms)
			{
				if (!platform.StopSampling(cleanUp))
				{
					success = false;
				}
			}
			return success;
		}

		private void _OnSampleTimerElapsed(Object source, ElapsedEventArgs e)
		{
			// State is read once at the start so the whole tick acts on one consistent view. A
			// stop request counts as not sampling.
			bool requestPause = this.IsPaused;
			bool sampling = this.IsSampling && !this._requestStopSampling;

			try
			{
                // Pause is passed on only during normal sampling, never during a measurement.
                if (!this._platformActions.IsPaused && requestPause && sampling && !this._measureActive)
                {
                    this._platformActions.Pause();
                }

                if (this._measureActive)
                {
                    int complete = 0;
                    foreach (IxtaLinPlatform platform in this._ixtaLinPlatforms)
                    {
                        bool sufficentSamples = platform.ReadMeasureSamples();
                        if (sufficentSamples)
                        {
                            complete++;
                        }
                    }

                    // The event is set only when every platform has reached its target in the same
                    // tick. Slower platforms hold it back.
                    if (complete == this.PlatformCount)
                    {
                        this._measureCompleteEvent.Set();
                        IxtaLinPlatformProvider.Trace.TraceInformation(String.Format("Requesting Measure Stop {0} platforms complete", complete));
                    }
                }
                else
                {
                    for (int ii = 0; ii < this._ixtaLinPlatforms.Count; ii++)
                    {
                        var platform = this._ixtaLinPlatforms[ii];
                        // While paused, each platform's queue is drained and discarded, and no
                        // points are passed on.
                        var points = platform.ReadSamples(requestPause);
                        if (points.Count > 0)
                        {
                            this._platformActions.HandleSamples(ii, points);
                        }
                    }
                }
                
 				// Once sampling has ended or a stop is requested, the actions helper is stopped on
 				// the next tick if it is still running.
 				if (!sampling && this._platformActions.IsStarted)
				{
					this._platformActions.Stop();
				}
			}
			catch (Exception ex)
			{
				PlatformProviderBase.Trace.TraceError(Resources.ERROR_IXTALIN_SAMPLING, ex.Message);
				this.OnSamplingError(new SamplingErrorEventArgs(ex.Message, ex, -1, true));
			}

			// Acknowledging the stop and returning without restarting the timer ends the polling
			// loop and releases the wait in _StopSampling.
			if (this._requestStopSampling)
			{
				this._requestStopSamplingSuccess = true;
				return;
			}

			// Poll again after specified sampling poll period (to ProviderLib - this doesn't guarantee sample periodicity)
			this._sampleTimer.Start();
		}

		private int _supportedSamplingFrequency;

		private System.Timers.Timer _sampleTimer;
		/// <summary>
		/// This flag is written by the stopping thread and read on timer threads, hence volatile.
		/// </summary>
		private volatile bool _requestStopSampling;
		private bool _requestStopSamplingSuccess;

		private List<PlatformInfo> _platforms = new List<PlatformInfo>();
		private List<IxtaLinPlatform> _ixtaLinPlatforms = new List<IxtaLinPlatform>();
		private PlatformActions _platformActions = new PlatformActions();

        const int TARE_PERIOD = 1000;       // Total time for the tare (actual time is slightly longer to cope with sample config time)
        const int MEASURE_TIMEOUT = 5000;   // Time for timeout of measure which should be greater than TARE_PERIOD
        const int MEASURE_SCAN_PERIOD = 50; // To allow for fast response to measure complete events, measure period time not data sample count.
        const int REQUEST_STOP_RETRIES = 10;
        const int REQUEST_STOP_RETRY_TIMEOUT = 100;

        private bool _measureActive;
        /// <summary>
        /// An auto-reset event, so each measurement's Reset followed by one Set releases a single
        /// wait.
        /// </summary>
        private EventWaitHandle _measureCompleteEvent = new AutoResetEvent(false);
	}
}
