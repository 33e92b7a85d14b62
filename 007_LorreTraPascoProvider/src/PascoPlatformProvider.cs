namespace LorreTra.PascoProvider
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Timers;
  using System.Threading;
  using System.Windows;
  using ELTENOR.Library;
  using ELTENOR.Sample;
  using ELTENOR.Platform;
  using PascoManagedLibrary;
  using LorreTra.PascoProvider.Properties;

  /// <summary>
  /// Pasco Capsure platform provider, supporting up to 4 plates
  /// </summary>
  public sealed class PascoPlatformProvider : PlatformProviderBase
  {
    #region Constants

    // Provider configuration
    private const int TARE_FREQUENCY = 1000;    // Taring frequency in Hz
    /// <summary>
    /// At the 1000 Hz tare rate, 2000 samples take about 2 seconds, well within TARE_TIMEOUT.
    /// </summary>
    private const int TARE_SAMPLES = 2000;      // The number of taring samples to collect. At ~1000Hz this is ~2sec.
    private const int TARE_TIMEOUT = 10000;     // 10 second timeout on taring, just in case the hardware goes offine.
    /// <summary>
    /// A timer interval of 10 ms drains the manager buffer, so each tick usually carries several
    /// sample sets.
    /// </summary>
    private const int SAMPLE_OUTPUT_PERIOD = 10;    // 10 ms period for the sample point conversion and output

    #endregion

    #region Fields

    // The Pasco manager object is the low-level hardware interface
    private PascoManager _manager = new PascoManager(PlatformProviderBase.Trace);

    // Contains the expandable list of provider platforms (force plate sub-platforms)
    private List<PlatformInfo> _platforms = new List<PlatformInfo>();
    private List<PascoPlate> _pascoPlates = new List<PascoPlate>();
    private List<PascoPlatform> _pascoPlatforms = new List<PascoPlatform>();

    private PlatformActions _platformActions = new PlatformActions();

    // These queues are used in the mapping of the Pasco Platforms and plates to our sub-platforms
    private Queue<PascoPlate> _pairedPlates = new Queue<PascoPlate>();
    private Queue<PascoPlate> _singlePlates = new Queue<PascoPlate>();

    private bool _includeComponentsOutput;

    private System.Timers.Timer _sampleTimer;
    private bool _sampleTimerActive;

    private object _autoZeroLocker = new object();
    private bool _autoZeroActive;
    private int _autoZeroDataSamples;

    #endregion

    #region Properties

    #region PascoConfig

    /// <summary>
    /// Gets the Pasco provider configuration.
    /// </summary>
    private PascoConfig PascoConfig
    {
      get
      {
        return this.ProviderConfig as PascoConfig;
      }
    }

    #endregion

    #region ProviderName

    /// <summary>
    /// Gets the provider name.
    /// </summary>
    public override string ProviderName
    {
      get
      {
        return Resources.PROVIDER_NAME_PASCO;
      }
    }

    #endregion

    #region ProviderTitle

    /// <summary>
    /// Gets the provider title formatted for display
    /// </summary>
    public override string ProviderTitle
    {
      get
      {
        return Resources.PROVIDER_TITLE_PASCO;
      }
    }

    #endregion

    #region ProviderFlags

    // Pasco provider only has an exported API rather than an ASCII (telnet-like) command set
    public override ushort ProviderFlags
    {
      // The provider capability flag is kept as a raw value and interpreted by the base framework.
      get { return 8; }
    }

    #endregion

    #region CanEditProviderConfig

    /// <summary>
    /// Indicates if the provider configuration support run-time editing.
    /// </summary>
    /// <remarks>
    /// All providers support runtime editing by default, providers not wishing to
    /// expose configuration at this level will cause the EditProviderConfig() method
    /// to throw an exception. The client should check this property to determine if
    /// the Configure() method will succeed before calling.
    /// </remarks>
    public override bool CanEditProviderConfig
    {
      get { return true; }
    }

    #endregion

    #region PlatformInfo

    /// <summary>
    /// Gets the platform count.
    /// </summary>
    public override int PlatformCount
    {
      get
      {
        return _platforms.Count;
      }
    }

    #endregion

    #region Platforms

    /// <summary>
    /// Gets the platform info.
    /// </summary>
    public override IReadOnlyList<PlatformInfo> Platforms
    {
      get
      {
        return _platforms;
      }
    }

    #endregion

    #region PlateInfoService

    /// <summary>
    /// Gets the plate info service object for querying plate-specific data
    /// </summary>
    public override IPlateInfoService PlateInfoService { get; }

    #endregion

    #region PascoPlatforms

    /// <summary>
    /// Gets the platform info as a PascoPlatform list
    /// </summary>
    internal ReadOnlyCollection<PascoPlatform> PascoPlatforms
    {
      get
      {
        return _pascoPlatforms.AsReadOnly();
      }
    }

    #endregion

    #endregion

    #region Constructor

    public PascoPlatformProvider()
    {
      // Reset provider info
      this.IsInitialized = false;
      this.IsZeroed = false;
      this.ProviderInfo = Resources.PROVIDER_INFO_NOTREGISTERED;
      this.IsSampling = false;
      this.IsPaused = false;

      // Init the plate info service object 
      PlateInfoService = new PascoPlateInfoService();

      _platformActions.SamplingAction += new EventHandler<SamplingActionEventArgs>(_platformActions_SamplingAction);
      _platformActions.SamplesReceived += new EventHandler<SamplesReceivedEventArgs>(_platformActions_SamplesReceived);
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~PascoPlatformProvider()
    {
      this.InternalDispose(false);
    }

    #endregion

    #region Methods

    #region InternalDispose

    /// <summary>
    /// Releases all resources & subscriptions; called by the base class Dispose().
    /// </summary>
    /// <param name="disposing">True if called from Dispose(); false from the Finalizer</param>
    protected override void InternalDispose(bool disposing)
    {
      // Managed resources can be released only if called from Dispose()
      if (disposing)
      {
        _StopSampling();

        // Unsubscribe from platform events
        _platformActions.SamplesReceived -= new EventHandler<SamplesReceivedEventArgs>(_platformActions_SamplesReceived);
        _platformActions.SamplingAction -= new EventHandler<SamplingActionEventArgs>(_platformActions_SamplingAction);
      }

      // Release unmanaged resoures.
      if (_sampleTimer != null)
      {
        // The timer is released on both the Dispose and finalizer paths.
        _sampleTimer.Dispose(); 
      }
      _sampleTimer = null;
    }

    #endregion

    #region SetProviderConfig

    /// <summary>
    /// Sets the provider configuration string
    /// </summary>
    /// <param name="configData">The provider config serialized</param>
    /// <returns>true if configuration updated, false otherwise</returns>
    /// <remarks>If the config doesn't deserialize a default config is used.</remarks>
    public override bool RegisterProvider(string configData)
    {
      PascoConfig pascoConfig = PascoConfig.Deserialize(configData);
      if (pascoConfig != null)
      {
        // Update our current config instance
        this.ProviderConfig = pascoConfig;
      }
      else
      {
        this.ProviderConfig = new PascoConfig();
      }
      this.ProviderInfo = Resources.PROVIDER_INFO_NOTINITIALISED;
      return true;
    }

    #endregion

    #region EditProviderConfig

    /// <summary>
    /// Edit the provider configuration settings.
    /// </summary>
    /// <param name="parent">The owning window, if any</param>
    /// <returns>True if the config data has changed, false if it has been cancelled</returns>
    /// <remarks>We throw an exception if this method is called while sampling.</remarks>
    public override bool EditProviderConfig(object parent)
    {
      if (this.IsSampling)
      {
        throw new InvalidOperationException(Resources.ERROR_EDIT_CONFIG_SAMPLING);
      }

      bool changed = false;
      PascoConfigWindow config = new PascoConfigWindow(this, parent as System.Windows.Window);

      // Don't log this as it's not an error, it's just an exit status.
      if (config.ShowDialog() == true)
      {
        changed = true;
      }

      return changed;
    }

    #endregion

    #region Initialize

    /// <summary>
    /// Initialises the analysis provider.
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    /// <remarks>Generally, but not necessarily, this method reconfigures the hardware/provider
    /// according to the current configuration.  If the configuration does not validate (according
    /// to the Validate() method), then an appropriate exception is thrown.</remarks>
    public override bool Initialize()
    {
      if (this.IsSampling)
      {
        throw new InvalidOperationException(Resources.ERROR_PASCO_INITIALISE_SAMPLING);
      }

      this.IsInitialized = false;
      this.IsZeroed = false;
      // All state is cleared before hardware discovery, so a failed Initialize leaves no stale
      // platforms.
      _platforms.Clear();
      _pascoPlatforms.Clear();
      _pascoPlates.Clear();
      this.ProviderInfo = Resources.PROVIDER_INFO_NOTINITIALISED;

      try
      {
        // Setup the Pasco manager object
        if (!_manager.Initialize() || _manager.PlatformCount <= 0)
        {
          Trace.TraceWarning(Resources.ERROR_PASCO_NO_PLATFORMS);
          this.ProviderInfo = Resources.PROVIDER_INFO_NOTPRESENT;
          return false;
        }

        _SetupPlatforms();

        this.ProviderInfo = string.Format(Resources.PROVIDER_INFO_PASCO, PlatformCount);
        this.IsInitialized = true;
      }
      catch (Exception ex)
      {
        _platforms.Clear();
        _pascoPlatforms.Clear();
        _pascoPlates.Clear();

        Trace.TraceError(Resources.ERROR_PASCO_CONFIG_FAILED, ex.Message);
        this.ProviderInfo = Resources.PROVIDER_INFO_NOTPRESENT;
        // Exceptions are re-thrown after the lists are cleared and the error is traced.
        throw;
      }

      return this.IsInitialized;
    }

    /// <summary>
    /// Initialises the analysis provider with the specified configuration
    /// </summary>
    /// <param name="config">The PascoConfig</param>
    /// <returns>True if successful, false otherwise</returns>
    internal bool Initialize(PascoConfig config)
    {
      if (this.IsSampling)
      {
        throw new InvalidOperationException(Resources.ERROR_PASCO_INITIALISE_SAMPLING);
      }

      this.ProviderConfig = config;
      return this.Initialize();
    }

    /// <summary>
    /// Internal initialisation method
    /// </summary>
    private void _SetupPlatforms()
    {
      // Setup provider platform config
      int pascoPlateCount = _SetupPlates();

      // Rows selects the Pasco platform available for the current configuration
      RecordingType rows = this.PascoConfig.TargetPlatformType;

      // Process each pair or singleton until we have run out of platforms.
      while (pascoPlateCount > 0)
      {
        PascoPlate leftPlate = null;
        PascoPlate rightPlate = null;
        PascoPlate auxAPlate = null;
        PascoPlate auxBPlate = null;

        // Firstly setup the primary pairing or singleton
        if (rows.HasFlag(RecordingType.Dual))
        {
          // We need a pair of plates to satisfy the Platform config
          (leftPlate, rightPlate) = this._PopPlatePair();
        }
        else
        {
          // Just one plate is all that is required
          leftPlate = this._PopSinglePlate();
        }

        // We need at least the primary left platform to continue
        if (leftPlate == null)
        {
          // Leftover plates that cannot form a primary side are left ungrouped.
          break;
        }

        // Setup the auxiliary pairing or singleton
        if (rows.HasFlag(RecordingType.AuxDual))
        {
          // The auxiliary plates are taken as a pair
          (auxAPlate, auxBPlate) = this._PopPlatePair();
        }
        else if (rows.HasFlag(RecordingType.AuxSingle))
        {
          // A single plate is used for the aux plate
          auxAPlate = this._PopSinglePlate();
        }

        // The platform list is built in the same order as _platforms, and Tare relies on matching
        // indices between them.
        this._pascoPlatforms.Add(new PascoPlatform(leftPlate, rightPlate, auxAPlate, auxBPlate));
      }

      // Setup the platform lookup objects based upon the Pasco platforms configured.
      for (int i = 0; i < _pascoPlatforms.Count; i++)
      {
        PascoPlatform platform = _pascoPlatforms[i];
        _platforms.Add(new PlatformInfo(
          string.Format("Pasco-{0}", i + 1),
          platform.SerialNumber,
          Resources.PROVIDER_NAME_PASCO,
          platform.PlatformType,
          platform.PlatformOutput,
          Enumerable.Repeat<IPlateInfo>(PascoPlateInfo.Instance, platform.PlatformType.PlateCount()).ToArray()));
      }
    }

    /// <summary>
    /// Get plates info from manager
    /// Create an array of paired/single plates, to be grouped in next step
    /// </summary>
    /// <returns>The number of Pasco plates</returns>
    private int _SetupPlates()
    {
      // Query the Pasco ring network for platforms
      int pascoPlateCount = _manager.PlatformCount;

      // Set up all Pasco plates first.
      // N.B. All force plate torque calculations that require plate dimensions
      // use the nominal dimensions defined in the sub-platform device. These
      // are used as constants in the model.
      for (int i = 0; i < pascoPlateCount; i++)
      {
        _pascoPlates.Add(new PascoPlate(i));
      }

      // Platform info, current index and plate counters
      int idx = 0, pairCounter = 0, singleCounter = 0;

      // This is a simple iteration through the Pasco plates. If we have 2 adjacent plates with the same sensor ID
      // then we map them as a pair, otherwise we map them as single plates.
      while (idx < pascoPlateCount)
      {
        // Adjacent plates that share a SensorId are treated as one hardware pair; all others are
        // single plates.
        PascoManagedLibrary.PascoPlatform pp = _manager.PlatformInfo[idx];

        string plateName = _PascoProductName(pp.ProductId);

        // Paired platform
        if (idx < pascoPlateCount - 1 && _manager.PlatformInfo[idx+1].SensorId == pp.SensorId)
        {
          pairCounter++;
          // Labels look like "Name-1.1" and "Name-1.2" for a pair and "Name-1" for a single; pairs
          // and singles are counted separately.
          _pascoPlates[idx].PlateInfo = $"{plateName}-{pairCounter}.1";
          // Advancing idx inside the loop body means a pair consumes two positions in one
          // iteration.
          _pairedPlates.Enqueue(_pascoPlates[idx++]);
          _pascoPlates[idx].PlateInfo = $"{plateName}-{pairCounter}.2";
          _pairedPlates.Enqueue(_pascoPlates[idx++]);
        }
        // Singleton platform
        else
        {
          singleCounter++;
          _pascoPlates[idx].PlateInfo = $"{plateName}-{singleCounter}";
          _singlePlates.Enqueue(_pascoPlates[idx++]);
        }
      }

      return pascoPlateCount;
    }

    /// <summary>
    /// Returns the Pasco product name
    /// </summary>
    /// <param name="productId">The Pasco product ID</param>
    /// <returns>The product name, or "Unknown"</returns>
    private static string _PascoProductName(int productId)
    {
      return StringUtils.GetResourceString(
          "PascoProduct_" + productId.ToString(), "Unknown");
    }

    /// <summary>
    /// Pops a platform pair into left/right tuple format - left platform first, right platform second
    /// </summary>
    /// <returns>The plate pair, with nulls where no plate is available</returns>
    private (PascoPlate leftPlate, PascoPlate rightPlate) _PopPlatePair()
    {
      // Use a Pasco pairing first if one is available
      if (_pairedPlates.Count > 1)
      {
        // Hardware pairs are dequeued together, so the plates of a pair are never split across
        // platforms here.
        return (_pairedPlates.Dequeue(), _pairedPlates.Dequeue());
      }

      // Else if there are enough in the single plate pool we can have a pair
      if (_singlePlates.Count > 1)
      {
        return (_singlePlates.Dequeue(), _singlePlates.Dequeue());
      }

      // Else if only a single platform is available, return a single
      if (_singlePlates.Count > 0)
      {
        // Return the plate with a null for the right plate pair
        return (_singlePlates.Dequeue(), null);
      }

      // Null when no more platforms are available
      return (null, null);
    }

    /// <summary>
    /// Pops a single plate
    /// </summary>
    /// <returns>The plate, or null when none are left</returns>
    private PascoPlate _PopSinglePlate()
    {
      // If there are both singleton and paired plates then we use the singles first
      if (_singlePlates.Count > 0)
      {
        return _singlePlates.Dequeue();
      }

      // If available, use one from a Pasco pairing
      if (_pairedPlates.Count > 0)
      {
        // Return one plate of the pair and move its partner to the single plate pool.
        PascoPlate p = _pairedPlates.Dequeue();
        // The unused partner of a pair is moved to the single pool, so later single pops and pair
        // pops can still use it.
        _singlePlates.Enqueue(_pairedPlates.Dequeue());
        return p;
      }

      return null;
    }

    #endregion

    #region ReleaseProvider

    /// <summary>
    /// Disconnects / releases the provider.
    /// </summary>
    public override void Release()
    {
      if (this.IsSampling)
      {
        throw new InvalidOperationException(Resources.ERROR_PASCO_RELEASE_SAMPLING);
      }
    }

    #endregion

    #region StartSampling

    /// <summary>
    /// Starts sampling from the platforms.
    /// </summary>
    /// <param name="sampleFrequency">Sample frequency of the provider to use..</param>
    /// <param name="outputs">Outputs to receive from the platform(s).</param>
    /// <param name="minimumRequiredOutputs">Minimum output to receive from the platform(s)</param>
    /// <returns>
    /// True if successful, false otherwise
    /// </returns>
    public override bool StartSampling(int sampleFrequency,
      RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
    {
      if (this.IsSampling)
      {
        return true;
      }

      if (!this.IsInitialized)
      {
        throw new InvalidOperationException(Resources.ERROR_PASCO_START_SAMPLING_NOTINITIALISED);
      }

      if (this.PlatformCount == 0)
      {
        throw new PascoException(Resources.ERROR_PASCO_NO_PLATFORMS);
      }

      // The device cannot sample faster than the tare rate.
      if (sampleFrequency > TARE_FREQUENCY)
      {
        throw new InvalidOperationException(string.Format(Resources.ERROR_PASCO_SAMPLEFREQ_UNSUPPORTED,
          sampleFrequency));
      }

      _includeComponentsOutput = outputs.HasFlag(RecordingOutput.ForceComponents);

      try
      {
        if (!_manager.IsSampling)
        {
          // Sample frequency is out devised - the timer is (currently) fixed at 1 KHz with a resample period
          // set by the frequency, which will always be <= TARE_FREQUENCY so no need to cap it.
          _manager.SyncOnStartup = true;
          // Converted to a resample period in milliseconds, e.g. 250 Hz gives 4 and 1000 Hz gives
          // 1. Max keeps the result at least 1.
          int deviceSampleFreq = Math.Max(1, (int)(1000.0 / sampleFrequency));
          if (!_manager.StartSampling(deviceSampleFreq))
          {
            throw new PascoException("Start force plate sampling failed");
          }
        }

        _manager.ResetPerformanceCounters();
        // Resumes the device in case an earlier pause left it paused.
        _manager.PauseSampling(false, true);

        if (_sampleTimer != null)
        {
          // Replacing the timer stops ticks from a previous run being delivered to the old
          // handler.
          _sampleTimer.Dispose(); 
        }
        _sampleTimer = new System.Timers.Timer();
        _sampleTimer.Elapsed += _OnSampleTimerElapsed;
        _sampleTimer.AutoReset = true;
        _sampleTimer.Interval = SAMPLE_OUTPUT_PERIOD;
        _sampleTimer.Start();

        this.IsSampling = true;
        this.IsPaused = false;
        _platformActions.Initialise();
        Trace.TraceInformation(Resources.STATUS_PASCO_SAMPING_STARTED, sampleFrequency);
      }
      catch (Exception ex)
      {
        // Any startup failure stops the device and is re-thrown wrapped as a PascoException.
        StopSampling();
        throw new PascoException(ex, Resources.ERROR_PASCO_START_RECORDING_FAILED, ex.Message);
      }

      return true;
    }

    #endregion

    #region StopSampling

    /// <summary>
    /// Stops sampling from the platforms.
    /// </summary>
    /// <returns>
    /// True if successful, false otherwise
    /// </returns>
    public override bool StopSampling()
    {
      return _StopSampling();
    }

    #endregion

    #region Tare

    /// <summary>
    /// Instructs the provider to "zero" all platforms in order to remove any baseline offsets from the recorded data.
    /// </summary>
    /// <returns>
    /// True if successful, false otherwise
    /// </returns>
    /// <exception cref="InvalidOperationException">Thrown if any platforms are in a sampling state.</exception>
    public override bool Tare()
    {
      if (this.PlatformCount == 0)
      {
        throw new InvalidOperationException(Resources.ERROR_PASCO_NO_PLATFORMS);
      }

      if (!this.IsInitialized)
      {
        throw new InvalidOperationException(Resources.ERROR_PASCO_TARE_NOTINITIALISED);
      }

      if (this.IsSampling)
      {
        throw new InvalidOperationException(Resources.ERROR_PASCO_TARE_SAMPLING);
      }

      this.IsZeroed = false;

      // Prepare for taring at the fast rate
      _autoZeroDataSamples = 0;
      _autoZeroActive = false;

      // Init zeroing values
      foreach (PascoPlate plate in _pascoPlates)
      {
        // The previous zero is cleared before samples are summed, otherwise the old offsets would
        // be added into the new average.
        plate.InitTare();
      }

      // Tare with every output apart from the individual force components
      StartSampling(TARE_FREQUENCY, RecordingOutput.ForceComponents - 1, RecordingOutput.ForceZ);
      // The flag is set only after StartSampling, so ticks before this point are decoded as normal
      // data.
      _autoZeroActive = true;

      // Wait for the zeroing to complete to ensure that the data is not corrupted
      Stopwatch sw = new Stopwatch();
      sw.Start();
      // Polls until 2000 samples arrive or 10 seconds pass. This blocks the calling thread.
      while (_autoZeroDataSamples < TARE_SAMPLES && sw.ElapsedMilliseconds < TARE_TIMEOUT)
      {
        System.Threading.Thread.Sleep(100);
      }
      sw.Stop();
      _StopSampling();

      _autoZeroActive = false;

      // The lock keeps a tick that is still in progress from buffering while the averages are
      // computed.
      lock (_autoZeroLocker)
      {
        if (_autoZeroDataSamples < TARE_SAMPLES)
        {
          // Too few samples throws, and the plates keep their partial sums until the next
          // InitTare.
          throw new PascoException(Resources.ERROR_PASCO_TARE_TOO_FEW_SAMPLES);
        }

        foreach (PascoPlate plate in _pascoPlates)
        {
          plate.CompleteTare(_autoZeroDataSamples);
        }

        // Update the offsets on the platforms and sample points - in two passes as we now consolidate single platforms
        // into ELTENOR provider platform objects.
        for (int n = 0; n < _pascoPlatforms.Count; n++)
        {
          // Relies on _platforms and _pascoPlatforms being built in the same order.
          _platforms[n].CurrentZero = _pascoPlatforms[n].CurrentZero;
        }
      }

      this.IsZeroed = true;
      return true;
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Handles the PlatformActions SamplingAction event in order to update the implementation sampling state.
    /// </summary>
    private void _platformActions_SamplingAction(object sender, SamplingActionEventArgs args)
    {
      this.OnSamplingAction(args);
    }

    /// <summary>
    /// Handles the PlatformActions SampleReceived event in order to publish the received sample.
    /// </summary>
    private void _platformActions_SamplesReceived(object sender, SamplesReceivedEventArgs args)
    {
      this.OnSamplesReceived(args);
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Stops the sampling from all force platforms in the collection
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    private bool _StopSampling()
    {
      // Stop sampling
      bool ok = _manager.StopSampling();
      if (!ok)
      {
        Trace.TraceError(Resources.ERROR_PASCO_STOP_SAMPLING_FAILED);
      }

      // Update status
      this.IsSampling = false;
      // The sampling flags are always cleared, even when the hardware stop fails.
      this.IsPaused = false;
      return ok;
    }

    #endregion

    #region Sampling Handling

    /// <summary>
    /// Sample timer event handling method
    /// </summary>
    /// <param name="source"></param>
    /// <param name="e"></param>
    private void _OnSampleTimerElapsed(object source, ElapsedEventArgs e)
    {
      // Prevent re-entry
      if (_sampleTimerActive)
      {
        return;
      }
      _sampleTimerActive = true;

      try
      {
        // Pause sampling from the acquisition service
        bool pause = this.IsPaused;
        bool sampling = this.IsSampling;
        // A pause requested during a tare is ignored so that tare samples keep flowing.
        if (!_platformActions.IsPaused && sampling && pause && !_autoZeroActive)
        {
          _manager.PauseSampling(true, false);
          _platformActions.Pause();
        }
        else if (_platformActions.IsPaused && sampling && !pause)
        {
          _manager.PauseSampling(false, false);
        }

        // Get the current Pasco sample array (one sample per connected platform)
        List<PascoPoint[]> samples = _manager.GetSamples();
        if (samples.Count > 0)
        {
          // Update counter if we are sampling for a zero
          if (_autoZeroActive)
          {
            lock (_autoZeroLocker)
            {
              foreach (var sample in samples)
              {
                // Each tick may deliver several sample sets, and every one of them counts toward
                // the tare.
                _OnAutoZeroPointReceived(sample);
              }
            }
          }
          // Else decode and providing it "true" sampling is underway
          else if (sampling && !pause)
          {
            // Decode and send to the current active recording for processing.
            for (int i = 0; i < _pascoPlatforms.Count; i++)
            {
              PascoPlatform p = _pascoPlatforms[i];
              List<SamplePoint> sample = new List<SamplePoint>();
              foreach (var s in samples)
              {
                // Every platform decodes the same full set of plate points, picking out its own
                // plates by index.
                sample.Add(p.DecodeSample(s, _includeComponentsOutput));
              }
              if (sample.Count > 0)
              {
                _platformActions.HandleSamples(i, sample);
              }
            }
          }
        }

        // If we are in a stop state but we are still sampling then stop it
        // EG - Pasco HW has been disconnected
        if (!sampling && _platformActions.IsStarted)
        {
          _platformActions.Stop();
        }
      }
      finally
      {
        _sampleTimerActive = false;
      }
    }

    /// <summary>
    /// This method executes on the sample timer thread.
    /// The _autoZeroLocker object is taken before being called.
    /// </summary>
    /// <param name="sample">The zeroing sample data</param>
    private void _OnAutoZeroPointReceived(PascoPoint[] sample)
    {
      // Every plate buffers from the same sample set, so the count stays the same across all
      // plates.
      foreach (PascoPlate plate in _pascoPlates)
      {
        plate.BufferTare(sample);
      }

      _autoZeroDataSamples++;
    }

    #endregion
    #endregion
  }
}
