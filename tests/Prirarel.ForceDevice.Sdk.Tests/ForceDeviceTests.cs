/*
 * Tests an IForceDevice created by ForceDeviceService over a StandInForceDevice, covering initial
 * device info, version round-tripping, power status, sample decoding, tare, bad replies and the
 * glitch filter. ConnectAsync returns both ends. Tests set Signal, CorruptReplies, Silent or
 * ReadTimeout on the StandInForceDevice and assert through the device. MeasureAsync subscribes to
 * SamplesReceived and starts measuring, then runs an optional action while samples flow. It polls
 * until enough samples arrive or 5 seconds pass, stops the device and returns a copy of what was
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using ForceDeviceStandIn;
using Prirarel.ForceDevice.Core;
using Prirarel.ForceDevice.Sdk;
using Prirarel.ForceDevice.Sdk.Exceptions;
using Xunit;

namespace Prirarel.ForceDevice.Sdk.Tests
{
    public class ForceDeviceTests
    {
        /// <summary>
        /// At 1000 samples per second each sample is 1 ms apart, which the time check relies on.
        /// </summary>
        private static readonly MeasureMode Mode1000Hz = new MeasureMode { SampleRate = 1000, SequenceCounter = SequenceCounter.ThirtyTwoBit };

        private static async Task<(StandInForceDevice, IForceDevice)> ConnectAsync()
        {
            var standIn = new StandInForceDevice();
            var device = await new ForceDeviceService().CreateDeviceAsync(standIn);
            return (standIn, device);
        }

        private static async Task<List<DeviceSample>> MeasureAsync(IForceDevice device, int count, Func<Task> whileMeasuring = null)
        {
            var samples = new List<DeviceSample>();
            // The handler is attached before measuring starts so that no early samples are missed,
            // and the lock guards the list against the thread raising the event.
            device.SamplesReceived += (s, e) => { lock (samples) samples.AddRange(e.Samples); };
            await device.StartMeasuringExtAsync(Mode1000Hz);
            if (whileMeasuring != null)
                await whileMeasuring();
            var timer = Stopwatch.StartNew();
            // The 5-second cap ends the wait even if fewer samples arrive, and callers then assert
            // the count themselves.
            while (samples.Count < count && timer.ElapsedMilliseconds < 5000)
                await Task.Delay(20);
            await device.StopMeasuringAsync();
            // The copy is taken under the lock, so events after the stop cannot change the
            // returned list.
            lock (samples) return samples.ToList();
        }

        [Fact]
        public async Task CreateDevice_InitialisesFromTheDevice()
        {
            var (_, device) = await ConnectAsync();

            Assert.True(device.IsInitialised);
            Assert.Equal(DeviceType.LorreTra, device.DeviceInfo.DeviceType);
            Assert.Equal("1234", device.DeviceInfo.SerialNumber);
            Assert.Equal(0x0123456789ABCDEFUL, device.DeviceInfo.UniqueId);
            Assert.Equal(PlateType.FDMax, device.DeviceInfo.PlatformTable.Single().PlateType);
            Assert.StartsWith("LorreTra Max", device.DeviceInfo.DeviceName);
        }

        [Fact]
        public void VersionNumber_ParsesWhatItWrites()
        {
            // Versions with a two-digit minor and a two-digit major number must both survive
            // ToString followed by Parse.
            foreach (var version in new[] { new VersionNumber("FW", 1, 12), new VersionNumber("FW", 12, 3) })
                Assert.Equal(version, VersionNumber.Parse(version.ToString()));
        }

        [Fact]
        public async Task VersionAndPowerStatus()
        {
            var (_, device) = await ConnectAsync();

            Assert.Equal(StandInForceDevice.VersionString, await device.GetVersionAsync());
            var power = await device.GetPowerStatusAsync();
            Assert.Equal(400, power.BatteryVoltage);
            Assert.Equal(BatteryState.Good, power.BatteryState);
            Assert.Equal(ChargeSource.USB, power.ChargeSource);
            // The plate's discharge curve, not the device's own percentage, gives the level.
            Assert.Equal(DischargeCurveDatabase.FindPlateDischargeCurve(device.DeviceInfo.PlatformTable[0]).FindBatteryLevel(400).Percentage, power.BatteryLevel.Percentage);
        }

        [Fact]
        public async Task Measuring_DecodesSamplesUntilStopped()
        {
            var (standIn, device) = await ConnectAsync();
            // Signal maps sample index n to force, so the values cycle 100 to 109 and each
            // sample's force can be checked against its counter.
            standIn.Signal = n => 100 + n % 10;

            var samples = await MeasureAsync(device, 200);

            Assert.False(device.IsMeasuring);
            Assert.False(standIn.IsMeasuring);
            Assert.True(samples.Count >= 200);
            // Counters starting at 0 and rising by one show that no sample was lost, repeated or
            // reordered.
            Assert.Equal(Enumerable.Range(0, samples.Count).Select(i => (uint)i), samples.Select(s => s.Counter));
            // All four channels must carry the same value; for example, counter 23 gives 103 on
            // each.
            Assert.All(samples, s => Assert.Equal(Enumerable.Repeat(100.0 + s.Counter % 10, 4), s.Force));
            // Sample 50 at 1000 Hz lies at 50 / 1000 = 0.05 s, compared to 6 decimal places.
            Assert.Equal(0.05, samples[50].Time, 6);
        }

        [Fact]
        public async Task Tare_ZeroesTheLoadWhileMeasuring()
        {
            var (standIn, device) = await ConnectAsync();
            standIn.Signal = n => 700;

            var samples = await MeasureAsync(device, 300, async () =>
            {
                // The delay lets untared samples arrive first, so the first sample still reads
                // 700.
                await Task.Delay(50);
                await device.ZeroCalAsync();
            });

            Assert.Equal(700, samples.First().Force[0]);
            // Only the last 50 samples are checked, leaving out the ones around the tare, and each
            // must read zero on all four channels.
            Assert.All(samples.Skip(samples.Count - 50), s => Assert.Equal(new double[4], s.Force));
        }

        [Fact]
        public async Task BadOrMissingReply_RaisesTheSdksException()
        {
            var (standIn, device) = await ConnectAsync();

            standIn.CorruptReplies = true;
            var bad = await Assert.ThrowsAsync<DevicePacketException>(() => device.GetVersionAsync());
            Assert.Contains("checksum", bad.Message);

            standIn.CorruptReplies = false;
            // CorruptReplies is cleared first so that silence is the only fault, and the 200 ms
            // ReadTimeout makes the missing reply fail quickly as a ReadTimeoutException.
            standIn.Silent = true;
            standIn.ReadTimeout = 200;
            await Assert.ThrowsAsync<ReadTimeoutException>(() => device.GetVersionAsync());
        }

        [Fact]
        public async Task GlitchFilter_RemovesFlippedBitsFromTheStream()
        {
            var (standIn, device) = await ConnectAsync();
            // 100 N is raw 400; every 50th sample has raw bit 10 flipped (356 N).
            standIn.Signal = n => n % 50 == 25 ? ((400 ^ 0x400) * StandInForceDevice.ForceScale) : 100;
            var filtered = new List<DeviceSample>();
            // The filter service reads from the device and raises its own SamplesReceived on
            // filters.Filter, and the using block disposes it after measuring ends.
            using (var filters = new DeviceSampleFilterService(new GlitchFilterFactory()) { ForceDevice = device })
            {
                filters.Filter.SamplesReceived += (s, e) => { lock (filtered) filtered.AddRange(e.Samples); };
                await MeasureAsync(device, 200);
            }

            Assert.True(filtered.Count >= 200);
            // Every filtered sample reads 100 on all channels, so the flipped samples at n % 50 ==
            // 25 were corrected rather than passed through.
            Assert.All(filtered, s => Assert.Equal(Enumerable.Repeat(100.0, 4), s.Force));
            // At least one filtered sample must be a DeviceSampleExt that carries a Start marker.
            Assert.Contains(filtered, s => s is DeviceSampleExt ext && ext.SampleMarkers.Any(m => m.Region == SampleMarkerRegion.Start));
        }
    }
}
