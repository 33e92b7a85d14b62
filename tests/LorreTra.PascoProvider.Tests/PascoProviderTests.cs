/*
 * Checks the Pasco provider against the static PascoManager plates and cell loads: how it tares
 * and scales samples, and how it groups plates into platforms. Initialised sets both statics
 * before building a provider, so each setup replaces what the last test left. The static
 * constructor registers the provider's resources before any test runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ELTENOR.Library;
using ELTENOR.Sample;
using PascoManagedLibrary;
using Xunit;

namespace LorreTra.PascoProvider.Tests
{
    /// <summary>
    /// Runs on the PascoManagedLibrary stand-in; one class, so the tests share its static plates in
    /// turn.
    /// </summary>
    public class PascoProviderTests
    {
        static PascoProviderTests()
        {
            // Under Mono the scan of the provider's types for its Resources class stops at the WPF
            // window, so the class is named up front.
            StringUtils.RegisterAssembyResourcesNamespace(typeof(PascoPlatformProvider).Assembly, "LorreTra.PascoProvider.Properties.Resources");
        }

        /// <summary>
        /// Each plate has product id 2; plates with the same sensor id pair up.
        /// </summary>
        static PascoManagedLibrary.PascoPlatform Plate(string sensorId) => new PascoManagedLibrary.PascoPlatform { ProductId = 2, SensorId = sensorId };

        static PascoPlatformProvider Initialised(string config, params PascoManagedLibrary.PascoPlatform[] plates)
        {
            PascoManager.Plates = plates.ToList();
            PascoManager.CellLoads = new double[] { 100, 100, 100, 100 };
            var provider = new PascoPlatformProvider();
            Assert.True(provider.RegisterProvider(config));
            Assert.True(provider.Initialize());
            return provider;
        }

        [Fact]
        public void Provider_TaresThenSamplesTheLoadAboveTheZero()
        {
            using (var provider = Initialised(null, Plate("A"), Plate("A")))
            {
                Assert.Equal("Pasco-1", provider.Platforms.Single().Name);
                Assert.True(provider.Tare());
                Assert.True(provider.IsZeroed);
                // The left plate's zero is its four cells summed, 4 × 100 = 400.
                Assert.Equal(400, provider.Platforms[0].CurrentZero.ForceLeft.Fz, 6);

                // Raising each cell to 150 puts 50 per cell and 200 per plate above the zero.
                PascoManager.CellLoads = new double[] { 150, 150, 150, 150 };
                var samples = new List<SamplePoint>();
                provider.SamplesReceived += (s, e) => { lock (samples) samples.AddRange(e.SamplePoints); };
                Assert.True(provider.StartSampling(1000, RecordingOutputs.All));
                // Waits up to five seconds for more than 150 samples; the sleep after StopSampling
                // gives any last event time to arrive before the checks.
                SpinWait.SpinUntil(() => { lock (samples) return samples.Count > 150; }, 5000);
                Assert.True(provider.StopSampling());
                Thread.Sleep(50);

                lock (samples)
                {
                    Assert.True(samples.Count > 100);
                    Assert.All(samples, s => Assert.Equal(200, s.ForceLeft.Fz, 6));
                    Assert.All(samples, s => Assert.Equal(200, s.ForceRight.Fz, 6));
                    Assert.Equal(50, samples[0].ComponentsLeft.Fz1, 6);
                    // Fz1 is one cell's 50 above its zero, and at 1000 Hz consecutive samples are
                    // 0.001 s apart.
                    Assert.Equal(0.001, samples[1].Time - samples[0].Time, 6);
                }
            }
        }

        [Fact]
        public void Platforms_PairPlatesBySensorThenUseTheSinglesInConfiguredGroups()
        {
            // A pair and a single plate: a dual platform and a single one, or one dual platform with
            // an auxiliary plate.
            using (var provider = Initialised(null, Plate("A"), Plate("A"), Plate("B")))
            {
                // With no config the A pair becomes a dual platform and the lone B plate a single
                // one; the serial number joins the plate indexes, giving 0-1.
                Assert.Equal(new[] { RecordingType.Dual, RecordingType.Single }, provider.Platforms.Select(p => p.PlatformType).ToArray());
                Assert.Equal(new[] { 2, 1 }, provider.Platforms.Select(p => p.PlateCount).ToArray());
                Assert.Equal("0-1", provider.Platforms[0].SerialNumber);
            }
            // TargetPlatformType, given as the integer value of Dual | AuxSingle, makes one
            // platform of all three plates, with serial number 0-1-2.
            using (var provider = Initialised("{\"TargetPlatformType\":" + (int)(RecordingType.Dual | RecordingType.AuxSingle) + "}", Plate("A"), Plate("A"), Plate("B")))
            {
                Assert.Equal(RecordingType.Dual | RecordingType.AuxSingle, provider.Platforms.Single().PlatformType);
                Assert.Equal("0-1-2", provider.Platforms[0].SerialNumber);
            }
        }
    }
}
