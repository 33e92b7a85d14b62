using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;

// ReSharper disable once CheckNamespace
namespace ELTENOR.Measurement
{
  /// <summary>
  /// Provides a base implementation for a platform that gets its sampling data from an instance that implements
  /// the <see cref="IPlatformProvider"/> interface.
  /// </summary>
  public class ProviderPlatform : PlatformBase
    {
  #region Private Fields

    private IPlatformProvider _provider;
    private bool _disposed;

    // Helps to avoid redundant work (such as scaling or swapping) when receiving sample points 
    private bool _massageSamplePoints;

  #endregion Private Fields

  #region Constructors

    /// <summary>
    /// Initialises a new instance of the class.
    /// </summary>
    /// <param name="provider">An instance implementing the <see cref="IPlatformProvider"/> interface.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public ProviderPlatform([NotNull] IPlatformProvider provider)
    {
      if (provider == null)
        throw new ArgumentNullException(nameof(provider));

      _provider = provider;
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="ProviderPlatform"/> class.
    /// </summary>
    ~ProviderPlatform()
    {
      InternalDispose(false);
    }

  #endregion Constructors

  #region Properties
    /// <summary>
    /// Gets the title of the platform provider.
    /// </summary>
    public override string PlatformTitle => _provider?.ProviderTitle;

    /// <summary>
    /// Gets the number of available platforms.
    /// </summary>
    public override int PlatformCount => _provider?.PlatformCount ?? 0;

    /// <summary>
    /// Gets information on the available platforms.
    /// </summary>
    public override IReadOnlyList<PlatformInfo> Platforms => _provider?.Platforms;

  #endregion Properties

  #region Methods
    /// <summary>
    /// Initialises the platform to get ready for sampling.
    /// </summary>
    public override bool Initialize()
    {
      // A null provider here means the instance has been disposed, because the constructor rejects
      // null.
      if (_provider == null)
        throw new InvalidOperationException("Platform provider has not been registered");

      if (IsInitialized)
        return true;

      // Any exception from the provider is swallowed, and the method then returns whatever
      // IsInitialized holds, which is false unless the provider had already reported success.
      try
      {
        // Unsubscribing first keeps a repeated Initialize call from attaching each handler twice,
        // since removing a handler that is not attached does nothing.
        _provider.SamplesReceived -= _OnProviderSamplesReceived;
        _provider.SamplingError -= _OnProviderSamplingError;
        _provider.SamplingAction -= _OnProviderSamplingAction;
        _provider.PropertyChanged -= _OnProviderPropertyChanged;
        _provider.StatusUpdated -= _OnProviderStatusUpdated;

        // Initialise the provider
        Trace.TraceInformation(Properties.Resources.STATUS_SEARCHING_PLATFORM, _provider.ProviderName);
        IsInitialized = _provider.Initialize();

        if (IsInitialized)
        {
          Trace.TraceInformation(
            Properties.Resources.STATUS_PLATFORM_INITIALISED,
            _provider.PlatformCount,
            string.Join(", ", _provider.Platforms.Select(p => $"{p?.Name} [{p?.PlatformType}]"))
          );

          // Platform and plate numbers in the trace are one-based, so the first plate of the
          // second platform is logged as 2, 1.
          foreach ((PlatformInfo platformInfo, int platformIndex) in _provider.Platforms.Select(
                     (platformInfo, platformIndex) => (platformInfo, platformIndex)))
          {
            // A null platform, a null plate array or an empty plate array is skipped rather than
            // treated as an error.
            IPlateInfo[] plateInfos = platformInfo?.Plates;
            if ((plateInfos?.Length ?? 0) > 0)
            {
              foreach ((IPlateInfo plateInfo, int plateIndex) in plateInfos.Select(
                         (plateInfo, plateIndex) => (plateInfo, plateIndex)))
              {
                (string key, string value)[] properties = plateInfo?.ExtraProperties;
                if ((properties?.Length ?? 0) > 0)
                {
                  foreach ((string key, string value) in properties)
                  {
                    Trace.TraceInformation(Properties.Resources.STATUS_PLATFORM_PROPERTY,
                      platformIndex + 1, plateIndex + 1, key, value);
                  }
                }
              }
            }
          }

          // Handlers are attached only after the provider reports success, so a failed initialise
          // leaves no event wiring behind and the next call starts from scratch.
          _provider.StatusUpdated += _OnProviderStatusUpdated;
          _provider.PropertyChanged += _OnProviderPropertyChanged;
          _provider.SamplingAction += _OnProviderSamplingAction;
          _provider.SamplingError += _OnProviderSamplingError;
          _provider.SamplesReceived += _OnProviderSamplesReceived;
        }
      }
      catch (Exception)
      {
        // Make no exceptions propagate to the client app
      }
      return IsInitialized;
    }

    /// <summary>
    /// Asynchronously initialises the platform to get ready for sampling.
    /// </summary>
    public override async Task<bool> InitializeAsync()
    {
      if (_provider == null)
        throw new InvalidOperationException("Platform provider has not been registered");

      if (IsInitialized)
        return true;

      try
      {
        _provider.SamplesReceived -= _OnProviderSamplesReceived;
        _provider.SamplingError -= _OnProviderSamplingError;
        _provider.SamplingAction -= _OnProviderSamplingAction;
        _provider.PropertyChanged -= _OnProviderPropertyChanged;
        _provider.StatusUpdated -= _OnProviderStatusUpdated;

        // Initialise the provider
        Trace.TraceInformation(Properties.Resources.STATUS_SEARCHING_PLATFORM, _provider.ProviderName);
        // Unlike the synchronous path, this one does not trace the extra plate properties.
        bool status = await _provider.InitializeAsync().ConfigureAwait(false);
        IsInitialized = status;

        if (IsInitialized)
        {
          Trace.TraceInformation(
            Properties.Resources.STATUS_PLATFORM_INITIALISED,
            _provider.PlatformCount,
            string.Join(", ", _provider.Platforms.Select(p => $"{p?.Name} [{p?.PlatformType}]"))
          );

          _provider.StatusUpdated += _OnProviderStatusUpdated;
          _provider.PropertyChanged += _OnProviderPropertyChanged;
          _provider.SamplingAction += _OnProviderSamplingAction;
          _provider.SamplingError += _OnProviderSamplingError;
          _provider.SamplesReceived += _OnProviderSamplesReceived;
        }
      }
      catch (Exception)
      {
        // Make no exceptions propagate to the client app
      }
      return IsInitialized;
    }

    /// <summary>
    /// Releases the platform provider.
    /// </summary>
    public override void Release()
    {
      _provider?.Release();
    }

    /// <summary>
    /// Specifies the indices of the platform to activate.
    /// </summary>
    /// <param name="platforms">
    /// The indices of the platforms to display. Specify an empty collection to display all platforms.
    /// </param>
    public override int SetActivePlatforms(IEnumerable<int> platforms = null)
    {
      return _provider.SetActivePlatforms(platforms);
    }

    /// <summary>
    /// Obtains the baseline (tare) data for a number of platforms.
    /// </summary>
    public override void ZeroPlatform()
    {
      Trace.TraceInformation(Properties.Resources.STATUS_ZEROING_PLATFORMS);

      // Taring runs at the current sampling frequency, so change SamplingFrequency before zeroing
      // if it is to apply.
      IsZeroed = _provider.Tare(SamplingFrequency);

      if (IsZeroed)
      {
        // Only the zero of the first platform is logged, and this throws if the provider lists no
        // platforms.
        SamplePoint avgValues = _provider.Platforms[0].CurrentZero;
        Trace.TraceInformation(Properties.Resources.STATUS_ZEROED, avgValues.FormatForces("F3"));
      }
      else
      {
        Trace.TraceInformation(Properties.Resources.ERROR_ZERO_FAILED);
      }
    }

    /// <summary>
    /// Asynchronously obtains the baseline (tare) data for a number of platforms.
    /// </summary>
    public override async Task ZeroPlatformAsync()
    {
      Trace.TraceInformation(Properties.Resources.STATUS_ZEROING_PLATFORMS);

      IsZeroed = await _provider.TareAsync(SamplingFrequency).ConfigureAwait(false);

      if (IsZeroed)
      {
        SamplePoint avgValues = _provider.Platforms[0].CurrentZero;
        Trace.TraceInformation(Properties.Resources.STATUS_ZEROED, avgValues.FormatForces("F3"));
      }
      else
      {
        Trace.TraceInformation(Properties.Resources.ERROR_ZERO_FAILED);
      }
    }

    /// <summary>
    /// Starts recording data.
    /// </summary>
    public override void StartRecording()
    {
      if (IsRecording)
        return;

      if (!IsInitialized)
        return;

      // IsRecording stays false when the provider refuses to start, so a later call can retry.
      if (!_provider.StartSampling(SamplingFrequency, Output, MinimumRequiredOutput))
      {
        Trace.TraceError(Properties.Resources.ERROR_START_RECORDING_FAILED, _provider.ProviderName);
        return;
      }

      IsRecording = true;
      IsPaused = false;
      OnStartedRecording();
    }

    /// <summary>
    /// Asynchronously starts recording data.
    /// </summary>
    public override async Task StartRecordingAsync()
    {
      if (IsRecording)
        return;

      if (!IsInitialized)
        return;

      if (!await _provider.StartSamplingAsync(SamplingFrequency, Output, MinimumRequiredOutput).ConfigureAwait(false))
      {
        Trace.TraceError(Properties.Resources.ERROR_START_RECORDING_FAILED, _provider.ProviderName);
        return;
      }

      IsRecording = true;
      IsPaused = false;
      OnStartedRecording();
    }

    /// <summary>
    /// Stops recording data
    /// </summary>
    public override void StopRecording()
    {
      if (!IsRecording || !IsInitialized)
        return;

      // Stop sampling
      if (_provider?.StopSampling() != true)
      {
        Trace.TraceError(Properties.Resources.ERROR_STOP_RECORDING_FAILED);
      }

      // The recording state is cleared even when the provider failed to stop, so the platform
      // never stays stuck in the recording state.
      IsRecording = false;
      IsPaused = false;

      OnStoppedRecording();
    }

    /// <summary>
    /// Asynchronously stops recording data
    /// </summary>
    public override async Task StopRecordingAsync()
    {
      if (!IsRecording || !IsInitialized)
        return;

      // Stop sampling
      if (_provider != null)
      {
        if (!await _provider.StopSamplingAsync()
              .ConfigureAwait(false))
        {
          Trace.TraceError(Properties.Resources.ERROR_STOP_RECORDING_FAILED);
        }
      }

      IsRecording = false;
      IsPaused = false;

      OnStoppedRecording();
    }

    /// <summary>
    /// Pauses/un-pauses recording data.
    /// </summary>
    /// <param name="pause">
    /// <see langword="true"/> to pause recording; <see langword="false"/> to continue recording.
    /// </param>
    public override void PauseRecording(bool pause)
    {
      // Pausing has an effect only while recording; otherwise the request is ignored and no event
      // is raised.
      if (!IsRecording)
        return;

      // The provider is paused before the local flag is set, so listeners of OnPausedRecording see
      // both in the same state.
      _provider.IsPaused = pause;
      IsPaused = pause;

      OnPausedRecording(pause);
      Trace.TraceInformation(pause ? Properties.Resources.STATUS_RECORDING_PAUSED : 
        Properties.Resources.STATUS_RECORDING_UNPAUSED);
    }

    /// <summary>
    /// Asynchronously updates the internal platform/plate/sensor status.
    /// </summary>
    public override Task<bool> UpdateStatusAsync()
    {
      // With no provider, which is the case after disposal, status updates report success.
      return _provider?.UpdateStatusAsync() ?? TaskUtils.TrueTask;
    }

    /// <summary>
    /// Provides the base implementation of the <see cref="IDisposable"/> pattern.
    /// </summary>
    /// <param name="disposing">
    /// <see langword="true"/> to release both managed and unmanaged resources;
    /// <see langword="false"/> to release only unmanaged resources.
    /// </param>
    protected override void InternalDispose(bool disposing)
    {
      // Handlers are detached so the provider holds no reference to this instance after disposal,
      // which would otherwise keep it alive and still receiving samples.
      if (!_disposed)
      {
        if (_provider != null)
        {
          _provider.SamplesReceived -= _OnProviderSamplesReceived;
          _provider.SamplingError -= _OnProviderSamplingError;
          _provider.SamplingAction -= _OnProviderSamplingAction;
          _provider.PropertyChanged -= _OnProviderPropertyChanged;
          _provider.StatusUpdated -= _OnProviderStatusUpdated;
        }

        // The provider is dropped but not released; call Release beforehand if the hardware has to
        // be freed.
        _provider = null;

        _disposed = true;
      }

      base.InternalDispose(disposing);
    }

    private void _OnProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Both flags are copied from the provider on any property change, whatever the property
      // name.
      IsInitialized = _provider.IsInitialized;
      IsZeroed = _provider.IsZeroed;
    }

    private void _OnProviderSamplingAction(object sender, SamplingActionEventArgs e)
    {
      OnSamplingAction(e);
    }

    private void _OnProviderSamplingError(object sender, SamplingErrorEventArgs e)
    {
      OnSamplingError(e);

      // An aborted sampling run is stopped here too, so IsRecording matches the provider and
      // OnStoppedRecording is raised.
      if (e.SamplingAborted)
      {
        StopRecording();
      }
    }

    private void _OnProviderSamplesReceived(object sender, SamplesReceivedEventArgs e)
    {
      // The list is sized to the incoming sample count, since exactly one data point is produced
      // per sample.
      var ea = new PointsReceivedEventArgs(
               e.PlatformIdx,
               new List<DataPoint>(e.SamplePoints.Count)
               );

      // Convert the sample points to data points
      if (_massageSamplePoints)
      {
        // Swap, if so required
        foreach (SamplePoint samplePoint in e.SamplePoints)
        {
          // The swap changes the provider's sample in place, so any other subscriber to the same
          // event sees the swapped values.
          if (Config.Assignment == PlatformAssignment.RightLeft)
          {
            samplePoint.SwapLeftRight();
          }

          // Scaling is applied after the swap, so ScaleFactorLeft always applies to the side
          // reported as left.
          DataPoint dataPoint =
            samplePoint.ToDataPoint(Config.ScaleFactorLeft, Config.ScaleFactorRight);
          ea.DataPoints.Add(dataPoint);
        }
      }
      else
      {
        // The plain conversion is used only when the scales are 1.0 and the assignment is
        // LeftRight, which avoids per-sample work in the common case.
        foreach (SamplePoint samplePoint in e.SamplePoints)
        {
          ea.DataPoints.Add(samplePoint.ToDataPoint());
        }
      }

      OnPointsReceived(ea);
    }

    private void _OnProviderStatusUpdated(object sender, StatusUpdatedEventArgs e)
    {
      OnStatusUpdated(e);
    }

    protected override void OnConfigChanged()
    {
      // The exact comparison with 1.0 means a factor such as 1.0000001 still turns on scaling for
      // every sample.
      _massageSamplePoints =
        (Config.ScaleFactorLeft != 1.0d)
        || (Config.ScaleFactorRight != 1.0d)
        || (Config.Assignment != PlatformAssignment.LeftRight);
    }

    protected override void OnSamplingFrequencyChanged()
    {
      Trace.TraceInformation(Properties.Resources.STATUS_SAMPLE_FREQUENCY, SamplingFrequency);
    }

  #endregion Methods
  }
}
