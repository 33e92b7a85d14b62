/*
 * Tests the static provider registry of Platform. It checks which plugins SetupProviders keeps for
 * given flags, how a provider's config is saved and read back, and how InitializeAll combines
 * providers into one platform that streams points and actions. The constructor points the local
 * data folder at a fresh temp folder, and Dispose empties the registry and deletes that folder.
 * Each test therefore starts with no providers and no saved config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DataServerLib;
using ELTENOR.AccuPowerProvider;
using ELTENOR.KistlerProvider;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using Xunit;

namespace ELTENOR.Measurement.Tests
{
    /// <summary>
    /// Platform's static provider registry; one class, so the tests use it in turn. The provider
    /// config folder is built with backslashes: run with MONO_IOMAP=all.
    /// </summary>
    public class PlatformTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance keeps the saved configs of one test out of the next.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "measurement-" + Guid.NewGuid().ToString("N"));

        public PlatformTests()
        {
            // The provider configs go to the local application data folder: a temp folder here.
            Directory.CreateDirectory(_dir);
            // On Unix, the local application data folder follows XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);
        }

        public void Dispose()
        {
            // The registry is static, so without this the next test would start with this test's
            // providers.
            Platform.DisposeProviders();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SetupProviders_KeepsAPluginOnlyWhenTheFlagsGrantIt_AndReadsBackItsSavedConfig()
        {
            // AccuPower: a provider without WPF types, which Mono can enumerate.
            var plugins = Directory.CreateDirectory(Path.Combine(_dir, "Plugins")).FullName;
            // The provider assembly is copied into the plugin folder so that SetupProviders loads
            // it from there.
            File.Copy(typeof(AccuPowerPlatformProvider).Assembly.Location, Path.Combine(plugins, "ELTENOR.AccuPowerProvider.dll"));

            // 0x01 alone keeps nothing; with Embedded added, the AccuPower plugin is kept.
            Platform.SetupProviders(plugins, 0x01);
            Assert.Empty(Platform.GetProviders());

            Platform.SetupProviders(plugins, (ushort)(ProviderFlag.Embedded | (ProviderFlag)0x01));
            var provider = Assert.IsType<AccuPowerPlatformProvider>(Assert.Single(Platform.GetProviders()));
            provider.SetProviderConfig(new AccuPowerConfig { PortName = "ttyS7" });
            // The config is written before DisposeProviders, and the next SetupProviders must read
            // "ttyS7" back from it.
            Platform.SaveProviderConfig();
            Platform.DisposeProviders();

            Platform.SetupProviders(plugins, (ushort)ProviderFlag.Embedded);
            Assert.Equal("ttyS7", ((AccuPowerConfig)Platform.GetProviders().Single().ProviderConfig).PortName);
        }

        [Fact]
        public void SetupProviders_KeepsTheLorreTraPluginOnlyWithItsFlag()
        {
            var plugins = Directory.CreateDirectory(Path.Combine(_dir, "Plugins")).FullName;
            File.Copy(typeof(LorreTra.LorreTraProvider.LorreTraPlatformProvider).Assembly.Location, Path.Combine(plugins, "LorreTra.LorreTraProvider.dll"));

            // Embedded, which keeps AccuPower above, does not keep this plugin; the flag value 16
            // does.
            Platform.SetupProviders(plugins, (ushort)ProviderFlag.Embedded);
            Assert.Empty(Platform.GetProviders());

            Platform.SetupProviders(plugins, 16);
            Assert.IsType<LorreTra.LorreTraProvider.LorreTraPlatformProvider>(Assert.Single(Platform.GetProviders()));
        }

        [Fact]
        public void InitializeAll_CombinesTheProviders_AndPassesTheirSamplesAndActionsOn()
        {
            // Kistler over its DataServer stand-in, whose plates all read DataServer.Readings.
            var config = new KistlerConfig { BoardType = KistlerBoardType.brdKistler5691A1 };
            // Two force plates are joined into one platform, whose serial number joins theirs with
            // a dash.
            config.AddForcePlate().SerialNumber = "S1";
            config.AddForcePlate().SerialNumber = "S2";
            config.Platforms.Add(new KistlerPlatformConfig("Jump", new KistlerDeviceConfig { ForcePlateIdx = 0, DAQPlateNo = 1 },
                                                           new KistlerDeviceConfig { ForcePlateIdx = 1, DAQPlateNo = 2 }));
            // Every channel reads 20 while zeroing, so 20 becomes the offset. After the reading
            // rises to 820, each left value is 820 - 20 = 800.
            DataServer.Readings["Fz"] = 20;
            var provider = new KistlerPlatformProvider();
            Assert.True(provider.RegisterProvider(config.Serialize()));
            Platform.AddProvider(provider);

            using (var platform = Platform.InitializeAll())
            {
                Assert.IsType<CombiPlatform>(platform);
                Assert.Same(platform, Platform.Instance);
                Assert.Equal("S1-S2", platform.Platforms.Single().SerialNumber);
                platform.SamplingFrequency = 1000;
                platform.ZeroPlatform();
                Assert.True(platform.IsZeroed);

                DataServer.Readings["Fz"] = 820;
                var points = new List<DataPoint>();
                var actions = new List<string>();
                // The lists are locked both where the events add to them and where the test reads
                // them.
                platform.PointsReceived += (s, e) => { lock (points) points.AddRange(e.DataPoints); };
                platform.SamplingAction += (s, e) => { lock (actions) actions.Add(e.PlatformIdx + e.Action.Name); };
                platform.StartRecording();
                Assert.True(platform.IsRecording);
                // SpinUntil gives up after 5 seconds without failing, so the count is checked
                // again below against a lower bound of 100.
                SpinWait.SpinUntil(() => { lock (points) return points.Count > 150; }, 5000);
                platform.StopRecording();
                Assert.False(platform.IsRecording);

                lock (points)
                {
                    Assert.True(points.Count > 100);
                    Assert.All(points, p => Assert.Equal(800, p.ZLeft, 3));
                    // At 1000 Hz, successive points are 0.001 s apart.
                    Assert.Equal(0.001, points[1].Time - points[0].Time, 6);
                }
                lock (actions)
                    Assert.Equal(new[] { "0Started", "0Stopped" }, actions);
            }
            // Disposing the combined platform restores a plain Platform as the instance.
            Assert.IsType<Platform>(Platform.Instance);
        }
    }
}
