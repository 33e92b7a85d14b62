using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using ELTENOR.Platform;
using ELTENOR.Sample;
using Xunit;

namespace ELTENOR.AccuPowerProvider.Tests
{
    /// <summary>
    /// The platform talks to its device over a serial port, which Mono cannot open on a
    /// pseudo-terminal (it sets the modem lines), so sampling and taring are not run here; the
    /// calibration file and the provider's handling of a missing device are.
    /// </summary>
    public class AccuPowerProviderTests
    {
        static string CalibrationFile(int lastRowValues)
        {
            var rows = new[] { "SN:1234", "MN:AP", "DATE:2020", "LENGTH:600", "WIDTH:400", "XOFFSET:0", "YOFFSET:0", "ZOFFSET:0" }
                .Concat(Enumerable.Range(1, 6).Select(r => $"COEFFROW{r}:" + string.Join(",", Enumerable.Repeat("0.5", r == 6 ? lastRowValues : 12))));
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, rows);
            return path;
        }

        [Fact]
        public void CalibrationFile_NeedsTwelveCoefficientsInEachOfItsSixRows()
        {
            Assert.True(AccuPowerPlatform.TestCalibrationFile(CalibrationFile(12)));
            Assert.False(AccuPowerPlatform.TestCalibrationFile(CalibrationFile(11)));
        }

        [Fact]
        public void Initialize_WithoutTheDevice_ReportsTheProviderNotPresent()
        {
            using (var provider = new AccuPowerPlatformProvider())
            {
                Assert.True(provider.RegisterProvider("{\"PortName\":\"/dev/no-accupower\",\"CalibrationFilePath\":\"" + CalibrationFile(12).Replace("\\", "/") + "\"}"));
                Assert.False(provider.Initialize());
                Assert.Equal("AccuPower not present.", provider.ProviderInfo);
                Assert.Equal(0, provider.PlatformCount);
            }
        }

        /// <summary>
        /// Mono never raises SerialPort.DataReceived, so no reply reaches the platform here: the
        /// provider is given the platform and state that a connected Initialize leaves.
        /// </summary>
        static AccuPowerPlatformProvider Connected(AccuPowerPlatform platform)
        {
            var provider = new AccuPowerPlatformProvider();
            typeof(AccuPowerPlatformProvider).GetField("_platform", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(provider, platform);
            typeof(PlatformProviderBase).GetProperty(nameof(provider.IsInitialized)).SetValue(provider, true);
            return provider;
        }

        [Fact]
        public void StartSampling_AtARateThePlatformLacks_ThrowsThePlatformsError()
        {
            var ex = Assert.Throws<AccuPowerException>(() => Connected(new AccuPowerPlatform()).StartSampling(300, RecordingOutput.ForceZ));
            Assert.Equal("Unsupported sampling frequency - 300Hz", ex.Message);
        }

        [Fact]
        public void Release_ClosesThePortSoTheProviderMustBeInitialisedAgain()
        {
            var platform = new AccuPowerPlatform();
            typeof(AccuPowerPlatform).GetField("_platformComPort", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(platform, new SerialPort("/dev/no-accupower"));
            var provider = Connected(platform);
            provider.Release();
            Assert.False(platform.CloseComPort());
            Assert.False(provider.IsInitialized);
        }
    }
}
