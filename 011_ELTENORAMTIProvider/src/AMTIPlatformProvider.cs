using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Sample;

namespace ELTENOR.AMTIProvider
{
	/// <summary>
	/// Provider for AMTI plate devices
	/// </summary>
	public sealed class AMTIPlatformProvider : PlatformProviderBase
	{
		// +--------------+
		// | CONSTRUCTORS |
		// +--------------+
		/// <summary>
		/// Implement default constructor
		/// </summary>
		public AMTIPlatformProvider()
		{
			// Set initial state
			IsInitialized = false;
			IsZeroed = false;
			ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTREGISTERED;
			IsSampling = false;
			IsPaused = false;
			PlateInfoService = new AMTIPlateInfoService();

			// Event subscriptions
			_platformActions.SamplingAction += _platformActions_SamplingAction;
			_platformActions.SamplesReceived += _platformActions_SamplesReceived;
		}

		/// <summary>
		/// Implement event handler for sampling action event forwarding
		/// </summary>
		private void _platformActions_SamplingAction(object sender, SamplingActionEventArgs e)
		{
			OnSamplingAction(e);
		}

		/// <summary>
		/// Implement event handler for samples received event forwarding
		/// </summary>
		private void _platformActions_SamplesReceived(object sender, SamplesReceivedEventArgs e)
		{
			OnSamplesReceived(e);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~AMTIPlatformProvider()
		{
			// Call internal disposal
			InternalDispose(false);
		}

		/// <summary>
		/// Internal disposal
		/// </summary>
		/// <param name="disposing">If true then called as a result of a Dispose() call, otherwise after GC call</param>
		protected override void InternalDispose(bool disposing)
		{
			// If disposing (i.e. called as a result of a Dispose() call, but not after GC)
			if (disposing)
			{
				// The driver is shut down only on explicit Dispose; the finalizer path only
				// disposes the timer.
				_ExitAMTI();

				// Event unsubscriptions
				_platformActions.SamplesReceived -= _platformActions_SamplesReceived;
				_platformActions.SamplingAction -= _platformActions_SamplingAction;
			}

			// Clean up sample output timer
			if (_sampleOutputTimer != null)
			{
				_sampleOutputTimer.Dispose();
				_sampleOutputTimer = null;
			}
		}

		// +------------------+
		// | PUBLIC INTERFACE |
		// +------------------+
		/// <summary>
		/// Register AMTI provider
		/// </summary>
		/// <param name="configData">Provider configuration data - will be used to set up platforms for subsequent initialise call.<br/> 
		/// If this is xml then plates and platforms will be based on the AMTIConfig class,<br/>
		/// if null then a default configuration will be used with the platforms and plates configured as they're detected</param>
		/// <returns>True if the provider was registered, or false if the AMTI driver is not available</returns>
		public override bool RegisterProvider(string configData)
		{
			var _resetConfig = AMTIConfig.Deserialize(configData);
			if (_resetConfig == null)
			{
				_resetConfig = new AMTIConfig();
			}

			ProviderConfig = _resetConfig;

			// Attempt to register provider
			return _RegisterAMTI();
		}

		/// <summary>
		/// Edit AMTI provider configuration
		/// </summary>
		/// <param name="parent">The parent window for editing the provider configuration</param>
		/// <returns>True if provider is configured, otherwise false - also indicates device should be initialised after editing</returns>
		/// <exception cref="InvalidOperationException">Editing is not possible while sampling</exception>
		public override bool EditProviderConfig(object parent)
		{
			if (IsSampling)
			{
				throw new InvalidOperationException(Properties.Resources.ERROR_EDIT_CONFIG_SAMPLING);
			}

			// Track whether initialisation is required
			var _needsInit = false;

			// Used to differentiate between hardware failure and other exceptions
			try
			{
				// Track whether already initialised
				var _init = IsInitialized;

				// Edit provider config
				var _edit = new AMTIConfigWindow(this);
				_edit.Owner = parent as Window;
				var _result = _edit.ShowDialog();
				if (_result == true)
				{
					// Update provider config
					ProviderConfig = _edit.Config;

					// Indicate we want to re-initialise a certain state
					_needsInit = true;
				}

				// Need re-initialising to previous state - _needsInit=true means plates/AMTI configs have changed so will need calling back anyway
				_SetupPlatforms(_init && !_needsInit);
			}
			catch (Exception _ex)
			{
				// Editing errors are only traced, and the return value shows whether the edit was
				// accepted.
				Trace.TraceError("Error editing AMTI configuration - {0}", _ex.Message);
			}
			finally
			{
				// Release platforms and AMTI in case we've previously set up
				Release();
			}

			return _needsInit;
		}

		/// <summary>
		/// Initialise AMTI provider
		/// </summary>
		/// <returns>True, if the provider was initialised, otherwise false to indicate hardware is not present or available</returns>
		public override bool Initialize()
		{
			// Attempt to initialise AMTI devices
			try
			{
				// Set up connected AMTI devices
				_SetupAMTI();
			}
			catch (Exception)
			{
				// Initialisation failed - indicates hardware is not available
				return false;
			}

			// Set up platforms
			try
			{
				// Set up platforms
				_SetupPlatforms(true);
			}
			catch (Exception _ex)
			{
				// Hardware initialisation failed
				Trace.TraceError(Properties.Resources.ERROR_AMTI_CONFIG_FAILED, _ex.Message);
			}
			finally
			{
				// Release AMTI once set up
				Release();
			}

			return IsInitialized;
		}

		/// <summary>
		/// Release AMTI provider
		/// </summary>
		/// <exception cref="InvalidOperationException">If sampling is currently in-progress</exception>
		public override void Release()
		{
			// Check sampling is not active
			if (IsSampling)
			{
				throw new InvalidOperationException("Unable to release AMTI platforms - sampling is currently active");
			}

			// Release platforms
			_ReleaseAMTI();
		}

		/// <summary>
		/// Start sampling
		/// </summary>
		/// <param name="sampleFrequency">Sample frequency</param>
		/// <param name="outputs">Outputs required from provider</param>
		/// <param name="minimumRequiredOutputs">Minimum required outputs to allow recording</param>
		/// <returns>True if the provider was in a valid state and sampling is now started, otherwise false</returns>
		/// <exception cref="InvalidOperationException">The provider platforms or sampling state prevent starting the provider</exception>
		/// <exception cref="AMTIException">An error occurred during sampling starting</exception>
		public override bool StartSampling(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
		{
			// Check if already sampling - allows Zeroing to trigger sampling start without the need for knowledge whether sampling is already active
			if (IsSampling)
			{
				return true;
			}

			// Check valid state
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Unable to start AMTI sampling - platforms have not been initialised");
			}
			if (PlatformCount == 0)
			{
				throw new AMTIException(Properties.Resources.ERROR_AMTI_NO_PLATFORMS);
			}

			try
			{
				// Apply required sample rate
				AMTIAccess.SetSampleFrequency(sampleFrequency);

				// Check whether custom components required
				_includeCustomOutput = outputs.HasFlag(RecordingOutput.CustomComponents);

				// Reset timebase state
				lock (_sampleLocker)
				{
					_timebaseSampleCount = 0;
					// For example, 1000Hz gives a period of 0.001s; a frequency of zero would give
					// infinity.
					_samplePeriod = 1.0 / sampleFrequency;
				}

				// IsSampling is set before the timer starts, so the first tick sees sampling as
				// active and restarts itself.
				IsSampling = true;
				IsPaused = false;
				_platformActions.Initialise();

				// Start sampling from AMTI
				_StartSampleOutputTimer();
				AMTIAccess.Start(false, true);

				// Log
				Trace.TraceInformation(Properties.Resources.STATUS_AMTI_SAMPING_STARTED, sampleFrequency);
			}
			catch (Exception ex)
			{
				// Clear sampling state so the timer stops after its next tick
				IsSampling = false;

				// Throw inner error message
				throw new AMTIException(Properties.Resources.ERROR_AMTI_START_RECORDING_FAILED, ex.InnermostException().Message);
			}

			return true;
		}

		/// <summary>
		/// Stop sampling
		/// </summary>
		/// <returns>True if the provider was sampling at time of function, otherwise false</returns>
		public override bool StopSampling()
		{
			// Nothing to do if we're not sampling
			if (!IsSampling)
			{
				return false;
			}

			// Flags are cleared before stopping so the timer sees the change and calls the
			// platform-actions stop on its next tick.
			IsSampling = false;
			IsPaused = false;

			try
			{
				// Stop the AMTI device if it is still running
				AMTIAccess.StopIfRunning(false);
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// Release platforms
				Release();
			}

			return true;
		}

		/// <summary>
		/// Check whether the specified tare state is an active tare state
		/// </summary>
		/// <param name="state">The tare state to check</param>
		/// <returns>True if the tare cycle is still running, otherwise false</returns>
		private bool IsTareActive(TareState state)
		{
			return state == TareState.Start || state == TareState.Hardware || state == TareState.Accumulate;
		}

		/// <summary>
		/// Tare sensor (hardware tare)
		/// </summary>
		/// <returns>True if successful</returns>
		public override bool Tare()
		{
			// Check valid state
			if (PlatformCount == 0)
			{
				throw new AMTIException(Properties.Resources.ERROR_AMTI_NO_PLATFORMS);
			}
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Unable to start AMTI tare - platforms have not been initialised");
			}
			if (IsSampling)
			{
				throw new InvalidOperationException("Unable to start AMTI tare - sampling is currently active");
			}

			try
			{
				Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Starting");

				// Reset zero state
				IsZeroed = false;

				// Reset zero accumulation parameters
				lock (_sampleLocker)
				{
					// Zero sample accumulator
					_autoZeroDataSamples = 0;

					// Reset start packet scanner - used to detect whether start of hardware zero has been detected
					_autoZeroStartPackets = 0;

					// Set zero state to start
					_autoZeroState = TareState.Start;

					// Initialise tare for each plate
					foreach (var _plate in _plates)
					{
						_plate.InitTare();
					}
				}

				// Tare at 1000Hz
				var _tareFrequency = TARE_FREQUENCY;

				// Start sampling (only if required)
				if (!StartSampling(_tareFrequency, RecordingOutput.ForceZ | RecordingOutput.CustomComponents | RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY | RecordingOutput.ForceComponents))
				{
					return false;
				}

				// Send zero command to initiate hardware zero
				AMTIAccess.Zero();

				Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Started");

				// Measure elapsed time - used to break out of while loop if tare doesn't complete
				var _sw = new Stopwatch();
				_sw.Start();

				// Wait for zeroing to complete (i.e. _autoZeroDataSamples>=TARE_SAMPLES) or for timeout to expire
				while (_sw.ElapsedMilliseconds < TARE_TIMEOUT)
				{
					// Check tare cycle loop state
					lock (_sampleLocker)
					{
						if (_autoZeroDataSamples >= TARE_SAMPLES)
						{
							// Enough tare samples accumulated
							break;
						}

						// Check for any error states that will trigger sample loop termination
						if (!IsTareActive(_autoZeroState))
						{
							// There's been an error in the tare cycle - break out of loop so error can be processed
							break;
						}
					}

					// Sleep thread while waiting for tare
					Thread.Sleep(DETECT_HARDWARE_TARE_PACKET_COUNT);
				}
				_sw.Stop();

				Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Stopping");

				// Ensure hardware is off (it will have turned itself off by now)
				StopSampling();

				// Check zeroing completed as expected
				lock (_sampleLocker)
				{
					// Check for hardware error state - set by tare cycle if hardware tare does not occur in a timely fashion
					if (_autoZeroState == TareState.HardwareError)
					{
						throw new AMTIException(Properties.Resources.ERROR_AMTI_TARE_HARDWARE);
					}

					if (_autoZeroState != TareState.Accumulate)
					{
						// This probably indicates software error - we terminated in un-expected state
						throw new AMTIException(Properties.Resources.ERROR_AMTI_TARE_NOT_ACCUMULATING, _autoZeroState.ToString());
					}

					if (_autoZeroDataSamples < TARE_SAMPLES)
					{
						// This probably indicates everything is as expected except we timed out waiting for all zero accumulation samples
						throw new AMTIException(Properties.Resources.ERROR_AMTI_TARE_TOO_FEW_SAMPLES);
					}

					// Tare completed
					Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Completing accumulation");
					// Setting Inactive here hands the timer back to normal decoding before the
					// zeros are computed.
					_autoZeroState = TareState.Inactive;

					// Complete calculation of zero offsets for each plate
					foreach (var _plate in _plates)
					{
						// The accumulated count is passed in; it can be above 2000 because whole
						// packets are buffered.
						_plate.CompleteTare(_autoZeroDataSamples);
					}

					// Update platform zero (used for export)
					for (int _idx = 0; _idx < _AMTIPlatforms.Count; _idx++)
					{
						// This relies on _platforms and _AMTIPlatforms being filled in matching
						// order by _SetupPlatforms.
						_platforms[_idx].CurrentZero = _AMTIPlatforms[_idx].CurrentZero;
					}
				}

				// Indicate tare has completed
				IsZeroed = true;

				Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Complete");
				return true;
			}
			catch (Exception)
			{
				Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Error");
				throw;
			}
			finally
			{
				// Ensure tare is not active (applicable if we are terminating prematurely due to error state)
				lock (_sampleLocker)
				{
					_autoZeroState = TareState.Inactive;
					_autoZeroStartPackets = 0;
					_autoZeroDataSamples = 0;
				}
			}
		}

		/// <summary>
		/// Reset plates (used by seq mode)
		/// </summary>
		internal List<AMTIPlate> ResetDevices()
		{
			// Re-initialise
			_SetupAMTI();

			// Return current plates
			return _plates;
		}

		#region Private members
		// +---------+
		// | AMTI METHODS |
		// +---------+
		/// <summary>
		/// Register AMTI provider - this can happen before any platforms are created, which will be performed during initialise
		/// </summary>
		/// <returns>True if provider was registered (i.e. driver present)</returns>
		private bool _RegisterAMTI()
		{
			try
			{
				// Update provider info
				ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTINITIALISED;

				// Check for AMTI driver - will throw if driver not present
				var _version = AMTIAccess.GetVersion();

				// Log
				Trace.TraceInformation($"AMTI driver version {_version}");
			}
			catch (Exception _ex)
			{
				// Provider not installed/registered (not an error per se)
				Trace.TraceInformation("AMTI provider not registered - {0}", _ex.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Set up plates according to connected AMTI devices
		/// </summary>
		/// <exception cref="InvalidOperationException">Sampling is currently in progress</exception>
		/// <exception cref="AMTIException">Failed to set up AMTI devices</exception>
		private void _SetupAMTI()
		{
			// Sanity check
			if (IsSampling)
			{
				throw new InvalidOperationException("Cannot set up AMTI devices while sampling");
			}

			// Reset initialisation so that any failure during this function leaves the provider uninitialised
			ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTINITIALISED;
			IsInitialized = false;
			IsZeroed = false;

			// Reset state
			_deviceCount = 0;
			_plates.Clear();
			_plateLookup.Clear();
			_AMTIPlatforms.Clear();
			_platforms.Clear();

			try
			{
				// Initialise AMTI driver
				_InitAMTI();

				// Get list of connected AMTI devices
				var _connectedDevices = AMTIAccess.GetDevices();

				// Obtain device count
				_deviceCount = _connectedDevices.Count;

				// Check for at least one device
				if (_deviceCount < 1)
				{
					throw new AMTIException(Properties.Resources.ERROR_AMTI_NO_DEVICES);
				}

				// Log
				Trace.TraceInformation(Properties.Resources.STATUS_AMTI_DETECTED, _deviceCount);

				// Create plate list (all plates available through this provider)
				for (int _deviceIdx = 0; _deviceIdx < _deviceCount; _deviceIdx++) 
				{
					var _device = _connectedDevices[_deviceIdx];

					// Add plate if we have force output
					_AddPlate(_deviceIdx, _device);
				}

				// Create a default configuration based on connected devices if no configuration is set
				_InitAMTIConfig();
			}
			catch (Exception _ex)
			{
				// Provider not installed/registered, or no AMTI devices found
				_deviceCount = 0;
				_plateLookup.Clear();

				// Log
				Trace.TraceWarning(Properties.Resources.ERROR_AMTI_NOT_DETECTED, (_ex is DllNotFoundException) ? "No drivers installed" : _ex.Message);

				// Indicate device is not present
				ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTPRESENT;
				_ReleaseAMTI();
				// Throw exception so that we indicate initialising failed
				throw;
			}
		}

		/// <summary>
		/// Initialise AMTI device
		/// </summary>
		private void _InitAMTI()
		{
			// Perform AMTI initialisation
			try
			{
				AMTIAccess.InitWait();
				AMTIAccess.Setup();
			}
			catch (Exception _ex)
			{
				// Log as warning
				Trace.TraceWarning(_ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Exit AMTI device
		/// </summary>
		private void _ExitAMTI()
		{
			// Shut down AMTI driver
			try
			{
				AMTIAccess.ShutDownWait();
			}
			catch (Exception _ex)
			{
				// Log as warning
				Trace.TraceWarning(_ex.Message);
			}
		}

		/// <summary>
		/// Release all plates that are currently active
		/// </summary>
		private void _ReleaseAMTI()
		{
			try
			{
				// Stop AMTI if it is running
				AMTIAccess.StopIfRunning(false);
			}
			catch (Exception _ex)
			{
				Trace.TraceWarning(_ex.Message);
			}
		}

		/// <summary>
		/// Add force plate from device
		/// </summary>
		/// <param name="deviceIdx">The device index</param>
		/// <param name="device">The AMTI device</param>
		private AMTIPlate _AddPlate(int deviceIdx, AMTIDevice device)
		{
			// Set unique serial number (in case two devices have the same serial number)
			string _sn = device.SerialNumber;
			int _idx = 1;
			// Duplicate serials get suffixes, e.g. a second "123" becomes "123-2" and a third
			// becomes "123-3".
			while (_plateLookup.ContainsKey(_sn))
			{
				_sn = $"{device.SerialNumber}-{++_idx}";
			}

			// Use current configuration if present
			var _config = AMTIProviderConfig;

			// Create plate
			var _plate = new AMTIPlate(deviceIdx, _deviceCount, _sn, device, _config);
			// A plate without force output is skipped, but it has already used its device index.
			if (!_plate.PlatformOutput.HasFlag(RecordingOutput.ForceZ))
			{
				// SKip this plate since it doesn't have force output
				return null;
			}

			// Add to our collection
			_plates.Add(_plate);
			_plateLookup[_sn] = _plate;

			return _plate;
		}

		/// <summary>
		/// Set default AMTI configuration if no configuration currently set
		/// </summary>
		private void _InitAMTIConfig()
		{
			// If no configuration set (i.e. default provider creation) then create a default configuration from the first two plates
			if ((ProviderConfig == null) || (AMTIProviderConfig.Platforms.Count == 0))
			{
				// Create a default configuration
				var _resetConfig = new AMTIConfig();

				// Add platform using the first plates detected
				if (_plates.Count > 0)
				{
					var _platform = new AMTIPlatformConfig(Properties.Resources.DEFAULT_PLATFORM_NAME, _plates[0].PlateId, _plates.Count > 1 ? _plates[1].PlateId : null);
					_resetConfig.Platforms.Insert(0, _platform);
				}

				ProviderConfig = _resetConfig;
			}
		}

		/// <summary>
		/// Set up platform configurations as defined in registered providerConfig
		/// </summary>
		/// <param name="setInitialisedOnSuccess">Requested initialisation state update (the provider is marked initialised on success when set)</param>
		/// <exception cref="AMTIException">Failed to set up AMTI devices</exception>
		private void _SetupPlatforms(bool setInitialisedOnSuccess)
		{
			// Sanity check
			if (IsSampling)
			{
				throw new InvalidOperationException("Cannot set up AMTI devices while sampling is in progress");
			}
			if (_plates.Count == 0)
			{
				throw new InvalidOperationException("No AMTI force plates connected");
			}

			// Reset initialisation so that any failure during this function leaves the provider uninitialised
			ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTINITIALISED;
			IsInitialized = false;
			IsZeroed = false;

			// Refresh plates and platforms
			_AMTIPlatforms.Clear();
			_platforms.Clear();
			foreach (var _platformConfig in AMTIProviderConfig.Platforms)
			{
				// Check it's not an empty platform
				if (_platformConfig.IsSet)
				{
					AMTIPlate _leftPlate = null, _rightPlate = null;

					// Check both plates are detected
					if (String.IsNullOrEmpty(_platformConfig.LeftPlateId) || (_plateLookup.TryGetValue(_platformConfig.LeftPlateId, out _leftPlate)))
					{
						if (String.IsNullOrEmpty(_platformConfig.RightPlateId) || _plateLookup.TryGetValue(_platformConfig.RightPlateId, out _rightPlate))
						{
							// Create platform
							var _amtiPlatform = new AMTIPlatform(_leftPlate, _rightPlate);
							_AMTIPlatforms.Add(_amtiPlatform);

							// Platform name is used for export - a default name is used if none is configured
							var _platform = new PlatformInfo(
								(String.IsNullOrWhiteSpace(_platformConfig.Name)) ? $"AMTI-{_AMTIPlatforms.Count}" : _platformConfig.Name,
								_amtiPlatform.SerialNumber,
								ProviderName + ";" + _amtiPlatform.DataSource,	// Used for database source
								(_rightPlate != null) ? RecordingType.Dual : RecordingType.Single,
								_amtiPlatform.PlatformOutput,
								_amtiPlatform.GetPlateInfo(AMTIProviderConfig));
							_platforms.Add(_platform);
						}
					}
				}
			}

			// Check we have at least one platform
			if (PlatformCount == 0)
			{
				throw new AMTIException(Properties.Resources.ERROR_AMTI_NO_PLATFORMS);
			}

			// Update provider info
			ProviderInfo = String.Format(Properties.Resources.PROVIDER_INFO_AMTI, PlatformCount);

			// Apply system config
			AMTIAccess.IsStartFix = AMTIProviderConfig.IsStartFix;
			AMTIAccess.StartDelay = AMTIProviderConfig.StartDelay;
			AMTIAccess.IsMetric = AMTIProviderConfig.IsMetric;
			AMTIAccess.Scale = AMTIProviderConfig.Scale;

			// Set initialisation success
			IsInitialized = setInitialisedOnSuccess;
		}
		#endregion

		#region Private members - sampling
		// +------------------+
		// | PRIVATE MEMBERS  |
		// +------------------+
		/// <summary>
		/// Start the sample output timer
		/// </summary>
		private void _StartSampleOutputTimer()
		{
			// Create the single-shot output timer on first use - it is restarted after each elapsed call while sampling
			if (_sampleOutputTimer == null)
			{
				_sampleOutputTimer = new System.Timers.Timer();
				_sampleOutputTimer.Elapsed += _OnSampleOutputTimerElapsed;
				// The timer is single-shot and restarted in the elapsed handler, so the 30ms
				// period counts from the end of the previous tick.
				_sampleOutputTimer.AutoReset = false;
				_sampleOutputTimer.Interval = SAMPLE_OUTPUT_PERIOD;
			}
			_sampleOutputTimer.Start();
		}

		/// <summary>
		/// Process samples sent from device
		/// </summary>
		private void _OnSampleOutputTimerElapsed(object source, ElapsedEventArgs e)
		{
			// Check for conflicting elapsed call
			if (_sampleOutputTimerCheck)
			{
				// Previous elapsed has not been cleared
				return;
			}
			else
			{
				// Do this as soon as possible
				_sampleOutputTimerCheck = true;
			}

			// Get current pause state
			bool _isPaused = IsPaused;

			// Get current sampling state to catch IsSampling transitions
			bool _isSampling = IsSampling;

			try
			{
				// Detect paused transition
				if (!_platformActions.IsPaused & _isSampling & _isPaused)
				{
					if (_autoZeroState == TareState.Inactive)
					{
						// Indicate paused first so no samples are recorded
						_platformActions.Pause();
					}
				}

				// Detect resume transition - only when no tare is active
				if (_isSampling && !_isPaused && _platformActions.IsPaused && _autoZeroState == TareState.Inactive)
				{
					// Restart AMTI sample trace timer
					AMTIAccess.TraceDataStart();
				}

				// Set up decoded samples lists - one for each platform
				var _platformCount = _AMTIPlatforms.Count;
				var _decodedSamples = new List<List<SamplePoint>>();
				for (int _idx = 0; _idx < _platformCount; _idx++)
				{
					_decodedSamples.Add(new List<SamplePoint>());
				}

				// Get current device count
				int _devCount = _deviceCount;
				if (_devCount < 1)
				{
					// No devices - nothing to read
					return;
				}

				// Get raw data packet from device
				float[] _packet = new float[_devCount * ELTENOR.AMTIProvider.AMTIPlatformProvider.CHANNELS_PER_DEVICE * SAMPLES_PER_PACKET];

				// Track whether we've received any packets - used to decide whether samples should be handled
				bool _receivedSamples = false;

				// Call get data until we receive no samples
				while (AMTIAccess.GetData(_packet) > 0 && _packet != null)
				{
					// While a tare runs, packets feed the zero state machine and are never decoded
					// into samples or given a timebase.
					if (_autoZeroState != TareState.Inactive)
					{
						lock (_sampleLocker)
						{
							// Check for start and end of hardware zero
							if (_autoZeroState == TareState.Start || _autoZeroState == TareState.Hardware)
							{
								// Check whether plates are still getting zero
								bool _packetIsZero = true;
								foreach (var _plate in _plates)
								{
									// The packet counts as zero only if every plate reports a zero
									// packet; one non-zero plate keeps the hardware tare
									// undetected or ended.
									if (_packetIsZero && (!_plate.IsPacketZero(_packet, SAMPLES_PER_PACKET)))
									{
										_packetIsZero = false;
									}
								}

								if (_autoZeroState == TareState.Start)
								{
									if (_packetIsZero)
									{
										// Zero packet is being received - hardware tare has started
										Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Detected start of hardware tare");
										_autoZeroState = TareState.Hardware;

										// Reset sample trace timer to measure next data rate as close to hardware tare as possible
										AMTIAccess.TraceDataStart();
									}
									else
									{
										// Detect whether a number of packets have been received without detection of hardware zero
										if (++_autoZeroStartPackets >= DETECT_HARDWARE_TARE_PACKET_COUNT)
										{
											Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Failed to detect start of hardware tare");
											_autoZeroState = TareState.HardwareError;

											// Reset sample trace timer to measure next data rate as close to hardware tare as possible
											AMTIAccess.TraceDataStart();
										}
									}
								}
								else if (!_packetIsZero)
								{
									// Hardware zero is finished, accumulate for next packets
									Trace.TraceVerbose($"AMTI Tare ({AMTIAccess.ThreadID}): Detected end of hardware tare - starting accumulation");
									_autoZeroState = TareState.Accumulate;

									// Reset sample trace timer to measure next data rate as close to hardware start as possible
									AMTIAccess.TraceDataStart();
								}
							}

							if (_autoZeroState == TareState.Accumulate)
							{
								// Buffer packet data for tare accumulation
								for (int _sampleIdx = 0; _sampleIdx < SAMPLES_PER_PACKET; _sampleIdx++)
								{
									if (_autoZeroDataSamples >= 0)
									{
										foreach (var _plate in _plates)
										{
											_plate.BufferTare(_packet, _sampleIdx);
										}
									}

									// Track no of accumulated samples
									_autoZeroDataSamples++;
								}
							}
						}
					}
					else if (!_isPaused)
					{
						// Calculate timebase for all platforms
						double _timebase;
						double _period;
						lock (_sampleLocker)
						{
							_period = _samplePeriod;
							// The timebase comes from the running sample count, e.g. after 3
							// packets at 1000Hz the next packet starts at 48 * 0.001 = 0.048s.
							_timebase = _timebaseSampleCount * _period;
							// The count advances under the lock so that sample times run on
							// between polls and are not reset per packet.
							_timebaseSampleCount += SAMPLES_PER_PACKET;
						}
						_receivedSamples = true;

						// Decode packet data for each platform
						for (var _pfmIdx = 0; _pfmIdx < _platformCount; _pfmIdx++)
						{
							var _platform = _AMTIPlatforms[_pfmIdx];
							var _platformSamples = _decodedSamples[_pfmIdx];

							// Decode sample points from device(s)
							double _sampleTimebase = _timebase;
							for (int _idx = 0; _idx < SAMPLES_PER_PACKET; _idx++)
							{
								_platformSamples.Add((SamplePoint) _platform.DecodeSamplePoint(_sampleTimebase, _packet, _idx, _includeCustomOutput));
								_sampleTimebase += _period;
							}
						}
					}
				}

				// If we are sampling, pass the collected samples on for processing and export
				if (_receivedSamples && _isSampling)
				{
					for (var _pfmIdx = 0; _pfmIdx < _decodedSamples.Count; _pfmIdx++)
					{
						_platformActions.HandleSamples(_pfmIdx, _decodedSamples[_pfmIdx]);
					}
				}

				// Stop platform actions once sampling has ended - remaining samples have been processed above
				if (!_isSampling && _platformActions.IsStarted)
				{
					_platformActions.Stop();

					// Reset sample trace timer to measure next data rate as close to future starts as possible
					AMTIAccess.TraceDataStart();
				}
			}
			catch (Exception _ex)
			{
				Trace.TraceError("Exception during AMTI sampling - " + _ex.Message);
				OnSamplingError(new SamplingErrorEventArgs("Exception during AMTI sampling - " + _ex.Message, _ex, -1, true));
			}
			finally
			{
				// Restart timer and clear sync flag
				_sampleOutputTimerCheck = false;
				// The sampling state captured at the start of the tick decides the restart, so a
				// stop during the tick allows one more tick, which then runs the platform-actions
				// stop.
				if (_isSampling)
				{
					// Restart the timer - but only if we are sampling
					_sampleOutputTimer.Start();
				}
			}
		}
		#endregion

		#region Public overrides
		// +-------------------+
		// | PROPERTIES        |
		// +-------------------+
		/// <summary>
		/// Get the provider configuration as AMTI configuration
		/// </summary>
		private AMTIConfig AMTIProviderConfig
		{
			get
			{
				return ProviderConfig as AMTIConfig;
			}
		}

		// <inheritdoc />
		public override string ProviderName
		{
			get { return Properties.Resources.PROVIDER_NAME_AMTI; }
		}
		// <inheritdoc />
		public override string ProviderTitle
		{
			get { return Properties.Resources.PROVIDER_TITLE_AMTI; }
		}

		// <inheritdoc />
		public override ushort ProviderFlags
		{
			get
			{
				return (ushort) ProviderFlag.Embedded;
			}
		}

		// <inheritdoc />
		public override bool CanEditProviderConfig
		{
			get
			{
				return true;
			}
		}

		// <inheritdoc />
		public override int PlatformCount 
		{ 
			get
			{
				return _platforms.Count;
			}
		}
		// <inheritdoc />
		public override IReadOnlyList<PlatformInfo> Platforms
		{
			get
			{
				return _platforms;
			}
		}

		// <inheritdoc />
		public override IPlateInfoService PlateInfoService
		{
			get;
		}
		#endregion

		#region Private members
		// +--------+
		// | FIELDS |
		// +--------+
		/// <summary>
		/// Include custom components in sample output
		/// </summary>
		private bool _includeCustomOutput;

		/// <summary>
		/// Platform objects
		/// </summary>
		private List<PlatformInfo> _platforms = new List<PlatformInfo>();
		private List<AMTIPlatform> _AMTIPlatforms = new List<AMTIPlatform>();

		/// <summary>
		/// The lock object synchronising _autoZeroState accesses both during zero and sample cycles
		/// Also synchronises accesses to tare sample totals and sample counter
		/// </summary>
		private object _sampleLocker = new object();

		/// <summary>
		/// Platform actions handling sampling actions and received samples
		/// </summary>
		private PlatformActions _platformActions = new PlatformActions();

		/// <summary>
		/// List of plates currently detected
		/// </summary>
		private List<AMTIPlate> _plates = new List<AMTIPlate>();

		/// <summary>
		/// Look-up table for detected plates - uses serial numbers as keys, which must be unique (ensured during plate creation)
		/// </summary>
		private Dictionary<string, AMTIPlate> _plateLookup = new Dictionary<string, AMTIPlate>();

		/// <summary>
		/// Set of states for auto zero sequence
		/// </summary>
		private enum TareState
		{
			/// <summary>
			/// No AMTI auto zero is in progress
			/// </summary>
			Inactive = 0,
			/// <summary>
			/// Waiting for AMTI hardware zero to start
			/// </summary>
			Start = 1,
			/// <summary>
			/// AMTI auto-zero hardware is running
			/// </summary>
			Hardware = 2,
			/// <summary>
			/// Zero accumulation is running
			/// </summary>
			Accumulate = 3,
			/// <summary>
			/// AMTI auto-zero hardware failed
			/// </summary>
			HardwareError = 4
		}

		/// <summary>
		/// The current state of a zero sequence
		/// </summary>
		private TareState _autoZeroState;

		/// <summary>
		/// Tracks the number of packets since the start of zero sequence - used to indicate hardware zero did not occur
		/// </summary>
		private int _autoZeroStartPackets;

		/// <summary>
		/// Track the number of samples accumulated during zero
		/// </summary>
		private int _autoZeroDataSamples;

		/// <summary>
		/// Track the number of samples decoded during data polling so timebase can be applied to each sample
		/// </summary>
		private int _timebaseSampleCount;

		/// <summary>
		/// Track the sample period of retrieved samples
		/// </summary>
		private double _samplePeriod;

		/// <summary>
		/// Sample output timer used to poll device data
		/// </summary>
		private System.Timers.Timer _sampleOutputTimer;

		/// <summary>
		/// When set, indicates sample output processing is active, used to synchronise sample output elapsed call back handling
		/// </summary>
		private bool _sampleOutputTimerCheck;

		/// <summary>
		/// Tare frequency
		/// </summary>
		private const int TARE_FREQUENCY = 1000;

		/// <summary>
		/// Number of tare samples per force plate used to baseline force plate offsets
		/// </summary>
		private const int TARE_SAMPLES = 2000;

		/// <summary>
		/// Timeout in milliseconds to allow tare to complete accumulation of samples
		/// </summary>
		private const int TARE_TIMEOUT = 10000;

		/// <summary>
		/// Periodicity of sample output (sample read, buffering and calc) in millisecond
		/// </summary>
		private const int SAMPLE_OUTPUT_PERIOD = 30;

		/// <summary>
		/// Number of samples in each data packet
		/// </summary>
		private const int SAMPLES_PER_PACKET = 16;

		/// <summary>
		/// Number of channels per device
		/// </summary>
		public const int CHANNELS_PER_DEVICE = 8;

		/// <summary>
		/// Number of packets received without hardware tare before tare is considered failed
		/// </summary>
		private const int DETECT_HARDWARE_TARE_PACKET_COUNT = 100;

		/// <summary>
		/// Count of connected devices, set during device set up
		/// </summary>
		private int _deviceCount;
		#endregion
	}
}
