using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ELTENOR.Platform;
using ELTENOR.Sample;

namespace ELTENOR.AccuPowerProvider
{
    /// <summary>
    /// Provider of one AMTI AccuPower platform (one or two plates) on a serial port: it hands the
    /// platform's samples on as they are decoded.
    /// </summary>
    public sealed class AccuPowerPlatformProvider : PlatformProviderBase
    {
        /// <summary>
        /// The platform's autozero takes 3 seconds after its command is acknowledged.
        /// </summary>
        private const int TARE_TIMEOUT = 10000;

        private readonly List<PlatformInfo> _platforms = new List<PlatformInfo>();
        private readonly PlatformActions _platformActions = new PlatformActions();
        private AccuPowerPlatform _platform;

        public AccuPowerPlatformProvider()
        {
            ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTREGISTERED;
            _platformActions.SamplingAction += (s, e) => OnSamplingAction(e);
            _platformActions.SamplesReceived += (s, e) => OnSamplesReceived(e);
        }

        ~AccuPowerPlatformProvider()
        {
            InternalDispose(false);
        }

        private AccuPowerConfig AccuPowerConfig => ProviderConfig as AccuPowerConfig;

        public override string ProviderName => Properties.Resources.PROVIDER_NAME_AMTI;

        public override string ProviderTitle => Properties.Resources.PROVIDER_TITLE_AMTI;

        public override ushort ProviderFlags => (ushort)ProviderFlag.Embedded;

        public override int PlatformCount => _platforms.Count;

        public override IReadOnlyList<PlatformInfo> Platforms => _platforms;

        protected override void InternalDispose(bool disposing)
        {
            if (disposing)
                _platform?.Dispose();
        }

        public override bool RegisterProvider(string configData)
        {
            ProviderConfig = AccuPowerConfig.Deserialize(configData) ?? new AccuPowerConfig();
            ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTINITIALISED;
            return true;
        }

        /// <summary>
        /// Connects to the platform on the configured port, or on the first serial port where one is
        /// detected, and reads its calibration.
        /// </summary>
        public override bool Initialize()
        {
            if (IsSampling)
                throw new InvalidOperationException(Properties.Resources.ERROR_EDIT_CONFIG_SAMPLING);

            IsInitialized = false;
            IsZeroed = false;
            _platforms.Clear();
            _platform?.Dispose();
            _platform = new AccuPowerPlatform { SampleReceived = _OnSampleReceived };

            var config = AccuPowerConfig;
            if (string.IsNullOrEmpty(config.PortName))
                config.PortName = SerialPort.GetPortNames().FirstOrDefault(port => _platform.Detect(port, false).GetAwaiter().GetResult());

            if (!_platform.Initialize(config.PortName, config.Assignment, config.CalibrationFilePath, config.SecondCalibrationFilePath).GetAwaiter().GetResult())
            {
                ProviderInfo = Properties.Resources.PROVIDER_INFO_NOTPRESENT;
                return false;
            }
            // Connected, but without a readable calibration file no sample would be converted.
            if (!_platform.IsInitialized)
            {
                _platform.CloseComPort();
                ProviderInfo = Properties.Resources.ERROR_AMTI_CONFIG_NOTSET;
                return false;
            }

            _platforms.Add(new PlatformInfo("AccuPower-1", _platform.SerialNumber, ProviderName + ";" + _platform.SerialNumber,
                                            _platform.IsDualDetected ? RecordingType.Dual : RecordingType.Single, _platform.PlatformOutput));
            ProviderInfo = string.Format(Properties.Resources.PROVIDER_INFO_AMTI, PlatformCount);
            IsInitialized = true;
            return true;
        }

        /// <summary>
        /// Closes the serial port; the provider must be initialised again before it samples.
        /// </summary>
        public override void Release()
        {
            if (IsSampling)
                throw new InvalidOperationException(Properties.Resources.ERROR_EDIT_CONFIG_SAMPLING);
            _platform?.CloseComPort();
            IsInitialized = false;
        }

        public override bool StartSampling(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
        {
            if (IsSampling)
                return true;
            if (!IsInitialized)
                throw new InvalidOperationException(Properties.Resources.ERROR_AMTI_NO_PLATFORMS);

            _platform.IsIncludeCustomOutput = outputs.HasFlag(RecordingOutput.CustomComponents);
            _platform.SetSamplingFrequency(sampleFrequency).GetAwaiter().GetResult();
            _platformActions.Initialise();
            IsSampling = true;
            IsPaused = false;
            if (!_platform.StartData())
            {
                IsSampling = false;
                throw new AccuPowerException(Properties.Resources.ERROR_AMTI_START_RECORDING_FAILED);
            }
            Trace.TraceInformation(Properties.Resources.STATUS_AMTI_SAMPING_STARTED, sampleFrequency);
            return true;
        }

        public override bool StopSampling()
        {
            if (!IsSampling)
                return false;

            _platform.StopData();
            IsSampling = false;
            IsPaused = false;
            _platformActions.Stop();
            return true;
        }

        /// <summary>
        /// Runs the platform's autozero and waits for it to end.
        /// </summary>
        public override bool Tare()
        {
            if (!IsInitialized)
                throw new InvalidOperationException(Properties.Resources.ERROR_AMTI_NO_PLATFORMS);
            if (IsSampling)
                throw new InvalidOperationException(Properties.Resources.ERROR_EDIT_CONFIG_SAMPLING);

            IsZeroed = false;
            bool zeroed = false;
            using (var done = new ManualResetEventSlim())
            {
                _platform.Zeroed = ok => { zeroed = ok; done.Set(); };
                _platform.Autozero();
                done.Wait(TARE_TIMEOUT);
                _platform.Zeroed = null;
            }
            if (!zeroed)
                throw new AccuPowerException(Properties.Resources.ERROR_AUTOZERO_FAILED);

            // The offsets are taken off the raw channels before calibration, so the zero in force is 0.
            _platforms[0].CurrentZero = new SamplePoint();
            IsZeroed = true;
            return true;
        }

        /// <summary>
        /// Called on the platform's parser thread for each decoded sample; samples while paused are
        /// dropped.
        /// </summary>
        private void _OnSampleReceived(AccuPowerSamplePoint point)
        {
            if (IsPaused)
            {
                _platformActions.Pause();
                return;
            }
            _platformActions.HandleSamples(0, new SamplePoint[] { point });
        }
    }
}
