/*
 * Tests the Kistler platform provider against DataServer.Readings, a shared map of channel values
 * keyed by channel name. Config serializes a setup that combines two force plates into one dual
 * platform, and Read sets the Fz, Fz1 and Ax channels. The sampling test tares at one set of
 * readings, changes the readings, then collects samples from SamplesReceived until more than 150
 * arrive or five seconds pass.
 */
using System.Collections.Generic;
using System.Threading;
using DataServerLib;
using ELTENOR.Sample;
using Xunit;

namespace ELTENOR.KistlerProvider.Tests
{
    /// <summary>
    /// Runs on the DataServerLib stand-in, whose plates all read DataServer.Readings; one class, so
    /// the tests share the readings in turn.
    /// </summary>
    public class KistlerProviderTests
    {
        /// <summary>
        /// The left device always uses DAQ plate 1; the right device takes the number given, and 3
        /// makes Initialize fail on this board.
        /// </summary>
        static string Config(int rightDaqPlateNo)
        {
            var config = new KistlerConfig { BoardType = KistlerBoardType.brdKistler5691A1 };
            config.AddForcePlate().SerialNumber = "S1";
            config.AddForcePlate().SerialNumber = "S2";
            config.Platforms.Add(new KistlerPlatformConfig("Jump", new KistlerDeviceConfig { ForcePlateIdx = 0, DAQPlateNo = 1 },
                                                           new KistlerDeviceConfig { ForcePlateIdx = 1, DAQPlateNo = rightDaqPlateNo }));
            return config.Serialize();
        }

        static void Read(float fz, float fz1, float ax)
        {
            DataServer.Readings["Fz"] = fz;
            DataServer.Readings["Fz1"] = fz1;
            DataServer.Readings["Ax"] = ax;
        }

        [Fact]
        public void Config_CopyForEditingKeepsThePlatforms()
        {
            var copy = KistlerConfig.Deserialize(Config(2)).DeepCopy();
            Assert.Equal("Jump", Assert.Single(copy.Platforms).Name);
        }

        [Fact]
        public void Provider_TaresThenSamplesForcesComponentsAndCop()
        {
            Read(20, 5, 0);
            using (var provider = new KistlerPlatformProvider())
            {
                Assert.True(provider.RegisterProvider(Config(2)));
                Assert.True(provider.Initialize());
                var platform = Assert.Single(provider.Platforms);
                Assert.Equal(RecordingType.Dual, platform.PlatformType);
                Assert.Equal("S1-S2", platform.SerialNumber);

                Assert.True(provider.Tare());
                // Taring keeps the current readings as the zero, so Fz 20 shows up as the right
                // zero.
                Assert.Equal(20, platform.CurrentZero.ForceRight.Fz, 3);

                // After the tare, Fz gives 820 − 20 = 800 and Fz1 gives 205 − 5 = 200, while Ax
                // −100 is expected back as COPx 100.
                Read(820, 205, -100);
                var samples = new List<SamplePoint>();
                // The event can be raised on another thread, so every access to the list takes the
                // lock.
                provider.SamplesReceived += (s, e) => { lock (samples) samples.AddRange(e.SamplePoints); };
                Assert.True(provider.StartSampling(1000, RecordingOutputs.All));
                SpinWait.SpinUntil(() => { lock (samples) return samples.Count > 150; }, 5000);
                Assert.True(provider.StopSampling());

                lock (samples)
                {
                    Assert.True(samples.Count > 100);
                    Assert.All(samples, s => Assert.Equal(800, s.ForceLeft.Fz, 3));
                    Assert.Equal(200, samples[0].ComponentsRight.Fz1, 3);
                    Assert.Equal(100, samples[0].ForceLeft.COPx, 3);
                    Assert.Equal(800, samples[0].CustomLeft.Values[0], 3);
                    // At 1000 Hz, consecutive samples are 1 ms apart.
                    Assert.Equal(0.001, samples[1].Time - samples[0].Time, 6);
                }
            }
        }

        [Fact]
        public void Initialize_WithAChannelBeyondTheBoard_LeavesTheProviderNotPresent()
        {
            using (var provider = new KistlerPlatformProvider())
            {
                Assert.True(provider.RegisterProvider(Config(3)));
                Assert.False(provider.Initialize());
                Assert.Equal("not present", provider.ProviderInfo);
            }
        }
    }
}
