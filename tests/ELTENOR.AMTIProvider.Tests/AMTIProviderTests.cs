/*
 * Drives the AMTI force-plate provider against a native driver whose device count and load the
 * tests set through two exported stub calls. One test registers and initialises the provider,
 * tares it at zero load, then samples at 1000 Hz under a fixed load. It collects samples from the
 * SamplesReceived event until more than 150 arrive or five seconds pass, then checks forces,
 * centre of pressure, moments and the time step. The other test sets no devices and checks that
 * Initialize fails with a not-present message. Each test sets the device count first, so neither
 * relies on what the other left behind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ELTENOR.Sample;
using Xunit;

namespace ELTENOR.AMTIProvider.Tests
{
    /// <summary>
    /// Runs on the AMTIUSBDevice.dll stand-in (stubs/AMTIUSBDevice); one class, so the tests share
    /// the driver in turn.
    /// </summary>
    public class AMTIProviderTests
    {
        [DllImport("AMTIUSBDevice.dll")]
        static extern void amtiStubSetLoad(float fx, float fy, float fz, float mx, float my, float mz);

        [DllImport("AMTIUSBDevice.dll")]
        static extern void amtiStubSetDeviceCount(int count);

        [Fact]
        public void Provider_TaresThenSamplesForcesCopAndMoments()
        {
            // Two devices make one Dual platform whose serial number joins both serials.
            amtiStubSetDeviceCount(2);
            amtiStubSetLoad(0, 0, 0, 0, 0, 0);
            using (var provider = new AMTIPlatformProvider())
            {
                Assert.True(provider.RegisterProvider(null));
                Assert.True(provider.Initialize());
                var platform = provider.Platforms.Single();
                Assert.Equal(RecordingType.Dual, platform.PlatformType);
                Assert.Equal("P1001-P1002", platform.SerialNumber);
                Assert.Equal(300, platform.Plates[0].OuterY.Upper, 1);

                Assert.True(provider.Tare());
                Assert.Equal(0.25, platform.CurrentZero.ForceLeft.Fz, 3);

                // The load is set only after Tare, so the zero was taken with no load on the
                // plates.
                amtiStubSetLoad(10, 0, 800, 0, -80, 2);
                var samples = new List<SamplePoint>();
                // The handler may run on another thread, so the list is locked both here and
                // wherever the test reads it.
                provider.SamplesReceived += (s, e) => { lock (samples) samples.AddRange(e.SamplePoints); };
                Assert.True(provider.StartSampling(1000, RecordingOutputs.All));
                // If 150 samples have not arrived after five seconds, SpinUntil just returns and
                // the count check below decides the outcome.
                SpinWait.SpinUntil(() => { lock (samples) return samples.Count > 150; }, 5000);
                Assert.True(provider.StopSampling());
                // Gives any delivery already under way time to finish before the list is read.
                Thread.Sleep(100);

                lock (samples)
                {
                    Assert.True(samples.Count > 100);
                    Assert.All(samples, s => Assert.Equal(800, s.ForceRight.Fz, 2));
                    Assert.Equal(10, samples[0].ForceLeft.Fx, 3);
                    Assert.Equal(100, samples[0].ForceLeft.COPx, 2);
                    Assert.Equal(2, samples[0].CustomLeft.Values[2], 3);
                    // At 1000 Hz, consecutive samples are 1/1000 = 0.001 s apart.
                    Assert.Equal(0.001, samples[1].Time - samples[0].Time, 6);
                }
            }
        }

        [Fact]
        public void Initialize_WithoutDevices_ReportsTheProviderNotPresent()
        {
            amtiStubSetDeviceCount(0);
            using (var provider = new AMTIPlatformProvider())
            {
                Assert.True(provider.RegisterProvider(null));
                // With zero devices, Initialize fails rather than succeeding with an empty
                // platform list.
                Assert.False(provider.Initialize());
                Assert.Equal("AMTI FP is not present", provider.ProviderInfo);
            }
        }
    }
}
