/*
 * Drives a device bootloader through an IDeviceIO link. Commands go out as ASCII text ending in a
 * carriage return, one byte at a time, and each response is read a line at a time up to a newline.
 * Sending a command opens the link if needed and flushes pending input first, so callers never
 * open it themselves. InitialiseAsync and RestartDevice close the link when they finish. Each step
 * reports to the optional device monitor, and exceptions pass through a filter that logs them to
 * the monitor without catching them. Firmware upload is handed to an XModem CRC transfer on the
 * same link.
 */
using Nito.AsyncEx;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    public class BootDevice : IBootDevice
    {
        private bool isDisposed;
        private readonly IDeviceIO deviceIO;
        /// <summary>
        /// Optional; may be null, which is why every monitor call is null-conditional.
        /// </summary>
        private readonly IDeviceMonitor deviceMonitor;

        private readonly ILogger logger = Log.ForContext<BootDevice>();

        /// <summary>
        /// Replaced by InitialiseAsync with the parsed CHIPID response. Until then it holds a
        /// default instance.
        /// </summary>
        public BootDeviceInfo DeviceInfo { get; private set; } = new BootDeviceInfo();

        // Platform specific properties for this device.
        public IDeviceProperties DeviceProperties => deviceIO.DeviceProperties;
        /// <summary>
        /// Written raw by StartBootMode, not through the text command path. Its byte at index 2 is
        /// cast to DeviceCommand only to label the monitor entry.
        /// </summary>
        private static readonly byte[] START_BOOT_MODE_COMMAND = { (byte)0x02, (byte)0x02, (byte)0x21, (byte)0x00, (byte)0x00, (byte)0x03 };

        public BootDevice(IDeviceIO deviceIO, IDeviceMonitor deviceMonitor = null)
        {
            this.deviceIO = deviceIO ?? throw new ArgumentNullException(nameof(deviceIO));
            this.deviceMonitor = deviceMonitor;
        }
        /// <summary>
        /// The finalizer also disposes deviceIO, because Dispose ignores the disposing flag.
        /// </summary>
        ~BootDevice() => Dispose(false);

        #region IMonitoredDevice Implementation

        public void Dispose() => Dispose(true);
        public async Task Close() => await CloseAsync();
        /// <summary>
        /// Sends an empty line to resync, queries the chip id, then always closes the link in the
        /// finally block, even when parsing or the query fails.
        /// </summary>
        public async Task InitialiseAsync()
        {
            try
            {
                await CleanAndFlushAsync();
                // BootDeviceInfo.Parse receives the third response line after CHIPID.
                DeviceInfo = BootDeviceInfo.Parse(await GetChipIdAsync().ConfigureAwait(false));

                logger.Information("Initialised boot device {HardwareType} {BootloaderVersion} {ChipId}", DeviceInfo.DeviceType,
                    DeviceInfo.BootloaderVersion, DeviceInfo.ChipId.ToString("x"));
                deviceMonitor?.MonitorInit(DeviceInfo.ChipId, DeviceInfo.ChipIdString);
            }
            catch (Exception ex) when (MonitorException(ex)) { throw; } finally
            {
                await CloseAsync();
            }
        }

        /// <summary>
        /// Reads three lines after the command and returns only the third. This assumes the first
        /// two are output such as the echo that precedes the id.
        /// </summary>
        public async Task<string> GetChipIdAsync()
        {
            await SendCommandAsync("CHIPID");

            //discard the first two lines
            await ReadResponseAsync();
            await ReadResponseAsync();

            return await ReadResponseAsync();
        }

        /// <summary>
        /// Expects two lines: an echo, then a "CRC:" line that ParseCRCResponse turns into the
        /// checksum.
        /// </summary>
        public async Task<uint> GetAppChecksumAsync()
        {
            try
            {
                await SendCommandAsync("VERIFYAPP");

                //discard the first line echo "verifyapp"
                await ReadResponseAsync();

                //parse old bootloader V2 CRC output
                string crcResponse = await ReadResponseAsync();
                return ParseCRCResponse(crcResponse);
            }
            catch (Exception ex) when (MonitorException(ex)) { throw; }
        }
        public async Task StartBootMode()
        {
            try
            {
                await deviceIO.WriteAsync(START_BOOT_MODE_COMMAND);
                deviceMonitor?.MonitorSend(nameof(StartBootMode), START_BOOT_MODE_COMMAND.ToDebugString(), $"{(DeviceCommand)START_BOOT_MODE_COMMAND[2]}");
            }
            catch (Exception ex) when (MonitorException(ex)) { throw; }
        }
        /// <summary>
        /// The explicit interface member calls the public overload so that [CallerMemberName]
        /// records this method's name rather than the interface caller's.
        /// </summary>
        Task IBootDevice.ToggleDtrEnableAsync() => ToggleDtrEnableAsync();

        public async Task ToggleDtrEnableAsync([CallerMemberName] string caller = null)
        {
            try
            {
				// Drives DTR low, high, then low again, holding each level for 10 ms.
				deviceIO.SetDtrEnable(false);
				await Task.Delay(10);
				deviceIO.SetDtrEnable(true);
				await Task.Delay(10);
				deviceIO.SetDtrEnable(false);
				await Task.Delay(10);
                deviceMonitor?.MonitorAction(caller, "ToggleDtr", null);
            }
            catch (Exception ex) when (MonitorException(ex, caller)) { throw; }
        }
        
        /// <summary>
        /// Unlike InitialiseAsync, a failure in SendCommandAsync here propagates and skips the
        /// close.
        /// </summary>
        public async Task RestartDevice()
        {
            await SendCommandAsync("BOOTNEW");
            // We don't immediately want to throw here, it will fail if the app is already running so
            // carry on with other commands.
            try
            {
                // A DTR failure is only logged, so the close below still runs.
                await ToggleDtrEnableAsync();
                logger.Information("ToggleDtrEnableAsync succeeded");
            }
            catch(Exception)
            {
                logger.Information("ToggleDtrEnableAsync failed");
            }
            await CloseAsync();
        }
        #endregion

        #region IBootLoader Implementation

        /// <summary>
        /// The return value is what XModem reports as sent. A short transfer is logged but not
        /// thrown, so callers must compare it with the image length themselves.
        /// </summary>
        public async Task<int> UpdateFirmwareAsync(byte[] firmwareImage, IProgress<int> progress = null, CancellationToken cancelToken = default)
        {
            // The BL 301 which is currently the main target for boot uses XModem CRC so always use this variant.
            var xModem = new XModem(deviceIO, XModem.Variants.XModemCrc)
            {
                // On some slower chips such as ST devices, erasing the app space can take up to three minutes, so set a long timeout.
                SendInactivityTimeoutMillisec = 240000
            };

            // A null firmwareImage is not checked here, and the length comparison below would fail
            // on it.
            var bytesSent = await xModem.SendAsync(firmwareImage, progress, cancelToken);
            if(bytesSent < firmwareImage.Length)
                logger.Warning("Insufficient data sent to the device - expected {ImageSize} bytes but only sent {BytesSent} bytes",
                    firmwareImage.Length, bytesSent);
            return bytesSent;
        }
        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Guarded by isDisposed, so repeated calls dispose deviceIO only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;

            deviceIO.Dispose();
            isDisposed = true;
        }
        #endregion
        #region Implementation

        private async Task OpenAsync()
        {
            try
            {
                // MonitorOpen is reported only when the link was closed. OpenAsync on deviceIO is
                // still called every time.
                if (!deviceIO.IsOpen)
                {
                    if (deviceMonitor != null)
                    {
                        // Falls back to the connection type when no port name is set.
                        var port = string.IsNullOrWhiteSpace(deviceIO.DeviceProperties.ConnectionPort) ? deviceIO.DeviceProperties.ConnectionType : deviceIO.DeviceProperties.ConnectionPort;
                        deviceMonitor.MonitorOpen(port);
                    }
                }
                await deviceIO.OpenAsync();
            }
            catch (Exception ex) when (MonitorException(ex)) { throw; }
        }

        private async Task CloseAsync()
        {
            try
            {
                // Reports the close only if the link was open, but closes it either way.
                if (deviceIO.IsOpen)
                    deviceMonitor?.MonitorClose();

                await deviceIO.CloseAsync();
            }
            catch (Exception ex) when (MonitorException(ex)) { throw; }
        }

        /// <summary>
        /// With a monitor attached, pending bytes are read out first so they can be recorded before
        /// the flush discards the rest.
        /// </summary>
        private async Task FlushAsync()
        {
            try
            {
                if (deviceMonitor != null)
                {
                    var bytesAvailable = deviceIO.BytesAvailable;
                    if (bytesAvailable > 0)
                    {
                        var buffer = new byte[bytesAvailable];
                        await deviceIO.ReadBytesAsync(buffer, 0, bytesAvailable);
                        deviceMonitor?.MonitorFlush(bytesAvailable, buffer.ToDebugString(), buffer.ToDebugASCIIString());
                    }
                }
                await deviceIO.FlushAsync();
            }
            catch (Exception ex) when (MonitorException(ex)) { throw; }
        }

        /// <summary>
        /// Each byte is written on its own with a blocking 100 ms sleep after it. "CHIPID" becomes
        /// 7 bytes, so the call blocks for about 800 ms including the initial sleep.
        /// </summary>
        private async Task SendCommandAsync(string command, [CallerMemberName] string caller = null)
        {
            try
            {
                await OpenAsync();
                await FlushAsync();

                // Thread.Sleep blocks the calling thread rather than yielding.
                Thread.Sleep(100);

                // Note use of carriage return as termination
                var data = Encoding.ASCII.GetBytes(command + '\r');
                foreach (var b in data)
                {
                    await deviceIO.WriteAsync(new byte[] { b });
                    // Slow things down to avoid timing issues when sending commands
                    Thread.Sleep(100);
                }
                    
                deviceMonitor?.MonitorSend(caller, data.ToDebugString(), data.ToDebugASCIIString());
            }
            catch (Exception ex) when (MonitorException(ex, caller)) { throw; }
        }

        /// <summary>
        /// Reads one byte at a time until a newline arrives and drops every carriage return and
        /// newline from the result. For example, bytes "OK\r\n" return "OK". There is no timeout
        /// here, so it waits as long as ReadBytesAsync does.
        /// </summary>
        private async Task<string> ReadResponseAsync([CallerMemberName] string caller = null)
        {
            try
            {
                var monitorBuffer = deviceMonitor == null ? null : new List<byte>();
                var buffer = new List<byte>();
                var nextBytes = new byte[1];
                while (nextBytes[0] != '\n')
                {
                    await deviceIO.ReadBytesAsync(nextBytes, 0, 1).ConfigureAwait(false);

                    monitorBuffer?.Add(nextBytes[0]);

                    if (nextBytes[0] != '\r' && nextBytes[0] != '\n')
                    {
                        buffer.Add(nextBytes[0]);
                    }
                }

                // The raw bytes, terminators included, go to the monitor. When the monitor is
                // null, the null-conditional call skips evaluating the arguments, so the null
                // monitorBuffer is never touched.
                deviceMonitor?.MonitorRecv(caller, monitorBuffer.ToArray().ToDebugString(), monitorBuffer.ToArray().ToDebugASCIIString());

                return Encoding.ASCII.GetString(buffer.ToArray());
            }
            catch (Exception ex) when (MonitorException(ex, caller)) { throw; }
        }
        
        private async Task CleanAndFlushAsync()
        {
            // BLE links send "U" and other links send an empty line. Either way the one response
            // line is read and leftover input flushed.
            if (DeviceProperties.ConnectionType == "BLE")
                await SendCommandAsync("U");
            else
                await SendCommandAsync("");
            await ReadResponseAsync();
            await FlushAsync();
        }

        /// <summary>
        /// Requires the line to start with "CRC:" and parses the rest as invariant-culture hex. For
        /// example, "CRC: 1A2B" trims to "1A2B" and returns 6699. Any other shape throws
        /// CommandFailedException.
        /// </summary>
        private uint ParseCRCResponse(string crcResponse)
        {
            const string CRC_STR = "CRC:";
            const NumberStyles HEX_NUM = NumberStyles.HexNumber;
            if (!crcResponse.StartsWith(CRC_STR))
            {
                throw new CommandFailedException("Invalid CRC response");
            }

            var numText = crcResponse.Remove(0, CRC_STR.Length).Trim();
            uint num;
            if (!uint.TryParse(numText, HEX_NUM, CultureInfo.InvariantCulture.NumberFormat, out num))
            {
                throw new CommandFailedException("Invalid CRC response");
            }

            return num;
        }

        /// <summary>
        /// Always returns false, so the catch filters that call it never handle the exception. It
        /// is only recorded under the caller's name and then propagates unchanged.
        /// </summary>
        private bool MonitorException(Exception ex, [CallerMemberName] string caller = null)
        {
            deviceMonitor?.MonitorException(caller, ex);
            return false;
        }
        #endregion
    }
}
