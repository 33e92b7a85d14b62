using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Platform;
using ELTENOR.Sample;
using ForceDeviceStandIn;
using LorreTra.LorreTraProvider;
using Prirarel.ForceDevice.Sdk;
using Xunit;
using ConnectionType = ELTENOR.Platform.ConnectionType;
using PowerState = ELTENOR.Platform.PowerState;
using PowerStatus = ELTENOR.Platform.PowerStatus;

namespace LorreTra.LorreTraProvider.Tests
{
    public class LorreTraProviderTests : IDisposable
    {
        /// <summary>
        /// Every provider built by CreateProvider is added here, so Dispose disposes each one after
        /// every test.
        /// </summary>
        private readonly List<LorreTraPlatformProvider> _open = new List<LorreTraPlatformProvider>();

        /// <summary>
        /// Disposed as the program disposes its providers: the provider's finalizer would otherwise
        /// stop sampling on the finalizer thread, which never completes while the test host unloads.
        /// </summary>
        public void Dispose() => _open.ForEach(p => p.Dispose());

        /// <summary>
        /// Finds one stand-in plate on USB, whatever connection types are asked for.
        /// </summary>
        private class StandInDeviceService : IForceDeviceService
        {
            /// <summary>
            /// Exposed so tests can set the plate's Signal before taring or sampling.
            /// </summary>
            public StandInForceDevice StandIn { get; } = new StandInForceDevice();
            public bool InitialiseOnConnect { get; set; }
            /// <summary>
            /// The event accessors discard subscribers, so the provider can learn of the plate only
            /// through FindConnectedDevicesAsync.
            /// </summary>
            public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered { add { } remove { } }
            public event EventHandler<DeviceConnectedEventArgs> DeviceConnected { add { } remove { } }
            public event EventHandler<BootDeviceConnectedEventArgs> BootDeviceConnected { add { } remove { } }
            public async Task<List<IForceDevice>> FindConnectedDevicesAsync(params string[] connectionTypes) => new List<IForceDevice> { await CreateDeviceAsync(StandIn) };
            public Task<IForceDevice> CreateDeviceAsync(IDeviceIO device) => new ForceDeviceService().CreateDeviceAsync(device);
            /// <summary>
            /// The remaining members throw NotSupportedException, so a test fails loudly if the
            /// provider starts relying on them.
            /// </summary>
            public Task<List<IForceDevice>> FindConnectedDevicesAsync(string[] connectionTypes, DeviceType[] deviceTypes, int findTimeout, CancellationToken cancelToken = default(CancellationToken)) => throw new NotSupportedException();
            public Task<List<IBootDevice>> FindConnectedBootDevicesAsync(params string[] connectionTypes) => throw new NotSupportedException();
            public Task<IForceDevice> ConnectDeviceAsync(string connectionType, string deviceId, bool retryOnFailure) => throw new NotSupportedException();
            public Task<IBootDevice> ConnectBootDeviceAsync(string connectionType, string deviceId, bool retryOnFailure) => throw new NotSupportedException();
        }

        private (LorreTraPlatformProvider, StandInDeviceService) CreateProvider(string config = "")
        {
            var service = new StandInDeviceService();
            var provider = new LorreTraPlatformProvider(service);
            _open.Add(provider);
            // Registration is asserted here, so a config the provider rejects fails the test at
            // this point rather than in a later step.
            Assert.True(provider.RegisterProvider(config));
            return (provider, service);
        }

        [Fact]
        public async Task Initialize_FindsThePlateAndMapsItsPowerStatus()
        {
            var (provider, _) = CreateProvider();

            Assert.True(await provider.InitializeAsync());

            var platform = provider.Platforms.Single();
            Assert.Equal(RecordingType.Single, platform.PlatformType);
            Assert.Equal(ConnectionType.USB, platform.ConnectionType);
            Assert.True(platform.PlatformOutput.HasFlag(RecordingOutput.ForceZ | RecordingOutput.ForceComponents));
            // The stand-in reports a good battery, charging from USB (not a switching charger).
            Assert.Equal(PowerState.OK, platform.PowerStatus.PowerState);
            Assert.Equal(PowerBatteryLevel.Ok, platform.PowerStatus.RecommendedPowerStatus.BatteryLevel);
            Assert.Equal(PowerChargerState.Present, platform.PowerStatus.RecommendedPowerStatus.ChargerState);
        }

        [Fact]
        public async Task Tare_ThenSampling_DeliversLoadAboveTheTare()
        {
            var (provider, service) = CreateProvider();
            await provider.InitializeAsync();
            // Every sample index n reads 100, and the tare is taken at this level.
            service.StandIn.Signal = n => 100;
            Assert.True(await provider.TareAsync());
            Assert.True(provider.IsZeroed);

            // Raised to 150 after the tare, so each channel sits 50 above the tared level.
            service.StandIn.Signal = n => 150;
            var samples = new List<SamplePoint>();
            var actions = new List<ISampleAction>();
            // Samples are locked because the handler may run on another thread while the loop
            // below reads Count.
            provider.SamplesReceived += (s, e) => { lock (samples) samples.AddRange(e.SamplePoints); };
            provider.SamplingAction += (s, e) => actions.Add(e.Action);
            // At 500 Hz the sample period is 1 / 500 = 0.002 s, which is the spacing asserted
            // below.
            Assert.True(await provider.StartSamplingAsync(500, RecordingOutput.ForceZ | RecordingOutput.ForceComponents));
            var timer = Stopwatch.StartNew();
            // Polls every 20 ms for at most 5 s. At 500 Hz, 100 samples take about 0.2 s.
            while (samples.Count < 100 && timer.ElapsedMilliseconds < 5000)
                await Task.Delay(20);
            Assert.True(await provider.StopSamplingAsync());

            Assert.True(samples.Count >= 100);
            // Four channels 50 N above the tare; a single plate shares its force between both sides.
            Assert.All(samples.Take(100), p => Assert.Equal(100, p.ForceLeft.Fz, 6));
            Assert.Same(samples[0].ForceLeft, samples[0].ForceRight);
            Assert.NotNull(samples[0].ComponentsLeft);
            // The first two samples are one period apart: 0.002 s, compared to six decimal places.
            Assert.Equal(0.002, samples[1].Time - samples[0].Time, 6);
            // The action list must open with a started action and end with a stopped action.
            Assert.IsType<SampleActionStarted>(actions.First());
            Assert.IsType<SampleActionStopped>(actions.Last());
        }

        [Fact]
        public async Task StatesAndFilters_AreEnforced()
        {
            var (provider, _) = CreateProvider();
            // Taring before InitializeAsync throws InvalidOperationException rather than
            // LorreTraException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => provider.TareAsync());

            await provider.InitializeAsync();
            // A tare that fails (here at a rate the plate lacks) leaves no tare running behind it.
            await Assert.ThrowsAsync<LorreTraException>(() => provider.TareAsync(123));
            // Sampling needs a tare at the same frequency first.
            await Assert.ThrowsAsync<LorreTraException>(() => provider.StartSamplingAsync(500, RecordingOutput.ForceZ));
            // The failed start must leave the provider not sampling.
            Assert.False(provider.IsSampling);

            // The stand-in is on USB, so a Bluetooth-only filter finds no platform.
            var (bleOnly, _) = CreateProvider("{ \"ConnectionFilter\": \"OnlyBLE\" }");
            // InitializeAsync returns false when filtering leaves no platform.
            Assert.False(await bleOnly.InitializeAsync());
            Assert.Equal(0, bleOnly.PlatformCount);
        }

        [Fact]
        public void PlatformPowerStatus_TakesTheWorstPlate()
        {
            // One plate is at 95 percent with its charger present. The other is at 10 percent with
            // a low level and a charger fault.
            var plates = new List<PowerStatus>
            {
                new PowerStatus(95, 300, PowerBatteryLevel.Ok, PowerChargerState.Present),
                new PowerStatus(10, 20, PowerBatteryLevel.Log, PowerChargerState.Fault),
            };

            var status = plates.ToPlatformPowerStatus();

            // The charger fault makes the combined state Error, and the percentage and battery
            // level come from the 10 percent plate. The messages follow in a fixed order: the
            // fault, the low charge, then the spread between plates, which is 95 − 10 = 85, above
            // 80.
            Assert.Equal(PowerState.Error, status.PowerState);
            Assert.Equal(10, status.RecommendedPowerStatus.Percentage);
            Assert.Equal(PowerBatteryLevel.Log, status.RecommendedPowerStatus.BatteryLevel);
            Assert.Equal(new[] { "charger fault!", "battery charge is low!", "battery levels on connected plates varies by more than 80 percent..suggest battery charging!" }, status.PowerStateMessages);
        }

        [Fact]
        public void PlateInfo_IsFoundFromThePlatformName()
        {
            // The plate is identified from the full platform name string, and its image comes back
            // as a XAML document.
            var plate = new LorreTraPlateInfoService().GetPlateInfo("LorreTra;FDM1-240315-FW3R0-HW1R0,1234");

            Assert.Equal("FDMini", plate.Id);
            Assert.Equal(PlateInfoResourceType.Xaml, plate.ImageResourceType);
            Assert.StartsWith("<?xml", (string)plate.ImageResource);
            // A name that matches no known plate gives null rather than an exception.
            Assert.Null(new LorreTraPlateInfoService().GetPlateInfo("LorreTra;NORD-240315-FW3R0-HW1R0"));
        }
    }
}
