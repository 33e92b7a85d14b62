using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Sample;
using Prirarel.ForceDevice.Core;
using Prirarel.ForceDevice.Sdk;
using LorreTra.LorreTraProvider.Properties;
using ConnectionType = ELTENOR.Platform.ConnectionType;

namespace LorreTra.LorreTraProvider
{
  /// Encapsulates a physical, attached Hub device.
  /// Handles sample and power state monitoring and retrieving.
  public class LorreTraPlatform : IDisposable
  {
    private static readonly VersionNumber MIN_FWVER_STARTMEASEXT = VersionNumber.Parse("FW0R8");

    private string _multiPlateInfoString;
    private double _samplePeriod;
    private double _sampleTimebase;
    private bool _includeComponents;
    private bool _isTareActive;
    private int _tareSampleFrequency = 0;
    private int _tareSampleCount = 0;
    private int _plateCount = 0;
    private int _channelCount = 0;
    private int _sampleChannelCount = 0;
    private uint _lastSampleCounter = 0;
    private bool _opposingSensors;
    private List<ForceComponents> _tareCmpts;
    private volatile bool _isTimebasePaused;
    private bool _updatePowerStatusBorked;

    /// The physical platform number attached to the Hub device. (Zero-based, so 0-3).
    public int PlatformIdx { get; private set; }

    /// The actual ForceDevice wrapper.
    public IForceDevice ForceDevice { get; private set; }

    /// The LorreTra platform recording-type (Single, Dual, or Quad)
    public RecordingType PlatformRecordingType { get; private set; }

    /// Information about the platform.
    public PlatformInfo Platform { get; private set; }

    /// Gets the platform serial number.
    public string SerialNumber => Platform?.SerialNumber ?? "";

    /// Gets whether the platform has been zeroed.
    public bool IsZeroed { get; private set; }

    /// Trace source for this platform module.
    public static ELTENOR.Library.TraceSource Trace => PlatformTrace.Source;

    /// Event fired when there is an error during sampling.
    public event EventHandler<SamplingErrorEventArgs> SamplingError;

    /// Event fired when samples are received.
    public event EventHandler<SamplesReceivedEventArgs> SamplesReceived;

    /// Event fired when the platform status is updated, including power state.
    public event EventHandler<StatusUpdatedEventArgs> StatusUpdated;

    /// Gets or sets whether the platform is currently active.
    /// When previously inactive platforms (which previously had not been
    /// tared) are activated, they will have a null tare reference and will not
    /// sample successfully.
    public bool IsActive { get; internal set; } = true;

    /// Gets the maximum force component sampling frequency.
    /// For non bluetooth, 0 is returned to indicate component support has no
    /// limit.
    /// Any other value, indicates the maximum sampling frequency supporting
    /// force components.
    public int MaxForceComponentSamplingFrequency { get; private set; }

    /// Gets whether the connection type is bluetooth.
    public bool IsBLEConnection => ForceDevice?.DeviceProperties.ConnectionType == "BLE";

    private double[] _plateWidth = { LorreTraPlatform.PLATE_WIDTH,
                                   LorreTraPlatform.PLATE_WIDTH,
                                     LorreTraPlatform.PLATE_WIDTH,
                                     LorreTraPlatform.PLATE_WIDTH };
    private double[] _plateDepth = { LorreTraPlatform.PLATE_DEPTH,
                                     LorreTraPlatform.PLATE_DEPTH,
                                     LorreTraPlatform.PLATE_DEPTH,
                                     LorreTraPlatform.PLATE_DEPTH };
    private int _tareMinSamples = 1000;
    private double _sampleScaleFactor = 1;

    /// Initializes a new instance of the LorreTraPlatform class.
    /// The platform number (0-3).
    /// The force device.
    /// The platform configuration.
    /// Throws ArgumentNullException if the force device is null.
    public LorreTraPlatform(int platformIdx, IForceDevice forceDevice, LorreTraConfig config)
    {
      if (forceDevice == null) throw new ArgumentNullException();

      this.PlatformIdx = platformIdx;

      this.Init(forceDevice, config);
    }

    public void Dispose()
    {
      // Handlers are removed before the device is disposed, so no late events reach this instance.
      this.ForceDevice.SamplesReceived -= OnSamplesReceived;
      this.ForceDevice.SampleError -= OnSampleError;
      this.ForceDevice.Dispose();
    }

    private void Init(IForceDevice forceDevice, LorreTraConfig config)
    {
      this.ForceDevice = forceDevice;
      var deviceInfo = this.ForceDevice?.DeviceInfo;
      // Without device info no plates are set up and Platform stays null.
      if (deviceInfo == null)
      {
        this._plateCount = 0;
        this._channelCount = 0;
        this._opposingSensors = false;
        return;
      }

      this._plateCount = deviceInfo.PlateCount;
      this._channelCount = deviceInfo.ChannelCount;
      this._opposingSensors = deviceInfo.OpposingSensors;

      // Plate counts other than 1 to 4 give RecordingType.None.
      this.PlatformRecordingType = this._plateCount == 1 ? RecordingType.Single :
                                   this._plateCount == 2 ? RecordingType.Dual :
                                   this._plateCount == 3 ? RecordingType.Dual | RecordingType.AuxSingle :
                                   this._plateCount == 4 ? RecordingType.Dual | RecordingType.AuxDual :
                                   RecordingType.None;

      string name = $"{forceDevice.DeviceInfo.DeviceName}-{forceDevice.DeviceProperties.ConnectionType}";
      // When the first plate's serial differs from the device serial, both are combined as
      // "plate-device".
      string subName = forceDevice.DeviceInfo.PlatformTable[0].SerialNumber != forceDevice.DeviceInfo.SerialNumber ?
          $"{forceDevice.DeviceInfo.PlatformTable[0].SerialNumber}-{forceDevice.DeviceInfo.SerialNumber}" :
          forceDevice.DeviceInfo.SerialNumber;

      var platformOutput = RecordingOutput.ForceZ | (forceDevice.DeviceInfo.DeviceType == DeviceType.LorreTra ?
                                  RecordingOutput.ForceComponents | RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY :
                                  RecordingOutput.None);

      // Only BLE connections cap the component sampling frequency. USB connections use 0, meaning
      // no limit.
      this.MaxForceComponentSamplingFrequency = this.IsBLEConnection ? config.MaxBLEMultiComponentSampleFrequency : 0;

      // Gather and store plate info for each valid plate
      IPlateInfo[] plates = this.SetupPlates();

      this.Platform = new PlatformInfo(
        name, subName,
        $"{Resources.PROVIDER_NAME_LORRETRA};{this._multiPlateInfoString}",
        this.PlatformRecordingType, platformOutput,
        this.IsBLEConnection ? ConnectionType.BTLE : ConnectionType.USB, plates);

      // Reset any tare we have
      this.ResetTare();

      // Hook sampled event
      this.ForceDevice.SamplesReceived += OnSamplesReceived;
      this.ForceDevice.SampleError += OnSampleError;
    }

    /// Pauses the timebase. Use once recording has stopped, but samples are
    /// still arriving due to buffering.
    public void PauseTimebase()
    {
      _isTimebasePaused = true;
    }

    /// Begin the timebase again.
    public void UnpauseTimebase()
    {
      _isTimebasePaused = false;
    }

    /// Starts sampling on platform.
    /// The desired sampling frequency.
    /// The desired output flags.
    /// The minimum required output flags.
    /// If no exception is thrown, sampling has started.
    /// Throws if the sampling frequency is not among the device's supported
    /// sampling frequencies.
    /// Throws if the tare has a different sampling frequency. Call TareAsync again to
    /// re-tare at the new sampling frequency.
    /// Throws if the minimum requirement is for multicomponent but the maximum force
    /// component sampling frequency is exceeded.
    /// Throws if the minimum requirement is for multicomponent but the platform was
    /// previously tared without multicomponent at this sampling frequency.
    public async Task StartSamplingAsync(int sampleFrequency,
                                                 RecordingOutput outputs,
                                                 RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
    {
      if (!ForceDevice.DeviceInfo.SamplingFrequencies.Any(f => f == sampleFrequency))
        throw new LorreTraException(Resources.ERROR_UNSUPPORTED_SAMPLEFREQ, sampleFrequency);

      // During TareAsync _isTareActive is true, so this check only binds ordinary sampling to the
      // frequency of the last completed tare.
      if (!_isTareActive && _tareSampleFrequency != sampleFrequency)
        throw new LorreTraException(Resources.ERROR_TARED_AT_DIFFERENT_SAMPLEFREQ);

      bool isBTLE = Platform.PlatformOutput.HasFlag(RecordingOutput.ForceComponents);
      bool requiresComponents = SupportsMultiComponentSampling(sampleFrequency);

      // let these exceptions transit back to the caller if the minimum
      // requirement cannot be met
      if ((minimumRequiredOutputs.HasFlag(RecordingOutput.ForceComponents) ||
        minimumRequiredOutputs.HasFlag(RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY))
        && !requiresComponents)

        throw new LorreTraException(isBTLE ?
          Resources.ERROR_EXCEEDS_MAX_BTLE_SAMPLEFREQ :
          Resources.ERROR_MULTICOMPONENT_NOT_SUPPORTED,
          sampleFrequency, MaxForceComponentSamplingFrequency);

      // tare must currently be compatible with our multicomponent request
      // for this sample attempt.  Throw error if not.
      if (!_isTareActive && requiresComponents && !Platform.CurrentZero.HasForceComponents)
        throw new LorreTraException(Resources.ERROR_TARE_MULTICOMPONENT_REQUIRED, sampleFrequency);

      // in other cases reduce ForceComponents returned samples to ForceZ
      // just log it here to the trace log
      if ((outputs.HasFlag(RecordingOutput.ForceComponents) ||
        outputs.HasFlag(RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY)) &&
        !requiresComponents)

        Trace.TraceWarning(isBTLE ? Resources.ERROR_EXCEEDS_MAX_BTLE_SAMPLEFREQ :
                              Resources.ERROR_MULTICOMPONENT_NOT_SUPPORTED,
                              sampleFrequency, MaxForceComponentSamplingFrequency);

      // Power status failures are logged and never stop sampling from starting.
      await this.AutoUpdatePowerStatusAsync().ConfigureAwait(false);

      this._includeComponents = requiresComponents;

      _sampleTimebase = 0;
      // The period is in seconds per sample, for example 1 / 200 = 0.005.
      _samplePeriod = 1.0 / sampleFrequency;
      this._isTimebasePaused = false;

      DeviceCommand cmd = this.DeviceStartCommand();
      if (cmd == DeviceCommand.StartMeasExt)
      {
        // Without components the extended start sends one value per plate, and the scale factor
        // multiplies it by the channel count. With 4 channels, a value of 25 gives Fz = 25 * 4 =
        // 100.
        _sampleChannelCount = this._includeComponents ? _channelCount : 1;
        // With components each channel is sent separately and summed, so no scaling is applied.
        _sampleScaleFactor = this._includeComponents ? 1 : _channelCount;
        var modeinfo = new MeasureMode()
        {
          SampleRate = sampleFrequency,
          SampleRange = SampleRange.Signed,
          SequenceCounter = SequenceCounter.ThirtyTwoBit,
          SampleFormat = SampleFormat.SampleSizeFull | (this._includeComponents ? SampleFormat.SamplePerChannel : SampleFormat.SampleAveragePerPlate),
        };
        // The second argument is passed as true on both start paths.
        await ForceDevice.StartMeasuringExtAsync(modeinfo, true).ConfigureAwait(false);
      }
      else
      {
        _sampleChannelCount = _channelCount;
        _sampleScaleFactor = 1;

        // only update sample frequency as samples are requested
        await ForceDevice.SetSamplingFrequencyAsync(sampleFrequency).ConfigureAwait(false);

        await ForceDevice.StartMeasuringAsync(cmd, true).ConfigureAwait(false);
      }

      Trace.TraceInformation($"{Platform.Name} sampling");
    }

    /// Stops sampling on the platform.
    /// Returns true if sampling was successfully stopped.
    /// Returns false if sampling was not successfully stopped.
    public async Task<bool> StopSamplingAsync()
    {
      Trace.TraceInformation($"{Platform.Name} stopping sampling");

      // Failure of the device to respond is not a real failure for the app, so it is only logged.
      // Any later sample events will be ignored (due to the timebase pausing).
      try
      {
        await ForceDevice.StopMeasuringAsync().ConfigureAwait(false);
        return true;
      }
      catch (Exception e)
      {
        Trace.TraceError(Resources.ERROR_LORRETRA_STOP_SAMPLING, e.Message);
        return false;
      }
    }

    /// Updates the power status of the platform.
    /// Returns null if a plate reports no battery level.
    public async Task<PlatformPowerStatus> UpdatePowerStatusAsync()
    {
      // After any power status failure, every later call throws straight away.
      // AutoUpdatePowerStatusAsync logs and swallows that.
      if (_updatePowerStatusBorked) throw new InvalidOperationException("Ignoring power status request due to earlier device failure");
      try
      {
        List<ELTENOR.Platform.PowerStatus> platePowerStatus = new List<ELTENOR.Platform.PowerStatus>();
        for (int i = 0; i < this.Platform.PlateCount; i++)
        {
          Prirarel.ForceDevice.Sdk.PowerStatus powerStatus = await this.ForceDevice.GetPowerStatusAsync(i).ConfigureAwait(false);
          // A missing battery level returns null before Platform.PowerStatus is set or
          // StatusUpdated is raised.
          if (powerStatus?.BatteryLevel == null) return null;

          platePowerStatus.Add(powerStatus.ToPlatePowerStatus());

          // batteryLevel only available for each plate, but device power state only supports a single result
          if (ForceDevice.DeviceInfo.DeviceType != DeviceType.LorreTra) break;
        }

        PlatformPowerStatus platformPowerStatus = platePowerStatus.ToPlatformPowerStatus();
        Platform.PowerStatus = platformPowerStatus;

        OnPowerStatusUpdated(platformPowerStatus);

        return platformPowerStatus;
      }
      catch (Exception)
      {
        // if we fail to update the power status of the platform, then the platform is no longer functional
        _updatePowerStatusBorked = true;
        throw;
      }
    }

    /// Updates the power status of the platform.
    /// Swallows any errors.
    private async Task AutoUpdatePowerStatusAsync()
    {
      try
      {
        await UpdatePowerStatusAsync();
      }
      catch (Exception e)
      {
        Trace.TraceError(Resources.ERROR_LORRETRA_UPDATE_POWER_STATUS, e.Message);
      }
    }

    private void OnSamplesReceived(object sender, DeviceSamplesReceivedEventArgs args)
    {
      // Samples are routed by the tare flag alone, so every sample arriving during a tare adds to
      // the baseline.
      if (this._isTareActive)
        HandleDeviceTareSamples(args.Samples);
      else
        HandleDeviceSamples(args.Samples);
    }

    private void OnSampleError(object sender, DeviceSampleErrorEventArgs args)
    {
      SamplingError?.Invoke(this, new SamplingErrorEventArgs(args.ErrorMessage, args.ErrorException, PlatformIdx, true));
    }

    private void OnPowerStatusUpdated(PlatformPowerStatus powerStatus)
    {
      StatusUpdated?.Invoke(this, new StatusUpdatedEventArgs(powerStatus, PlatformIdx));
    }

    // Verify if multicomponent can be supported for this current session and
    // this force device.
    private bool SupportsMultiComponentSampling(int sampleFrequency)
    {
      // A maximum of 0 means there is no frequency limit. Frequencies equal to the maximum are
      // allowed.
      return Platform.PlatformOutput.HasFlag(RecordingOutput.ForceComponents) &&
        (this.MaxForceComponentSamplingFrequency == 0 ||
        !(sampleFrequency > this.MaxForceComponentSamplingFrequency));
    }

    //
    // The numbers below are the actual 'physical' dimensions. This is NOT the same as the max abs(x) or abs(y) value
    // of the COP in the file, which is a normalised unit.
    //

    private const int MAX_PLATES = 4;

    private const double PLATE_WIDTH = 246.0; // in mm according to onboard firmware (was 24.6 cm)
    private const double PLATE_DEPTH = 431.0; // in mm according to onboard firmware (was 43.1 cm)
    private const int TARE_PERIOD = 2000; // tare period in ms
    private const int TARE_TIMEOUT = 5000; // 5000 ms = 5 sec

    /// Sets up the tare.
    /// The tare frequency.
    public void InitTare(int tareFrequency)
    {
      ResetTare();

      _tareSampleFrequency = tareFrequency;
      _tareSampleCount = 0;
      // The tare length is the sample count covering TARE_PERIOD at the tare rate, so 1000 Hz
      // gives 1000 * 2000 / 1000 = 2000 samples before a tare can complete.
      _tareMinSamples = tareFrequency * TARE_PERIOD / 1000;
      _isTareActive = true;
      IsZeroed = false;
    }

    /// Tares the platform.
    /// The tare frequency.
    /// The cancellation token.
    public async Task TareAsync(int tareFrequency, CancellationToken cancelToken)
    {
      // prepare sample data
      InitTare(tareFrequency);

      Trace.TraceInformation($"{Platform.Name} starting tare @ {_tareSampleFrequency}Hz, minimum {_tareMinSamples} samples, timeout {TARE_TIMEOUT}ms");

      try
      {
        // start sampling to collect the tare samples
        bool requiresComponents = SupportsMultiComponentSampling(tareFrequency);
        await this.StartSamplingAsync(tareFrequency,
          outputs: RecordingOutput.ForceZ | (requiresComponents ? RecordingOutput.ForceComponents : 0),
          minimumRequiredOutputs: RecordingOutput.ForceZ);

        Stopwatch abortTareTimer = Stopwatch.StartNew();
        // The loop polls every 100 ms until enough samples arrive, the timeout passes or
        // cancellation is requested. Cancellation does not throw here, so CompleteTare then reports
        // too few samples.
        while (_tareSampleCount < _tareMinSamples &&
              !(abortTareTimer.ElapsedMilliseconds >= TARE_TIMEOUT || cancelToken.IsCancellationRequested))
          await Task.Delay(100);

        abortTareTimer.Stop();

        // Wait until stopped - TareAsync may be called again immediately
        await this.StopSamplingAsync();

        CompleteTare();
      }
      finally
      {
        // A tare that fails, times out or is cancelled ends here too, so later samples are not
        // taken into the tare.
        _isTareActive = false;
      }
    }

    /// Resets the tare values.
    private void ResetTare()
    {
      // One zeroed entry per plate, so before a tare nothing is subtracted from the samples.
      _tareCmpts = new List<ForceComponents>(this._plateCount);
      for (int i = 0; i < this._plateCount; i++)
        _tareCmpts.Add(new ForceComponents(0, 0, 0, 0));
      IsZeroed = false;
    }

    /// Handles device samples during taring.
    /// The device samples.
    private void HandleDeviceTareSamples(IList<DeviceSample> deviceSamples)
    {
      foreach (DeviceSample deviceSample in deviceSamples)
        DeviceSampleToTare(deviceSample);
    }

    /// Accumulates sample data for tare.
    /// Throws LorreTraException if the device sample stream contains missing sample(s).
    /// Stream of device samples.
    private void DeviceSampleToTare(DeviceSample deviceSample)
    {
      if (deviceSample == null || !_isTareActive)
        return;

      // Check sample integity - there should be no missing sample number(s)
      if (deviceSample != null && deviceSample.Counter != 0 && deviceSample.Counter != _lastSampleCounter + 1)
        throw new LorreTraException($"Dropped {deviceSample.Counter - _lastSampleCounter - 1} samples at {deviceSample.Counter}");

      _lastSampleCounter = deviceSample.Counter;

      // The Force array is read in the order Fz3, Fz4, Fz1, Fz2 for each plate.
      // DecodeForceComponents reads the same order, so the two must change together or the tare is
      // subtracted from the wrong channel.
      int i = 0; // indexes over _plateCount tare entries
      int j = 0; // indexes into sample.Force
      for (; i < this._plateCount; i++)
      {
        // Fold in one sample per plate in 'deviceSample'
        if (_sampleChannelCount >= 1) _tareCmpts[i].Fz3 += deviceSample.Force[j++];
        if (_sampleChannelCount >= 2) _tareCmpts[i].Fz4 += deviceSample.Force[j++];
        if (_sampleChannelCount >= 3) _tareCmpts[i].Fz1 += deviceSample.Force[j++];
        if (_sampleChannelCount >= 4) _tareCmpts[i].Fz2 += deviceSample.Force[j++];
      }

      _tareSampleCount++;
    }

    /// Completes a tare.
    /// InvalidOperationException is thrown when called while tare is not active.
    public void CompleteTare()
    {
      if (!_isTareActive)
        throw new InvalidOperationException("Tare is not active");

      Trace.TraceInformation($"{Platform.Name} tare completed with {_tareMinSamples} samples");

      // Check if too few samples
      if (_tareSampleCount < _tareMinSamples)
        throw new LorreTraException(Resources.ERROR_LORRETRA_TARE_TOO_FEW_SAMPLES, Platform.Name);

      // Normalise the accumulated force component magnitudes
      for (int i = 0; i < _tareCmpts.Count; i++)
        _tareCmpts[i] /= _tareSampleCount;

      // Update platform baseline
      Platform.CurrentZero = this.ComponentsToSamplePoint(_tareCmpts);

      // Clearing this flag routes later samples to HandleDeviceSamples instead of accumulating
      // into the tare.
      _isTareActive = false;
      IsZeroed = true;

      Trace.TraceInformation($"{Platform.Name} zero at {this.Platform.CurrentZero}");
    }

    private DeviceCommand DeviceStartCommand()
    {
      switch (this.ForceDevice.DeviceInfo.DeviceType)
      {
        case DeviceType.LorreTra:
          return this.ForceDevice.DeviceInfo.Version.FirmwareVersion >= MIN_FWVER_STARTMEASEXT ?
            DeviceCommand.StartMeasExt : DeviceCommand.StartMeasWCounterNegative;
        case DeviceType.MSquared:
          return DeviceCommand.StartMeasWNegative;
        case DeviceType.VFP:
          return DeviceCommand.StartMeas;
        default:
          throw new LorreTraException("Unsupported device type: {0}", this.ForceDevice.DeviceInfo.DeviceType);
      }
    }

    private void HandleDeviceSamples(IList<DeviceSample> deviceSamples)
    {
      // save baseline timestamp sample point
      double timeBase = _sampleTimebase;

      // convert sample sets to SamplePoints in a list (SamplePointToForce performs data conversion etc.)
      List<SamplePoint> sampleSet = deviceSamples.Select(s => DeviceSampleToSamplePoint(s)).ToList();

      // restore baseline in case HandleDeviceSamples called during pause
      if (_isTimebasePaused == true)
        _sampleTimebase = timeBase;

      SamplesReceived?.Invoke(this, new SamplesReceivedEventArgs(PlatformIdx, sampleSet));
    }

    /// Converts a device sample to a SamplePoint.
    /// Single device sample to convert.
    /// Converted sample point.
    private SamplePoint DeviceSampleToSamplePoint(DeviceSample sample)
    {
      // some silence situations when this can occur... too many data points etc causes droppage..
      if (sample == null || _tareCmpts == null)
        return null;

      var cmpts = this.DecodeForceComponents(sample);
      SamplePoint sp = this.ComponentsToSamplePoint(cmpts);

      // Time is set before the increment, so the first sample is at 0 and at 1000 Hz the next is
      // at 0.001 s.
      sp.Time = _sampleTimebase;
      _sampleTimebase += _samplePeriod;

      return sp;
    }

    private List<ForceComponents> DecodeForceComponents(DeviceSample sample)
    {
      var cmpIdx = new List<ForceComponents>();

      // deviceSample contains one recording point per physical platform
      int i = 0;
      int idx = 0;
      for (; i < this._plateCount; i++)
      {
        // compute the desired accumulated force points for each platform recorded in this sample
        var cmpt = new ForceComponents(
          this._sampleChannelCount >= 3 ? sample.Force[idx + 2] - this._tareCmpts[i].Fz1 : 0,
          this._sampleChannelCount >= 4 ? sample.Force[idx + 3] - this._tareCmpts[i].Fz2 : 0,
          this._sampleChannelCount >= 1 ? sample.Force[idx]     - this._tareCmpts[i].Fz3 : 0,
          this._sampleChannelCount >= 2 ? sample.Force[idx + 1] - this._tareCmpts[i].Fz4 : 0);
        cmpIdx.Add(cmpt);

        // Each plate takes _sampleChannelCount consecutive values. With 4 channels, plate 1 starts
        // at index 4.
        idx += _sampleChannelCount;
      }

      return cmpIdx;
    }

    // Converts force components to a sample point.
    private SamplePoint ComponentsToSamplePoint(List<ForceComponents> plateComponents)
    {
      var sp = new SamplePoint();

      if (plateComponents.Count > 0)
      {
        // Centre of pressure is only computed when all four channels are present. Otherwise
        // COP.Empty is used.
        var cop = this._sampleChannelCount == 4 ?
          plateComponents[0].ToCOP(_plateWidth[0], _plateDepth[0]) : COP.Empty;

        sp.ForceLeft = new Force()
        {
          Fz = this._opposingSensors ?
              (plateComponents[0].Fz2 - plateComponents[0].Fz1) * this._sampleScaleFactor :
              (plateComponents[0].Fz1 + plateComponents[0].Fz2 + plateComponents[0].Fz3 + plateComponents[0].Fz4) * this._sampleScaleFactor,
          COPx = cop.COPx,
          COPy = cop.COPy,
        };

        if (this._includeComponents)
          sp.ComponentsLeft = plateComponents[0].DeepCopy();
      }
      // A single plate has its force halved and shared by both sides. ForceRight is the same
      // object as ForceLeft, and likewise for the components.
      if (plateComponents.Count == 1)
      {
        sp.ForceLeft.DivideFz(2);
        sp.ForceRight = sp.ForceLeft;

        if (this._includeComponents)
        {
          sp.ComponentsLeft.DivideFz(2);
          sp.ComponentsRight = sp.ComponentsLeft;
        }
      }
      else if (plateComponents.Count > 1)
      {
        var cop = this._sampleChannelCount == 4 ?
          plateComponents[1].ToCOP(_plateWidth[1], _plateDepth[1]) : COP.Empty;

        sp.ForceRight = new Force()
        {
          Fz = this._opposingSensors ?
              (plateComponents[1].Fz1 - plateComponents[1].Fz2) * this._sampleScaleFactor :
              (plateComponents[1].Fz1 + plateComponents[1].Fz2 + plateComponents[1].Fz3 + plateComponents[1].Fz4) * this._sampleScaleFactor,
          COPx = cop.COPx,
          COPy = cop.COPy,
        };

        if (this._includeComponents)
          sp.ComponentsRight = plateComponents[1].DeepCopy();
      }

      if (plateComponents.Count > 2)
      {
        var cop = plateComponents[2].ToCOP(_plateWidth[2], _plateDepth[2]);
        sp.ForceAuxA = new Force()
        {
          Fz = (plateComponents[2].Fz1 + plateComponents[2].Fz2 + plateComponents[2].Fz3 + plateComponents[2].Fz4) * this._sampleScaleFactor,
          COPx = cop.COPx,
          COPy = cop.COPy,
        };
      }

      if (plateComponents.Count > 3)
      {
        var cop = plateComponents[3].ToCOP(_plateWidth[3], _plateDepth[3]);
        sp.ForceAuxB = new Force()
        {
          Fz = (plateComponents[3].Fz1 + plateComponents[3].Fz2 + plateComponents[3].Fz3 + plateComponents[3].Fz4) * this._sampleScaleFactor,
          COPx = cop.COPx,
          COPy = cop.COPy,
        };
      }

      return sp;
    }

    // Gathers and stores plate info for each valid plate.
    private IPlateInfo[] SetupPlates()
    {
      this._multiPlateInfoString = $"{ForceDevice.DeviceInfo.VersionString},{ForceDevice.DeviceInfo.SerialNumber}";

      var plateInfo = new List<IPlateInfo>();
      // The loop is capped at 4 because the width and depth arrays hold four entries.
      var maxPlates = Math.Min(ForceDevice.DeviceInfo.PlatformTable.Count, 4);
      for (var i = 0; i < maxPlates; i++)
      {
        PlateDetails info = ForceDevice.DeviceInfo.PlatformTable[i];
        // Plate sizes arrive in mm and are stored as they are, like the defaults. Values of 0 or
        // less keep the defaults.
        if (info.PlateWidth > 0) this._plateWidth[i] = info.PlateWidth;   // value is received in mm, as expected
        if (info.PlateLength > 0) this._plateDepth[i] = info.PlateLength; // value is received in mm, as expected

        plateInfo.Add(new LorreTraPlateInfo(info));

        // Plate 0 is already covered by the device version and serial in the first entry, so only
        // later plates are appended.
        if (i > 0) this._multiPlateInfoString += $",{info.VersionString},{info.SerialNumber}";
      }

      return plateInfo.ToArray();
    }

    /// Release this instance in a way that shuts down access without deleting
    /// external system.
    public void Release()
    {
      var forceDevice = this.ForceDevice;
      if (forceDevice == null) return;
      // Closing is not awaited, so a close failure is not reported to the caller.
      TaskUtils.FireAndForget(forceDevice.CloseAsync());
    }
  }
}
