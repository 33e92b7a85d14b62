/*
 * Reads force platforms through the DataServer library and feeds their samples to the platform
 * framework. Initialize writes the configuration XML and schema into the temp folder, creates the
 * DAQ object from them, and builds one KistlerPlatform and one PlatformInfo per configured
 * platform, in the same order. Sampling starts the device and a one-shot 50 ms timer that polls
 * LastAvailableScan, decodes the new scans for each platform and passes them to PlatformActions,
 * whose events are forwarded through the base class. Tare reuses that path with offsets read and a
 * flag that diverts scans into tare buffers, blocking until enough scans arrive or a timeout
 * passes. Stopping is a handshake: the caller raises a request flag and waits for the timer thread
 * to acknowledge it before disposing the timer.
 */
using DataServerLib;
using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Timers;
using System.Threading;

namespace ELTENOR.KistlerProvider
{  
    /// <summary>
    /// Kistler PlatformProvider Implementation.
    /// </summary>
    public sealed class KistlerPlatformProvider : PlatformProviderBase
    {
        #region Private Members
        /// <summary>
        /// Set only after detection succeeds in Initialize, and set back to null on detection
        /// failure, uninitialise and explicit dispose; _StopSampling treats a null _daqControl as
        /// not sampling.
        /// </summary>
        private IDataServer _dataServer = null;
        private IDaqControl _daqControl = null;

        /// <summary>
        /// Index of the first device scan not yet consumed; reset to 0 on each start and moved to
        /// lastScan + 1 after every tick that finds new data.
        /// </summary>
        private int _nextScanStart;
        /// <summary>
        /// Count of scans thrown away while paused, subtracted when timestamps are computed so time
        /// does not jump across a pause.
        /// </summary>
        private int _pauseScanDelta;
        /// <summary>
        /// Seconds per scan, 1.0 / sampleFrequency, e.g. 0.001 at 1000 Hz.
        /// </summary>
        private double _samplePeriod;
        private System.Timers.Timer _sampleTimer = null;

        /// <summary>
        /// Stop handshake: _StopSampling sets the request, the timer thread sets the success flag
        /// when it sees it and stops re-arming itself.
        /// </summary>
        private bool _requestStopSampling;
        private bool _requestStopSamplingSuccess;

        private bool _includeComponentOutput;
        private bool _includeCustomOutput;

        /// <summary>
        /// While true, timer ticks put scans into tare buffers instead of emitting samples;
        /// _autoZeroDataScans counts those scans and Tare polls it.
        /// </summary>
        private bool _autoZeroActive;
        private int _autoZeroDataScans;
        private object _autoZeroLocker = new object();

        /// <summary>
        /// At 1000 Hz the 1000 tare scans take about a second, well inside the 5000 ms timeout.
        /// </summary>
        private const int TARE_FREQUENCY = 1000;
        private const int TARE_SAMPLES = 1000; // 1 sec of tare data
        private const int TARE_TIMEOUT = 5000;

        private const int SCAN_SAMPLE_PERIOD = 50; // Number of milliseconds between DataServer reads

        /// <summary>
        /// Both files are written to the user's temp folder by _CreateConfigFile.
        /// </summary>
        public static readonly string CONFIG_FILENAME = "FDKistlerConfig.xml";
        public static readonly string CONFIG_SCHEMA_FILENAME = "DeviceConfiguration.xsd";
        #endregion

        #region Properties

        // Configuration
        public KistlerConfig KistlerConfig
        {
            // The as-cast yields null if ProviderConfig holds a config of another type.
            get { return ProviderConfig as KistlerConfig; }
        }

        // Identification of provider - supplied through factory method
        public override string ProviderName
        {
            get { return Properties.Resources.PROVIDER_NAME_KISTLER; }
        }

        // Descriptive title of provider
        public override string ProviderTitle
        {
            get { return Properties.Resources.PROVIDER_TITLE_KISTLER; }
        }
        public override ushort ProviderFlags
        {
            get { return 1; }
        }

        // Return true if this provider supports editing of its config
        public override bool CanEditProviderConfig
        {
            get { return true; }
        }

        // Count of platforms
        public override int PlatformCount
        {
            // Zero until _SetupPlatforms has run; cleared again by _Uninintialise.
            get { return _platforms.Count; }
        }
        // List of platforms
        public override IReadOnlyList<PlatformInfo> Platforms
        {
            get { return _platforms; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The PlatformActions handlers attached here are detached only by an explicit dispose.
        /// </summary>
        public KistlerPlatformProvider()
        {
            // Known state
            IsInitialized = false;
            IsZeroed = false;

            ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTREGISTERED;
            IsSampling = false;
            IsPaused = false;

            _platformActions.SamplingAction += _platformActions_SamplingAction;
            _platformActions.SamplesReceived += _platformActions_SamplesReceived;
        }

        /// <summary>
        /// Finalizer path: passes false, so only the sample timer is disposed.
        /// </summary>
        ~KistlerPlatformProvider()
        {
            InternalDispose(false);
        }
        #endregion

        /// <summary>
        /// Fallback config with one unnamed-type force plate called Default, used when registration
        /// data cannot be deserialised.
        /// </summary>
        private void _SetupDefaultConfig()
        {
            KistlerConfig config = new KistlerConfig();
            KistlerForcePlate plate = config.AddForcePlate();
            plate.Name = "Default";
            plate.Type = "";
            plate.SerialNumber = "";

            ProviderConfig = config;
        }

        #region Protected Members

        // Called on config change - to allow derived classes to handle config change
        protected override void OnConfigChanged()
        {
            Trace.TraceVerbose("KilsterPlatformProvider.OnConfigChanged");

            // Drops detected devices so the next Initialize detects again with the new config;
            // throws if sampling is active.
            _Uninintialise();
        }

        // Called from Dispose and Finalizer - to allow classes to clean up to finalize
        // if disposing = true, a consumer called Dispose()
        // if disposing = false, the run-time called the finalizer
        protected override void InternalDispose(bool disposing)
        {
            // Managed references are dropped only on an explicit dispose. The timer is disposed on
            // both paths.
            if (disposing)
            {
                // Clean up as called by consumer
                _StopSampling(true);

                // Clean up references for garbage collection
                _daqControl = null;
                // Both COM references are dropped only after sampling has been stopped above.
                _dataServer = null;

                _platformActions.SamplesReceived -= _platformActions_SamplesReceived;
                _platformActions.SamplingAction -= _platformActions_SamplingAction;
            }

            // The timer is handled outside the disposing check, so the finalizer also releases it.
            if (_sampleTimer != null)
                _sampleTimer.Dispose();
            _sampleTimer = null;
        }
        #endregion

        #region Class PlatformProvider Overrides
        // Register our provider with default 
        public override bool RegisterProvider(string configData)
        {
            // A null result from Deserialize falls back to the default single-plate config.
            KistlerConfig config = KistlerConfig.Deserialize(configData);
            if (config != null)
            {
                ProviderConfig = config;
            }
            else
            {
                _SetupDefaultConfig();
            }

            // Registration never touches hardware; Initialize must be called afterwards to detect
            // platforms.
            ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTINITIALISED;

            return true;
        }

        // Edit the configData
        public override bool EditProviderConfig(object parent)
        {
            if (IsSampling)
                throw new InvalidOperationException(Properties.Resources.ERROR_EDIT_CONFIG_SAMPLING);

            // Compared with the nullable dialog result, so a cancelled or closed dialog (false or
            // null) falls through to return false.
            const bool success = true;

            try
            {
                KistlerConfigWindow dialog = new KistlerConfigWindow(KistlerConfig);
                dialog.Owner = parent as System.Windows.Window;

                bool? result = dialog.ShowDialog();
                if (result == success)
                {
                    // Captured before the config is replaced, since a config change can
                    // uninitialise the provider; a provider that was initialised is then
                    // initialised again with the new config.
                    var isInitialized = IsInitialized;

                    ProviderConfig = dialog.Config;
                    if (isInitialized && KistlerConfig.IsEnabled)
                        Initialize();

                    return success;
                }
            }
            catch (Exception ex)
            {
                // Any failure while editing is traced and shown to the user, and the method
                // returns false.
                Trace.TraceError("Error editing Kistler configuration - {0}", ex.Message);
                System.Windows.MessageBox.Show("Failed to save Kistler configuration - " + ex.Message);
            }

            return !success;
        }

        // Set the configData - this will uninintialise it
        public override bool SetProviderConfig(IProviderConfig config)
        {
            if (IsSampling)
                throw new InvalidOperationException(Properties.Resources.ERROR_EDIT_CONFIG_SAMPLING);

            // Same capture-then-reinitialise order as EditProviderConfig.
            var isInitialized = IsInitialized;

            ProviderConfig = config;
            if (isInitialized && KistlerConfig.IsEnabled)
                Initialize();

            return true;
        }

        public override bool Initialize()
        {
            // Initialize is idempotent; a second call does not detect devices again.
            if (IsInitialized)
                return true;

            // A disabled config is reported as not present and leaves the provider uninitialised.
            if (!KistlerConfig.IsEnabled)
            {
                Trace.TraceInformation("No Kistler force plates are defined");
                ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTPRESENT;
                return false;
            }

            IsZeroed = false;

            _platforms.Clear();
            ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTINITIALISED;

            // Detect Kistler platforms
            try
            {
                // The config file is written first because CreateDaqObject takes its path.
                var configFile = _CreateConfigFile();

                // Create the DataServer object
                _dataServer = new DataServerLib.DataServer();

                // Create IDaqControl object - we don't currently use IDaqControlEvents
                // to notifiy receipt of samples - we poll instead...
                IDaqControl dataServerDaqControl = (IDaqControl)_dataServer.CreateDaqObject(configFile,
                                                (BoardType)KistlerConfig.BoardType, KistlerConfig.BoardNo);

                IDeviceCollection devices = (IDeviceCollection)dataServerDaqControl.GetDeviceCollection();

                // Leaves the freshly opened device stopped until _StartSampling starts it.
                dataServerDaqControl.Stop();

                // Set the daqControl field now we have detected the platform
                _daqControl = dataServerDaqControl;

                // _SetupPlatforms sets IsInitialized to true, or throws KistlerException when no
                // platform is configured, which lands in the catch below.
                _SetupPlatforms(devices);

                Trace.TraceInformation(Properties.Resources.STATUS_KISTLER_DETECTED, KistlerConfig.BoardNo, devices.Count);
            }
            catch (Exception ex)
            {
                // Any detection failure leaves both references null and the provider reported as
                // not present.
                _daqControl = null;
                _dataServer = null;

                Trace.TraceWarning(Properties.Resources.ERROR_KISTLER_NOT_DETECTED, KistlerConfig.BoardNo, ex.Message.TrimNullsAndNewlines());
                Trace.TraceVerbose("Kistler initialize failure - " + ex.DetailedMessage());

                ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTPRESENT;
            }

            // True only when _SetupPlatforms ran to completion.
            return IsInitialized;
        }

        /// <summary>
        /// Only guards against active sampling; devices stay open and initialised.
        /// </summary>
        public override void Release()
        {
            if (IsSampling)
                throw new InvalidOperationException("Unable to release Kistler platforms - sampling is currently active");
        }

        // Start sampling on all enabled platforms using the configured sampling frequency
        public override bool StartSampling(
            int sampleFrequency,
            RecordingOutput outputs,
            RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
        {
            // Normal sampling does not read device offsets; only Tare does.
            return _StartSampling(sampleFrequency, outputs, false);
        }

        // Stop sampling on all enabled platforms and stop the devices but don't close communications.
        public override bool StopSampling()
        {
            return _StopSampling(false);
        }

        // Issue the Tare command to the platforms and set the NetForce, Fx, Fy, Fz, Mx, My and Mz to zero.
        public override bool Tare()
        {
            if (PlatformCount == 0)
                throw new InvalidOperationException(Properties.Resources.ERROR_KISTLER_NO_PLATFORMS);

            if (!IsInitialized)
                throw new InvalidOperationException("Unable to start Kistler tare - platforms have not been initialised");

            if (IsSampling)
                throw new InvalidOperationException("Unable to start Kistler tare - sampling is currently active");

            // Cleared first so that any failure below leaves the provider marked as not zeroed.
            IsZeroed = false;

            _autoZeroDataScans = 0;

            // Must init tares first - don't want OnTare events to activate the
            // tare gathering until we are set up to gather
            foreach (var kistlerPlatform in _kistlerPlatforms)
                kistlerPlatform.InitTare();

            // Offsets are read for the tare run; the start also re-arms the sample timer with a
            // fresh scan counter.
            if (!_StartSampling(TARE_FREQUENCY, RecordingOutputs.All, true))
                return false;

            // Auto zero activity can start now
            _autoZeroActive = true;

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Wait until enough data is collected or we timeout
            while (_autoZeroDataScans < TARE_SAMPLES && (stopwatch.ElapsedMilliseconds < TARE_TIMEOUT))
                Thread.Sleep(100);

            stopwatch.Stop();

            // Sampling is stopped while the flag is still set, so the last tick before the stop
            // acknowledgement still buffers tare data.
            StopSampling();

            // Deactivate auto zero auctivity
            _autoZeroActive = false;

            // Too few scans: the exception leaves IsZeroed false and CompleteTare is not called.
            if (_autoZeroDataScans < TARE_SAMPLES)
                throw new KistlerException(Properties.Resources.ERROR_KISTLER_TARE_TOO_FEW_SAMPLES);

            foreach (var kistlerPlatform in _kistlerPlatforms)
                kistlerPlatform.CompleteTare();

            // Copies zeros by index, which depends on _SetupPlatforms adding to both lists in the
            // same order.
            for (int platformIdx = 0; platformIdx < _kistlerPlatforms.Count; platformIdx++)
                _platforms[platformIdx].CurrentZero = _kistlerPlatforms[platformIdx].CurrentZero;

            IsZeroed = true;
            return true;
        }

        #region Private Properties
        /// <summary>
        /// Index-aligned lists: entry i of _platforms describes entry i of _kistlerPlatforms.
        /// </summary>
        private List<PlatformInfo> _platforms = new List<PlatformInfo>();
        private List<KistlerPlatform> _kistlerPlatforms = new List<KistlerPlatform>();
        /// <summary>
        /// Receives decoded samples per platform index and raises the SamplingAction and
        /// SamplesReceived events forwarded below.
        /// </summary>
        private PlatformActions _platformActions = new PlatformActions();
        #endregion

        #region Event Handlers
        // Handle platform actions invoke events e.g. sampling started
        private void _platformActions_SamplingAction(object sender, Sample.SamplingActionEventArgs args)
        {
            // Re-raises through the base class so consumers subscribe only to the provider.
            OnSamplingAction(args);
        }

        // Handle samples available from each platform.
        // Assumption: All platforms will have same start and end time stamp i.e. will return same number of samples
        private void _platformActions_SamplesReceived(object sender, Sample.SamplesReceivedEventArgs args)
        {
            OnSamplesReceived(args);
        }
        #endregion

        #endregion

        #region Private Methods

        // Create the configuration file
        private string _CreateConfigFile()
        {
            // Create Kistler config file
            KistlerConfiguration kistlerConfig = KistlerConfig.GetKistlerConfiguration();

            // Fixed name in the temp folder, so each Initialize overwrites the previous file.
            var configFileName = Path.Combine(Path.GetTempPath(), CONFIG_FILENAME);

            var xwSettings = new XmlWriterSettings();
            xwSettings.Indent = true;
            // The serializer uses the runtime type of the configuration returned by KistlerConfig.
            XmlSerializer serializer = new XmlSerializer(kistlerConfig.GetType());

            using (var streamWriter = new StreamWriter(configFileName))
            {
                using (var configWriter = XmlWriter.Create(streamWriter, xwSettings))
                {
                    serializer.Serialize(configWriter, kistlerConfig);
                }
            }

            // KistlerConfig schema file - DeviceConfiguration.xsd
            var configSchemaFileName = Path.Combine(Path.GetTempPath(), CONFIG_SCHEMA_FILENAME);

            // The schema is written only when absent; an existing file is kept unchanged.
            if (!File.Exists(configSchemaFileName))
            {
                File.WriteAllText(configSchemaFileName, Properties.Resources.DeviceConfiguration);
            }

            return configFileName;
        }

        private void _Uninintialise()
        {
            // A no-op when not initialised, so calling it repeatedly is harmless.
            if (!IsInitialized)
                return;

            if (IsSampling)
                throw new InvalidOperationException("Cannot uninitialise Kistler provider while sampling is in progress");

            // Platform lists and COM references are dropped together, returning the provider to
            // its state before Initialize.
            _kistlerPlatforms.Clear();
            _platforms.Clear();

            _daqControl = null;
            _dataServer = null;

            IsInitialized = false;

            IsZeroed = false;

            ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTINITIALISED;
        }

        // Setup platforms
        private void _SetupPlatforms(IDeviceCollection devices)
        {
            if (IsSampling)
                throw new InvalidOperationException("Cannot set up Kistler devices while sampling is in progress");

            // When reached from Initialize, IsInitialized is still false, so this returns at once
            // and the _daqControl just assigned is kept.
            _Uninintialise();

            _kistlerPlatforms.Clear();
            _platforms.Clear();

            // Now assigned and initialise all plates with there references
            for (int platformIdx = 0; platformIdx < KistlerConfig.Platforms.Count; platformIdx++)
            {
                var platContig = KistlerConfig.Platforms[platformIdx];

                // Unset config entries are skipped, but the loop index still names the device, so
                // config entry 2 uses PLATENAME_LEFT + "2" whether or not entries 0 and 1 exist.
                if (!platContig.IsSet)
                    continue;

                var leftPlate = new KistlerPlate(KistlerConfig.ForcePlates[platContig.LeftDevice.ForcePlateIdx],
                                                 devices.get_DeviceByName(KistlerConfig.PLATENAME_LEFT + platformIdx.ToString()));

                // A single platform has no right plate; KistlerPlatform receives null for it.
                KistlerPlate rightPlate = null;
                if (!platContig.IsSingle)
                    rightPlate = new KistlerPlate(KistlerConfig.ForcePlates[platContig.RightDevice.ForcePlateIdx],
                                                  devices.get_DeviceByName(KistlerConfig.PLATENAME_RIGHT + platformIdx.ToString()));

                var kistlerPlatform = new KistlerPlatform(leftPlate, rightPlate);
                _kistlerPlatforms.Add(kistlerPlatform);

                // Unnamed platforms are numbered by how many have been added, so with entry 0
                // unset and entry 1 unnamed the name is "Kistler-1".
                PlatformInfo platform = new PlatformInfo(
                    string.IsNullOrWhiteSpace(platContig.Name) ? string.Format("Kistler-{0}", _kistlerPlatforms.Count) : platContig.Name,
                    kistlerPlatform.SerialNumber,
                    ProviderName + ";" + KistlerConfig.BoardType.ToString() + ";" + kistlerPlatform.DataSource,
                    platContig.IsSingle ? RecordingType.Single : RecordingType.Dual,
                    RecordingOutputs.All, 
                    null);

                _platforms.Add(platform);
            }

            // Throws before IsInitialized is set, so a config with no set platforms never counts
            // as initialised.
            if (PlatformCount == 0)
                throw new KistlerException(Properties.Resources.ERROR_KISTLER_NO_PLATFORMS);

            ProviderInfo = string.Format(Properties.Resources.PROVIDER_INFO_KISTLER, PlatformCount);
            IsInitialized = true;
        }

        // Start sampling at specified frequency
        private bool _StartSampling(int sampleFrequency, RecordingOutput outputs, bool readOffsets)
        {
            // Already sampling: returns true without applying the new frequency or outputs.
            if (IsSampling)
                return true;

            if (!IsInitialized)
                throw new InvalidOperationException("Unable to start Kistler sampling - platforms have not been initialised");

            if (PlatformCount == 0)
                throw new KistlerException(Properties.Resources.ERROR_KISTLER_NO_PLATFORMS);

            try
            {
                // MeasureOn precedes offset reading and Start; the catch below reverses both with
                // Stop and MeasureOff.
                _daqControl.MeasureOn();
                if (readOffsets)
                    _daqControl.ReadOffsets((RangeType)KistlerConfig.RangeType);

                // Now start the daqControl object
                _daqControl.Start(sampleFrequency, 0, TriggerType.trigImmediate, (RangeType)KistlerConfig.RangeType);

                // Read by the timer thread when decoding, so they are set before the timer starts.
                _includeComponentOutput = outputs.HasFlag(RecordingOutput.ForceComponents);
                _includeCustomOutput = outputs.HasFlag(RecordingOutput.CustomComponents);

                if (_sampleTimer != null)
                    _sampleTimer.Dispose();

                _sampleTimer = new System.Timers.Timer();
                _sampleTimer.Elapsed += _OnSampleTimerElapsed;
                // One-shot timer: the handler re-arms it at its end, so a slow tick can never
                // overlap the next one.
                _sampleTimer.AutoReset = false;
                _sampleTimer.Interval = SCAN_SAMPLE_PERIOD;

                // Handshake flags are cleared before the timer starts so a stale acknowledgement
                // from an earlier stop cannot end the wait early.
                _requestStopSampling = false;
                _requestStopSamplingSuccess = false;

                _nextScanStart = 0;
                _pauseScanDelta = 0;
                // E.g. 500 Hz gives 0.002 s per scan, used for every sample timestamp.
                _samplePeriod = 1.0 / sampleFrequency;

                // The first tick fires SCAN_SAMPLE_PERIOD ms later, after IsSampling below has
                // been set.
                _sampleTimer.Start();

                IsSampling = true;
                IsPaused = false;

                _platformActions.Initialise();

                Trace.TraceInformation(Properties.Resources.STATUS_KISTLER_SAMPING_STARTED, sampleFrequency);
            }
            catch (Exception e)
            {
                // A failed start stops the device and switches measuring off, then reports false.
                _daqControl.Stop();
                _daqControl.MeasureOff();

                Trace.TraceError(Properties.Resources.ERROR_KISTLER_START_RECORDING_FAILED, e.DetailedMessage());
                return false;
            }

            return true;
        }

        // Stop sampling
        private bool _StopSampling(bool ignoreError)
        {
            Trace.TraceVerbose("KistlerPlatformProvider._StopSamplng - Stop requested");

            // If no Kistler object or this plugin is not sampling then just return
            if (_daqControl == null || !IsSampling)
                return false;
            
            if (_sampleTimer != null)
            {
                Trace.TraceVerbose("KistlerPlatformProvider._StopSamplng - Requesting sample event stop");
                // Waits at most 10 × 100 ms for the timer to acknowledge; after that the timer is
                // stopped and disposed anyway.
                _requestStopSampling = true;

                for (int i = 0; !_requestStopSamplingSuccess && i < 10; i++)
                    System.Threading.Thread.Sleep(100);

                Trace.TraceVerbose("KistlerPlatformProvider._StopSamplng - Disposing of sample timer");
                _sampleTimer.Stop();
                _sampleTimer.Dispose();
                _sampleTimer = null;
            }
            
            // Cleared before the device is stopped; IsPaused is reset with it.
            IsSampling = false;
            IsPaused = false;

            try
            {
                Trace.TraceVerbose("KistlerPlatformProvider._StopSamplng - Stopping DataServer measure");
                _daqControl.Stop();
                _daqControl.MeasureOff();
                Trace.TraceVerbose("KistlerPlatformProvider._StopSamplng - Sampling has ended");
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError(Properties.Resources.ERROR_KISTLER_STOP_SAMPLING, e.DetailedMessage());
                return false;
            }
        }

        private void _OnSampleTimerElapsed(object source, ElapsedEventArgs e)
        {
            // Exits quietly if the provider has been uninitialised or disposed meanwhile.
            if (_daqControl == null)
                return;

            // State is sampled once per tick; a pending stop request counts as not sampling.
            var wasPaused = IsPaused;
            var isSampling = IsSampling && !_requestStopSampling;
            try
            {
                // Passes a provider pause on to PlatformActions once, except during a tare.
                if (!_platformActions.IsPaused && wasPaused && isSampling && !_autoZeroActive)
                    _platformActions.Pause();

                int lastScan = _daqControl.LastAvailableScan;

                // Check if any data available for up to LastAvailableScan in this timer event
                if (lastScan > _nextScanStart)
                {
                    if (_autoZeroActive)
                    {
                        lock (_autoZeroLocker)
                        {
                            // Zero plates
                            foreach (KistlerPlatform p in _kistlerPlatforms)
                                p.BufferTare(_nextScanStart, lastScan);

                            // Range is inclusive: scans 0 to 49 add 50 to the count.
                            _autoZeroDataScans += lastScan - _nextScanStart + 1;
                        }
                    }
                    else if (wasPaused)
                    {
                        // Paused scans are dropped but counted so later timestamps close the gap.
                        _pauseScanDelta += (lastScan - _nextScanStart + 1);
                    }
                    else
                    {
                        // Sample time in seconds
                        double sampleTime = (_nextScanStart - _pauseScanDelta) * _samplePeriod;

                        for (int i = 0; i < _kistlerPlatforms.Count; i ++)
                        {
                            SamplePoint[] samples = _kistlerPlatforms[i].DecodeSamplePoints(sampleTime, _samplePeriod, 
                                                                                                _nextScanStart, lastScan, 
                                                                                                _includeComponentOutput, _includeCustomOutput);
                            // Platform index i matches the index of the same platform in
                            // _platforms.
                            _platformActions.HandleSamples(i, samples);
                        }
                    }

                    // Advanced in all three branches, so paused or tare scans are never emitted
                    // later.
                    _nextScanStart = lastScan + 1;
                }

                // Once stopping, PlatformActions is stopped if it had started.
                if (!isSampling && _platformActions.IsStarted)
                    _platformActions.Stop();
            }
            catch (Exception exp)
            {
                // Errors are only traced; the timer still re-arms below unless a stop was
                // requested.
                Trace.TraceError(Properties.Resources.ERROR_KISTLER_SAMPLING, exp.DetailedMessage());
            }

            // We have been asked to stop the timer - acknowledge request to stop
            if (_requestStopSampling)
            {
                _requestStopSamplingSuccess = true;
                Trace.TraceVerbose("KistlerPlatformProvider._OnSampleTimerElapsed - sample stop request acknowledged");
            }
            else
            {
                _sampleTimer.Start();
            }
        }
        #endregion
    }
}
