/*
 * Checks XPV7 frame decoding, then device discovery, sampling, taring, force conversion and
 * two-point calibration on one four-cell sensor whose readings Load sets. A frame holds eight
 * ushort values: four cell readings, two zeros, their sum and a final zero, which is the shape
 * Load writes. The device tests share the sensor through static FTDI values, so each sets its load
 * before use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Sample;
using LorreTra.DorriNor.XPV7;
using Xunit;

namespace LorreTra.IxtaLinProvider.Tests
{
    public class XPV7UtilsTests
    {
        [Fact]
        public void DecodeFrame_ReadsEightHexValuesOrDropsTheFrame()
        {
            // Tokens are "&H" hex numbers; the trailing carriage return does not stop decoding.
            var values = XPV7Utils.DecodeFrame("&H1B58,&H0001,&H00FF,&HFFFF,&H0,&H0,&H6D60,&H0\r");
            Assert.Equal(new ushort[] { 7000, 1, 255, 65535, 0, 0, 28000, 0 }, values);

            Assert.Null(XPV7Utils.DecodeFrame("&H1,&H2,&H3,&H4,&H5,&H6,&H7"));          // too few values
            Assert.Null(XPV7Utils.DecodeFrame("&H1,&H2,&H3,&H4,&H5,&H6,&H7,0x8"));      // not a hex token
            Assert.Null(XPV7Utils.DecodeFrame("&H1,&H2,&H3,&H4,&H5,&H6,&H7,&H10000"));  // overflows ushort
        }
    }

    /// <summary>
    /// Runs on the FTD2XX_NET stand-in, which stands for one XPV7 sensor (1000 Hz) whose four load
    /// cells read what <see cref="Load"/> sets; one class, so the tests share the sensor in turn.
    /// </summary>
    public class IxtaLinDeviceTests
    {
        static void Load(params ushort[] cells)
        {
            // The sum slot is rebuilt from whatever cells are set, so every frame keeps the
            // eight-value shape.
            FTD2XX_NET.FTDI.SensorValues = cells.Concat(new ushort[] { 0, 0, (ushort)cells.Sum(c => c), 0 }).ToArray();
        }

        /// <summary>
        /// Registers with a null config and initialises, asserting each step, so a test starts with
        /// the platform list filled.
        /// </summary>
        static IxtaLinPlatformProvider InitialisedProvider()
        {
            var provider = new IxtaLinPlatformProvider();
            Assert.True(provider.RegisterProvider(null));
            Assert.True(provider.Initialize());
            return provider;
        }

        [Fact]
        public void Device_IsFoundInitialisedSampledAndStopped()
        {
            Load(7000, 7100, 7200, 7300);
            Assert.True(XPV7Device.CheckForDrivers());
            var device = XPV7Device.FindDevices().Single();
            // The one device found has id XPV7-00001 and samples at 1000 Hz.
            Assert.Equal("XPV7-00001", device.DeviceId);
            Assert.Equal(1000, device.Settings.SampleFrequency);

            device.StartSampling();
            var samples = new List<ushort[]>();
            // Polls every 20 ms for up to 250 rounds, about five seconds, until more than 50
            // samples arrive; PopSamples may return null when nothing is waiting.
            for (int i = 0; i < 250 && samples.Count <= 50; i++)
            {
                Thread.Sleep(20);
                samples.AddRange(device.PopSamples() ?? new List<ushort[]>());
            }
            device.StopSampling();

            Assert.False(device.IsSampling);
            Assert.True(samples.Count > 50);
            // Every sample is the whole eight-value frame as set.
            Assert.All(samples, s => Assert.Equal(FTD2XX_NET.FTDI.SensorValues, s));
        }

        [Fact]
        public void Provider_TaresSamplesCalibratedForceAndRejectsUnevenTare()
        {
            Load(7000, 7000, 7000, 7000);
            var provider = InitialisedProvider();
            Assert.Equal("XPV7-00001", provider.Platforms.Single().Name);
            // Tare at an even 7000 per cell sets the zero.
            Assert.True(provider.Tare());
            Assert.True(provider.IsZeroed);

            var points = new List<SamplePoint>();
            provider.SamplesReceived += (s, e) => { lock (points) points.AddRange(e.SamplePoints); };
            Load(8000, 8000, 8000, 8000);
            Assert.True(provider.StartSampling(1000, RecordingOutput.ForceZ));
            // Waits up to about five seconds for at least 50 points.
            for (int i = 0; i < 250 && points.Count < 50; i++)
                Thread.Sleep(20);
            Assert.True(provider.StopSampling());

            // 4000 counts over the zero at the default slope of 0.063224 N a count
            Assert.NotEmpty(points);
            // 4000 × 0.063224 = 252.896, which rounds to 252.90 at two decimals; left and right Fz
            // are summed.
            Assert.All(points, p => Assert.Equal(252.9, p.ForceLeft.Fz + p.ForceRight.Fz, 2));

            Load(7000, 7000, 7000, 10000);
            // One cell 3000 counts above the rest makes Tare throw rather than return false, and
            // the earlier zero is cleared.
            Assert.Throws<IxtaLinException>(() => provider.Tare());
            Assert.False(provider.IsZeroed);
        }

        [Fact]
        public async Task Calibrate_SlopeAndInterceptFromTwoMasses()
        {
            var provider = InitialisedProvider();
            // Calibration writes its slope and intercept into this config.
            var config = new IxtaLinPlatformConfig("XPV7-00001");
            var calibrate = new IxtaLinCalibrateViewModel(provider, config);

            // 20 kg and then 80 kg at 0.05 N a count over a zero of 28000 counts
            calibrate.LowerMass = 20;
            // The four cells sum to 31924 counts, 3924 over the zero, or 196.2 N at 0.05 N a
            // count; with only the lower point known, MeasureAsync returns false.
            Load(7981, 7981, 7981, 7981);
            Assert.False(await calibrate.MeasureAsync());

            calibrate.UpperMass = 60;
            // Measuring a new upper mass at the unchanged load throws a calibration exception.
            await Assert.ThrowsAsync<IxtaLinCalibrationException>(() => calibrate.MeasureAsync());

            calibrate.UpperMass = 80;
            // The cells now sum to 43692 counts, 15692 over the zero.
            Load(10923, 10923, 10923, 10923);
            Assert.True(await calibrate.MeasureAsync());
            // The two points give a slope of 0.05 to four decimals and an intercept within ten
            // counts of 28000.
            Assert.Equal(0.05, config.Slope, 4);
            Assert.InRange(config.Intercept, 27990, 28010);
        }
    }
}
