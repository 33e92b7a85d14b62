/*
 * Drives a force-measuring device over an IDeviceIO link using framed command and reply packets,
 * and turns the data streamed while measuring into sample events. Most command methods hold
 * commandActiveSemaphore for the whole send-and-reply exchange. The SendCommandAsync and
 * ReadPacketAsync helpers hold measureSemaphore around each single IO step, always taken after the
 * command lock. SendCommandAsync opens the link on demand, so commands work again after
 * InitialiseAsync or CloseAsync has closed it. While measuring, or while idle with a continuous
 * connection, a one-shot System.Timers.Timer drains waiting bytes under the command lock, routes
 * stop, status and event packets through HandleUnsolicitedCommand, passes the rest to the sample
 * decoder and then re-arms itself. Behaviour that depends on the device type lives in the
 * IDeviceFunctions object chosen from the version string, which calls back into this class through
 * the nested DeviceFunctionAccess.
 */
namespace Prirarel.ForceDevice.Sdk
{
using Nito.AsyncEx;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Prirarel.ForceDevice.Core;
using Prirarel.ForceDevice.Sdk.Exceptions;

///<summary>
/// SDK for force devices
///</summary>
public class ForceDevice : IForceDevice, IDisposable
{
    /// <summary>
    /// InitialiseAsync replaces this logger with one that also carries the DeviceVersion property,
    /// so log lines written after initialisation identify the firmware.
    /// </summary>
    private ILogger logger = Log.ForContext<ForceDevice>();
    private readonly IDeviceIO deviceIO;
    private readonly IDeviceFunctionsFactory deviceFunctionsFactory;
    private readonly IDeviceMonitor deviceMonitor;
    /// <summary>
    /// Starts as NoDeviceFunctions.Instance. The constructor replaces it, and InitialiseAsync
    /// replaces it again once the device type is known from the version string; feature checks and
    /// read retry counts use whichever object is current.
    /// </summary>
    private IDeviceFunctions deviceFunctions = NoDeviceFunctions.Instance;
    /// <summary>
    /// BeginMeasuringAsync or BeginMultiChannelMeasuringAsync sets this and EndMeasuring clears it.
    /// Timer ticks turn data packets into samples through it, and IsPaused reads its pause state,
    /// giving false when it is null.
    /// </summary>
    private ISampleStreamDecoder measureSampleDecoder;
    /// <summary>
    /// A single one-shot timer (AutoReset false) serves both measuring and idle
    /// continuous-connection mode. SetupBackgroundTimer creates it lazily and StopBackgroundTimer
    /// disposes it.
    /// </summary>
    private System.Timers.Timer measureTimer;
    /// <summary>
    /// Volatile because the timer thread reads it. It is cleared before the timer is stopped, so a
    /// tick already running does not re-arm the timer.
    /// </summary>
    private volatile bool measureTimerActive;
    /// <summary>
    /// Holds one curve per platform table entry in the same order, so plate index N uses entry N.
    /// SetupDischargeCurves rebuilds it.
    /// </summary>
    private List<DischargeCurve> _plateDischargeCurves = new List<DischargeCurve>();
    /// <summary>
    /// Overwritten from deviceFunctions.KeepAliveIntervalMS when the timer is first created.
    /// </summary>
    private long measureKeepAliveInterval = 60000;
    /// <summary>
    /// The measureSampleTracker time of the last keep-alive. Zero disables keep-alive;
    /// SetupBackgroundTimer sets 1 to enable it, so the first keep-alive is due once the tracker
    /// passes the interval plus one millisecond.
    /// </summary>
    private long measureTimerLastKeepAlive;
    /// <summary>
    /// Restarted each time the background timer is set up. The last-sample and last-keep-alive
    /// fields hold times read from it.
    /// </summary>
    private readonly Stopwatch measureSampleTracker = new Stopwatch();
    /// <summary>
    /// Used with MEASURE_NODATA_TIMEOUT: while measuring, if no bytes are waiting and more than
    /// 10000 ms have passed since this mark, measuring ends with a sample error.
    /// </summary>
    private long measureTimerLastSample;
    /// <summary>
    /// Guards each single IO step: one write with its open and flush, one packet read, or one
    /// compact packet read. It is never held across a whole command exchange.
    /// </summary>
    private readonly SemaphoreSlim measureSemaphore = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Held for a whole command exchange, from send to matching reply, and by the timer tick while
    /// it drains the stream. SemaphoreSlim is not reentrant, so code holding it must not call
    /// another method that takes it.
    /// </summary>
    private readonly SemaphoreSlim commandActiveSemaphore = new SemaphoreSlim(1, 1);
    // ansComsStatusReceivedEvent is an AsyncAutoResetEvent to synchronise receiving of ANS_COMSSTATUS as an unsolicited packet
    private readonly AsyncAutoResetEvent ansComsStatusReceivedEvent = new AsyncAutoResetEvent();
    // lastAnsComsStatus is the latest status received from ANS_COMSSTATUS
    private DeviceComsStatus lastAnsComsStatus;
    private bool isDisposed;
    private const long INIT_PLATFORMTABLE_TIMEOUT = 10000;  // ms - on OpenAsync check and retry for platform table to complete
    private const int MEASURE_TIMER_INTERVAL = 10;          // ms - specified in ms, measured +2/-3ms
    private const long MEASURE_NODATA_TIMEOUT = 10000;      // ms - measuring terminated if no new data is detected for this timeout
    private const int STOP_MEASURING_RETRY_INTERVAL = 1000; // ms - on StopMeasuring resend stop command if not stopped
    private const int STOP_MEASURING_TIMEOUT = 5000;        // ms - on StopMeasuring wait for stopped command this long
    private const int IDLE_TIMER_INTERVAL = 250;            // ms - interval between background timer checks when not measuring
    private const int COMS_STATUS_TIMEOUT = 2000;           // ms - on GetDeviceComsStatus wait for ans coms status this long (BLE roundtrip would normally be less than a second)
    private const int FWUPDATEPROGRESS_TOTAL = 64;          // nominal progress total returned by SendEmbeddedFirmwareAsync, not actual total, this constant can change
    private const int MAX_SETTEST_STRLEN = 255;             // maximum length in characters of each test string parameter
    private const int MAX_DEVICENAME_STRLEN = 31;           // maximum length in characters of device name

    /// <summary>
    /// Forwarded from the IO object, so it reflects the connection rather than the initialised
    /// device.
    /// </summary>
    public IDeviceProperties DeviceProperties => deviceIO.DeviceProperties;
    /// <summary>
    /// The constructor builds this from the connection's DeviceProperties. InitialiseAsync replaces
    /// it with one parsed from the version string, then fills in serial number, unique id, platform
    /// table and user name on that new object.
    /// </summary>
    public DeviceInfo DeviceInfo { get; private set; }
    /// <summary>
    /// Set only after every query in InitialiseAsync has succeeded. A failing initialisation sets
    /// it to false in the exception filter.
    /// </summary>
    public bool IsInitialised { get; private set; }
    /// <summary>
    /// True from StartupMeasuring until EndMeasuring. StopMeasuringAsync polls it to learn that the
    /// timer has seen the device's stop reply.
    /// </summary>
    public bool IsMeasuring { get; private set; }
    public bool IsPaused => measureSampleDecoder?.IsDecodePaused ?? false;
    /// <summary>
    /// When true, a successful OpenAsync starts the idle background timer. EndMeasuring then
    /// re-arms that timer instead of stopping it, unless a forced stop is asked for, so unsolicited
    /// packets and keep-alives are still handled between measurements.
    /// </summary>
    public bool EnableContinuousConnection { get; set; }

    /// <summary>
    /// Raised with true from StartupMeasuring, and with false from EndMeasuring only when measuring
    /// was active.
    /// </summary>
    public event EventHandler<DeviceMeasuringEventArgs> Measuring;
    /// <summary>
    /// Raised on a timer thread with the samples decoded in one tick. Exceptions from handlers are
    /// caught and turned into a SampleError, which stops measuring.
    /// </summary>
    public event EventHandler<DeviceSamplesReceivedEventArgs> SamplesReceived;
    public event EventHandler<DeviceSampleErrorEventArgs> SampleError;
    /// <summary>
    /// Raised from the timer tick after any accessory change has been written into the platform
    /// table.
    /// </summary>
    public event EventHandler<DeviceEventEventArgs> DeviceEvent;
    /// <summary>
    /// Raised from the IO Disconnected event before measuring is ended.
    /// </summary>
    public event EventHandler DeviceDisconnected;

    ///<summary>
    /// Constructor
    ///</summary>
    public ForceDevice(IDeviceIO deviceIO, IDeviceMonitor deviceMonitor = null)
    {
        // A null deviceIO is rejected. deviceMonitor is optional, and every use of it is
        // null-conditional.
        this.deviceIO = deviceIO ?? throw new ArgumentNullException(nameof(deviceIO));
        this.deviceMonitor = deviceMonitor;
        DeviceInfo = new DeviceInfo(deviceIO.DeviceProperties);
        // The factory gets a DeviceFunctionAccess wrapper around this instance, so the
        // device-function objects it builds send commands and read replies through this class's
        // private helpers and locks.
        deviceFunctionsFactory = new ForceDeviceFunctionsFactory(new DeviceFunctionAccess(this));
        // Functions are picked for the device type taken from the connection properties.
        // InitialiseAsync replaces them after reading the real version.
        deviceFunctions = deviceFunctionsFactory.CreateDeviceFunctions(DeviceInfo.DeviceType);
        // Unsubscribed again in Dispose.
        this.deviceIO.Disconnected += OnDeviceIODisconnected;
    }
    ///<summary>
    /// Destructor
    ///</summary>
    ~ForceDevice() => Dispose(false);

    /// <summary>
    /// Dispose() and the finalizer both call Dispose(bool) and get the same cleanup; the flag only
    /// appears in its log line.
    /// </summary>
    public void Dispose() => Dispose(true);

    ///<summary>
    /// Open a connection with the device
    ///</summary>
    public async Task OpenAsync(int retryTimeout = 0)
    {
        // Returns at once when the link is already open, so SendCommandAsync can call this before
        // every write.
        if (deviceIO.IsOpen)
            return;

        // Retries run back to back with no delay. Once more than retryTimeout ms have passed since
        // the first attempt, the current exception is rethrown; with the default of 0 a failure is
        // rethrown as soon as one millisecond has passed.
        var retryTimer = Stopwatch.StartNew();
        while (true)
        {
            try
            {
                // The monitor is told which link is opening: the connection port, or the
                // connection type when the port is blank.
                if (!deviceIO.IsOpen)
                    deviceMonitor?.MonitorOpen(string.IsNullOrWhiteSpace(deviceIO.DeviceProperties.ConnectionPort) ? deviceIO.DeviceProperties.ConnectionType : deviceIO.DeviceProperties.ConnectionPort);
                await deviceIO.OpenAsync().ConfigureAwait(false);
                // Starts the idle timer at 250 ms with keep-alive on, so unsolicited packets keep
                // being drained while connected.
                if (EnableContinuousConnection)
                    SetupBackgroundTimer(false, true);
                break;
            }
            catch (Exception e)
            {
                // Every failed attempt is reported to the monitor before the retry decision is
                // made.
                MonitorException(e);
                if (retryTimer.ElapsedMilliseconds > retryTimeout)
                    throw;
            }
        }
    }

    ///<summary>
    /// Close the connection with the device
    ///</summary>
    public async Task CloseAsync()
    {
        try
        {
            // MonitorClose is reported only when the link was actually open, but measuring state
            // and the background timer are torn down either way.
            if (deviceIO.IsOpen)
                deviceMonitor?.MonitorClose();
            // Forces the background timer to stop, so a continuous connection does not keep
            // ticking against a closed link.
            EndMeasuring(true);
            await deviceIO.CloseAsync().ConfigureAwait(false);
        }
        catch (Exception e) when (MonitorException(e))
        {
            throw;
        }
    }

    /// <summary>
    /// These wrappers behave exactly like OpenAsync and CloseAsync.
    /// </summary>
    public Task Open(int retryTimeout) => OpenAsync(retryTimeout);

    public Task Close() => CloseAsync();

    ///<summary>
    /// Helper to lock SendCommand against any concurrent use while the lock is held for a sequence of multiple commands
    ///</summary>
    private async Task<IDisposable> LockCommandAsync()
    {
        // The returned disposable releases commandActiveSemaphore. Device-function objects use it
        // through DeviceFunctionAccess, as do the test, display-unit and device-name commands.
        return await commandActiveSemaphore.UseWaitAsync().ConfigureAwait(false);
    }

    ///<summary>
    /// Helper to stop measuring and / or clear any unread data buffers
    ///</summary>
    private async Task StopAndCleanupAsync()
    {
        // Sends Stop and waits up to STOP_MEASURING_TIMEOUT for any reply. A Stopped or Ack reply
        // ends the loop, and any other packet type sends Stop again. Exceptions are retried until
        // 20000 ms have passed; after that the filter no longer matches and the exception
        // propagates.
        var timer = Stopwatch.StartNew();
        while (true)
            try
            {
                // The lock is taken for each attempt, so it is released between retries. The read
                // accepts any packet type, so leftover stream or status packets are skipped by
                // looping rather than raising UnexpectedDevicePacketException.
                using (await commandActiveSemaphore.UseWaitAsync())
                {
                    await SendCommandAsync(DeviceCommand.Stop).ConfigureAwait(false);
                    var packet = await ReadPacketTimeoutAsync(DeviceCommand.Any, STOP_MEASURING_TIMEOUT).ConfigureAwait(false);
                    if (packet.DataType != DeviceCommand.Stopped && packet.DataType != DeviceCommand.Ack)
                        continue; // MED-1918 - Firmware bug, expected ack to abort measuring
                    break;
                }
            }
            catch (Exception) when (timer.ElapsedMilliseconds < 20000)
            {
                // retry
            }
    }

    ///<summary>
    /// Initialises the ForceDevice after first Open
    ///</summary>
    public async Task InitialiseAsync()
    {
        // Initialisation sends Stop and finally closes the link, which ends measuring, so it is
        // refused while a measurement is running.
        if (IsMeasuring)
            throw new InvalidOperationException("Device is currently measuring");

        try
        {
            // Setup device before identifying device type
            await StopAndCleanupAsync().ConfigureAwait(false);
            // The reply bytes are decoded as ASCII and parsed by DeviceInfo into device type and
            // version.
            var versionString = await GetVersionAsync().ConfigureAwait(false);

            // Identify device type from version string
            var deviceInfo = new DeviceInfo(versionString);
            // None and Unknown both mean the version string was not recognised. The finally block
            // still closes the link.
            if (deviceInfo.DeviceType == DeviceType.None || deviceInfo.DeviceType == DeviceType.Unknown)
                throw new UnknownDeviceException($"Unrecognised device type in version string {versionString}");
            logger = Log.ForContext<ForceDevice>().ForContext("DeviceVersion", deviceInfo.VersionString);
            // Replaced before any further command, so the following reads use this device type's
            // retry count and feature set.
            deviceFunctions = deviceFunctionsFactory.CreateDeviceFunctions(deviceInfo.DeviceType);

            // Collect device identification from communications interface
            DeviceInfo = deviceInfo;
            // DeviceInfo is assigned first because GetSerialNumberAsync chooses BCD or plain
            // decoding from DeviceInfo.DeviceType.
            DeviceInfo.SerialNumber = await GetSerialNumberAsync().ConfigureAwait(false);
            DeviceInfo.UniqueId = await GetUniqueIdAsync().ConfigureAwait(false);
            // The platform table must be in place before SetupDischargeCurves, which builds one
            // curve per table entry.
            DeviceInfo.PlatformTable = await GetInitialisedPlatformTableAsync().ConfigureAwait(false);

            // Collect device attributes from communications interface
            SetupDischargeCurves();
            // The name is only queried when the feature is supported, because GetDeviceNameAsync
            // throws NotSupportedByFirmwareException otherwise.
            if (SupportsFeature(DeviceFeature.DeviceName))
                DeviceInfo.UserDeviceName = await GetDeviceNameAsync().ConfigureAwait(false);

            logger.Information("Initialised force device {DeviceType} {Version} {SerialNumber}", deviceInfo.DeviceType, deviceInfo.VersionString, deviceInfo.SerialNumber);

            // Out-of-date embedded firmware only produces a warning; initialisation still
            // succeeds.
            if (DeviceInfo.IsEmbeddedFirmwareUpdatable)
                logger.Warning("Bootloader/Bluetooth firmware on force device {DeviceType} {SerialNumber} is out of date, firmware update required", deviceInfo.DeviceType, deviceInfo.SerialNumber);

            // The monitor receives the unique id and version only after every query has succeeded.
            IsInitialised = true;
            deviceMonitor?.MonitorInit(DeviceInfo.UniqueId, DeviceInfo.VersionString);
        }
        catch (Exception e) when (IsInitialised = false || MonitorException(e))
        {
            // The filter assigns false to IsInitialised and reports to the monitor. Because
            // MonitorException returns false, the filter never matches, and the exception
            // propagates unchanged after the finally block runs.
            throw;
        }
        finally
        {
            // Initialisation always ends with the link closed and measuring ended. The next
            // command reopens the link through SendCommandAsync.
            await CloseAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Re-reads the platform table, waiting up to INIT_PLATFORMTABLE_TIMEOUT for it to be complete.
    /// Only a complete table replaces DeviceInfo.PlatformTable and rebuilds the discharge curves;
    /// otherwise the existing information is kept and false is returned.
    /// </summary>
    public async Task<bool> RefreshDeviceInfoAsync()
    {
        var platformTable = await GetInitialisedPlatformTableAsync().ConfigureAwait(false);
        if (PlatformTable.IsComplete(platformTable))
        {
            // Collect updated device identification from communications interface
            DeviceInfo.PlatformTable = platformTable;
            // Collect updated device attributes from communications interface
            SetupDischargeCurves();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false when deviceFunctions is null.
    /// </summary>
    public bool SupportsFeature(DeviceFeature feature) => deviceFunctions?.SupportsFeature(feature) ?? false;

    public async Task<string> GetVersionAsync(int plateIndex = 0)
    {
        // The lock spans the send and the reply, so no other command or timer tick can consume
        // this command's reply.
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.ReqVersion, plateIndex).ConfigureAwait(false);
            // The whole payload is decoded as ASCII, with no length check.
            var packet = await ReadPacketAsync(DeviceCommand.AnsVersion).ConfigureAwait(false);
            return Encoding.ASCII.GetString(packet.Data);
        }
    }

    public async Task<ulong> GetUniqueIdAsync(int plateIndex = 0)
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.GetUniqueID, plateIndex).ConfigureAwait(false);
            // Exactly 8 data bytes are required. They form a ulong in BitConverter's byte order.
            var packet = await ReadPacketExpectedLengthAsync(DeviceCommand.AnsUniqueID, 8).ConfigureAwait(false);
            return BitConverter.ToUInt64(packet.Data, 0);
        }
    }

    public async Task<string> GetSerialNumberAsync(int plateIndex = 0)
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.GetSerialNo, plateIndex).ConfigureAwait(false);
            var packet = await ReadPacketExpectedLengthAsync(DeviceCommand.AnsSerialNo, 4).ConfigureAwait(false);
            // The 4 data bytes are decoded as BCD or plain according to device type. Before
            // InitialiseAsync, that type comes from the connection properties.
            return SerialNumber.ToString(packet.Data, 0, DeviceInfo.DeviceType.UsesBCDEncodedSerialNumber());
        }
    }

    public async Task SetSerialNumberAsync(string serialNumber)
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            // Uses the same BCD choice as GetSerialNumberAsync, and the device must answer Ack.
            await SendCommandAsync(DeviceCommand.SetSerialNo, SerialNumber.GetBytes(serialNumber, DeviceInfo.DeviceType.UsesBCDEncodedSerialNumber())).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Delegates to the device-type specific functions, which take the command lock through
    /// DeviceFunctionAccess when they need it.
    /// </summary>
    public async Task<byte> GetForceFrameDeviceTypeAsync() => await deviceFunctions.GetForceFrameDeviceTypeAsync().ConfigureAwait(false);

    public async Task<List<PlateDetails>> GetPlatformTableAsync() => await deviceFunctions.GetPlatformTableAsync().ConfigureAwait(false);

    public async Task<List<CalibrationPoint>> GetCalibrationTableAsync(int channelIndex)
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            // channelIndex is cast to a byte, so only its low 8 bits are sent; for example, 257
            // becomes 1.
            await SendCommandAsync(DeviceCommand.ReqCalTable, new[] { (byte)channelIndex }).ConfigureAwait(false);
            var packet = await ReadPacketAsync(DeviceCommand.AnsCalTable).ConfigureAwait(false);
            return packet.Data.ToCalibrationTable();
        }
    }

    public async Task ClearCalibrationTableAsync(int channelIndex)
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.ClrCalTable, new[] { (byte)channelIndex }).ConfigureAwait(false);
            // Waits with the device-type specific clear timeout instead of the IO default.
            await ReadPacketTimeoutAsync(DeviceCommand.Ack, deviceFunctions.CalibrateClearTimeoutMS).ConfigureAwait(false);
        }
    }

    public async Task AddCalibrationPointAsync(int channelIndex, short forceValue)
    {
        // The payload is 3 bytes: the channel byte, then the 16-bit force in BitConverter order.
        // For example, channel 2 with force 1000 gives 02 E8 03 on a little-endian machine.
        var data = new List<byte> {(byte) channelIndex };
        data.AddRange(BitConverter.GetBytes(forceValue));
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.AddCalPoint, data.ToArray()).ConfigureAwait(false);
            await ReadPacketTimeoutAsync(DeviceCommand.Ack, deviceFunctions.CalibratePointTimeoutMS).ConfigureAwait(false);
        }
    }

    public async Task AddCalibrationPointDirectAsync(int channelIndex, ushort adcValue, short forceValue)
    {
        // The payload is 5 bytes: channel, 16-bit ADC value, then 16-bit force.
        var data = new List<byte> {(byte) channelIndex };
        data.AddRange(BitConverter.GetBytes(adcValue));
        data.AddRange(BitConverter.GetBytes(forceValue));
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.AddCalPointDirect, data.ToArray()).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task ZeroCalAsync(int plateIndex = 0)
    {
        // Zeroing is handled entirely by the device functions for this device type.
        await deviceFunctions.ZeroCalAsync(plateIndex).ConfigureAwait(false);
    }

    public async Task ZeroCalChannelAsync(int channelIndex, int plateIndex = 0)
    {
        await deviceFunctions.ZeroCalChannelAsync(channelIndex, plateIndex).ConfigureAwait(false);
    }

    public async Task<short> GetADCAsync(byte adcType, int plateIndex = 0)
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            // adcType goes as the single payload byte. The reply must be exactly 2 bytes and is
            // read as a signed 16-bit value.
            await SendCommandAsync(DeviceCommand.ReqADC, plateIndex, new[] { adcType }).ConfigureAwait(false);
            var packet = await ReadPacketExpectedLengthAsync(DeviceCommand.AnsADC, 2).ConfigureAwait(false);
            return BitConverter.ToInt16(packet.Data, 0);
        }
    }

    public async Task<PowerStatus> GetPowerStatusAsync(int plateIndex = 0)
    {
        // The device functions receive the discharge curves built during initialisation, so they
        // can turn a voltage into a battery level.
        return await deviceFunctions.GetPowerStatusAsync(plateIndex, _plateDischargeCurves).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads ADC type 1 as the battery voltage and derives level and state from the plate's
    /// discharge curve. Device-function objects reach it through DeviceFunctionAccess.
    /// </summary>
    private async Task<PowerStatus> GetPowerStatusUsingGetADCAsync(int plateIndex, IList<DischargeCurve> dischargeCurves)
    {
        var batteryVoltage = await GetADCAsync(1, plateIndex).ConfigureAwait(false);
        // Charge source is USB only for plate 0 on a USB connection; every other plate is reported
        // as external.
        var s = new PowerStatus
        {
            BatteryVoltage = batteryVoltage,
            BatteryState = BatteryState.Unknown,                                                                // only supported by ESP
            ChargerState = ChargerState.ChargeDone,                                                             // only supported by ESP
            ChargeSource = plateIndex == 0 && DeviceProperties.ConnectionType == "USB" ? ChargeSource.USB : ChargeSource.External
        };
        // Battery level stays null when no curve exists for this plate index or the entry is null,
        // and BatteryState then stays Unknown.
        if (dischargeCurves != null && plateIndex < dischargeCurves.Count)
            s.BatteryLevel = dischargeCurves[plateIndex]?.FindBatteryLevel(s.BatteryVoltage);
        // Thresholds map percentage to state: for example, 96 gives Full, 50 gives Good, 25 gives
        // Low and 10 gives Critical.
        if (s.BatteryLevel != null)
            s.BatteryState = s.BatteryLevel.Percentage >= 95 ? BatteryState.Full :
                             s.BatteryLevel.Percentage >= 30 ? BatteryState.Good :
                             s.BatteryLevel.Percentage >= 20 ? BatteryState.Low :
                                                               BatteryState.Critical;
        return s;
    }

    public async Task PowerControlAsync(PowerState powerState, bool initOnWake)
    {
        // Does nothing when power control is unsupported, where most other feature-gated commands
        // throw.
        if (!SupportsFeature(DeviceFeature.PowerControl))
            return;
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.PowerControl, new byte[] { (byte)powerState }).ConfigureAwait(false);
            try
            {
                await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
                // Only the standby transition updates the cached device mode. After waking, the
                // mode changes only when InitialiseAsync replaces DeviceInfo.
                if (powerState == PowerState.GoToStandby)
                    DeviceInfo.Version.DeviceMode = DeviceMode.Standby;
            }
            catch (ReadTimeoutException) when (powerState == PowerState.WakeFromStandby)
            {
                // HACK needed for ESP responding to wake command, close IO here, InitialiseAsync will close again
                await deviceIO.CloseAsync();
            }
        }
        // Runs after the lock is released, because InitialiseAsync takes commandActiveSemaphore
        // itself and SemaphoreSlim is not reentrant.
        if (powerState == PowerState.WakeFromStandby && initOnWake)
        {
            // Reuses COMS_STATUS_TIMEOUT, so the wait is 2000 ms.
            await Task.Delay(COMS_STATUS_TIMEOUT).ConfigureAwait(false);    // allow the device to start up before initialisation 
            await InitialiseAsync().ConfigureAwait(false);
        }
    }

    public async Task FlashPowerLEDAsync(int plateIndex = 0, byte data = 1)
    {
        await deviceFunctions.FlashPowerLEDAsync(plateIndex, data).ConfigureAwait(false);
    }

    public async Task SetPlateHWDetails(byte plateType, byte hwVersion, uint plateCaps, ushort plateLength, ushort plateWidth)
    {
        // The payload is 10 bytes: type, version, 32-bit caps, 16-bit length, then 16-bit width.
        var data = new List<byte> {plateType, hwVersion};
        data.AddRange(BitConverter.GetBytes(plateCaps));
        data.AddRange(BitConverter.GetBytes(plateLength));
        data.AddRange(BitConverter.GetBytes(plateWidth));
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.SetPlateHWDetails, data.ToArray()).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task SetSamplingFrequencyAsync(int frequency)
    {
        // The device takes the frequency's index in DeviceInfo.SamplingFrequencies, not the value.
        // For example, with a list of 100, 500 and 1000 Hz, 500 Hz is sent as 1; an unlisted
        // frequency throws before anything is sent.
        var frequencySetting = Array.FindIndex(DeviceInfo.SamplingFrequencies, i => i == frequency);
        if (frequencySetting < 0)
            throw new NotImplementedException($"Sampling frequency {frequency}Hz is not supported");
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.SetSampFreq, new[] { (byte)frequencySetting }).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task<MeasureMode> GetMeasureModeAsync()
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.GetMeasMode).ConfigureAwait(false);
            // The reply must be exactly 5 bytes.
            var packet = await ReadPacketExpectedLengthAsync(DeviceCommand.AnsMeasMode, 5).ConfigureAwait(false);
            return packet.Data.ToMeasureMode();
        }
    }

    public async Task StartMeasuringAsync(DeviceCommand measureCommand = DeviceCommand.StartMeasWCounterNegative, bool keepAlive = true)
    {
        // The default mode for this command and device type is built here, so the decoder gets a
        // sample layout without the caller supplying one.
        var measureMode = MeasureMode.DefaultForCommand(measureCommand, DeviceInfo.DeviceType);
        await BeginMeasuringAsync(measureCommand, measureMode, keepAlive).ConfigureAwait(false);
    }

    public async Task StartMeasuringExtAsync(MeasureMode measureMode, bool keepAlive = true)
    {
        await BeginMeasuringAsync(DeviceCommand.StartMeasExt, measureMode, keepAlive).ConfigureAwait(false);
    }

    public async Task StartMeasuringMultiChannelAsync(ChannelConfig channelConfig, bool keepAlive = true)
    {
        // Returns quietly when already measuring, without reconfiguring channels.
        if (IsMeasuring)
            return;

        EnsureSupportsFeature(DeviceFeature.StartMeasuringCompact);
        var configuredChannels = await ConfigureChannelsAsync(channelConfig).ConfigureAwait(false);
        await BeginMultiChannelMeasuringAsync(configuredChannels, keepAlive).ConfigureAwait(false);
    }

    public void PauseMeasuring(bool pause)
    {
        // Pausing affects only the decoder; no command is sent to the device. It does nothing when
        // no decoder exists.
        measureSampleDecoder?.PauseDecode(pause);
    }

    /// <summary>
    /// Sends a 2-byte check packet count, then 3 bytes per channel: type and 16-bit frequency. For
    /// example, two channels make an 8-byte payload.
    /// </summary>
    private async Task<ConfiguredChannels> ConfigureChannelsAsync(ChannelConfig channelConfig)
    {
        var data = new List<byte>();
        data.AddRange(BitConverter.GetBytes((ushort)channelConfig.CheckPacketCount));
        foreach (var c in channelConfig.Channels)
        {
            data.Add((byte)c.MeasurementType);
            data.AddRange(BitConverter.GetBytes((ushort)c.SamplingFrequency));
        }

        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.ConfigureChannels, data.ToArray()).ConfigureAwait(false);
            // The reply length must be exactly 4 plus 3 per channel, for example 10 bytes for two
            // channels.
            var packet = await ReadPacketExpectedLengthAsync(DeviceCommand.AnsConfigureChannels, 4 + 3 * channelConfig.Channels.Count).ConfigureAwait(false);
            return packet.Data.ToConfiguredChannels(channelConfig.Channels.Count);
        }
    }

    public async Task StopMeasuringAsync()
    {
        var isMeasuring = IsMeasuring; // Must capture before calling StopMeasuring as this flag is used to determine completion of stopping
        // This is the first stop request. The Stopped reply is consumed by the timer tick, whose
        // HandleUnsolicitedCommand calls EndMeasuring and clears IsMeasuring.
        await deviceFunctions.StopMeasuringAsync(false).ConfigureAwait(false);
        if (isMeasuring)
        {
            // spin is 100 waits of MEASURE_TIMER_INTERVAL, about one second, and retry is 5000 /
            // 1000 = 5. Stopping therefore gets up to about five seconds, with a resend after each
            // second without a reply.
            var spin = (1000 / 10);
            var retry = STOP_MEASURING_TIMEOUT / STOP_MEASURING_RETRY_INTERVAL;
            while ((retry--) > 0)
            {
                for (var ispin = 0; ispin < spin && IsMeasuring; ispin++)
                {
                    await Task.Delay(MEASURE_TIMER_INTERVAL).ConfigureAwait(false);
                }
                if (IsMeasuring == false)
                {
                    break;
                }
                await deviceFunctions.StopMeasuringAsync(true).ConfigureAwait(false);
            }
        }
        else
        {
            // When not measuring there is no stream to wait for, so leftover input is flushed
            // instead.
            await FlushAsync();
        }
        // If measuring is still active after all retries, the link is closed, which also ends
        // measuring, before the failure is thrown.
        if (IsMeasuring)
        {
            logger.Error("Unable to stop measuring - expected Stopped response within timeout, closing device");
            await CloseAsync();
            throw new CommandFailedException("Unable to stop measuring - expected Stopped response within timeout");
        }
    }

    public async Task KeepTestAliveAsync()
    {
        // The keep-alive command and its reply handling depend on the device type.
        await deviceFunctions.KeepTestAliveAsync();
    }

    public async Task<DeviceComsStatus> GetDeviceComsStatusAsync()
    {
        if (!SupportsFeature(DeviceFeature.GetCommsStatus))
            return null;

        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.GetComsStatus, !IsMeasuring, 0).ConfigureAwait(false);    // ANS_COMSSTATUS is sent as stream data while measuring
            // When idle, the reply is read directly, must be exactly 21 bytes, and is cached.
            if (!IsMeasuring)
            {
                var packet = await ReadPacketExpectedLengthAsync(DeviceCommand.AnsComsStatus, 21).ConfigureAwait(false);
                lastAnsComsStatus = packet.Data.ToDeviceComsStatus();
                return lastAnsComsStatus;
            }
        }
        // The lock is released before waiting so the timer can read the reply. An
        // AsyncAutoResetEvent set with no waiter stays set. A reply recorded before this wait
        // releases it at once.
        await TaskHelpers.WithTimeout(cancelToken => ansComsStatusReceivedEvent.WaitAsync(cancelToken), COMS_STATUS_TIMEOUT).ConfigureAwait(false);
        // Returns the status most recently stored by HandleUnsolicitedCommand.
        return lastAnsComsStatus;
    }

    public async Task StartBootModeAsync(int plateIndex)
    {
        // Plate 0 is always allowed; any other plate needs the multi-plate bootloader feature.
        if (plateIndex != 0)
            EnsureSupportsFeature(DeviceFeature.MultiPlateBootloader);
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            // No reply is read for this command.
            await SendCommandAsync(DeviceCommand.StartBootMode, plateIndex).ConfigureAwait(false);
        }
        // Sent after the lock is released, because SetSerialBridgeAsync takes the same lock.
        if (plateIndex > 0)
            await SetSerialBridgeAsync(0, SerialBridgePort.USBVSP, SerialBridgePort.RS485).ConfigureAwait(false); // HACK reset back to default route to allow communication to embedded bootloader on plate 0
        // The link is closed whichever plate was sent to boot mode.
        await CloseAsync().ConfigureAwait(false);
    }

    public async Task RestartDeviceAsync()
    {
        await deviceFunctions.RestartDeviceAsync().ConfigureAwait(false);
    }

    public async Task SetSerialBridgeAsync(int plateIndex, SerialBridgePort serialPort1, SerialBridgePort serialPort2)
    {
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            // No reply is read; the payload is the two port codes.
            await SendCommandAsync(DeviceCommand.SetSerialBridge, plateIndex, new[] { (byte)serialPort1, (byte)serialPort2 }).ConfigureAwait(false);
        }
    }

    /// On success, the calling application must re-Open the connection and possibly re-initialise the com interface
    public async Task UpdateEmbeddedFirmwareAsync(int plateIndex, EmeddedFirmwareType firmwareType, IProgress<int> progress, CancellationToken cancellationToken)
    {
        // The lock is held for the whole update, so no other command or timer drain runs until the
        // update ends.
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.StartFWUpdate, plateIndex, new[] { (byte)firmwareType }).ConfigureAwait(false);
            try
            {
                double progressTotal = 0;
                // Each FWUpdateProgress packet adds 100 / 64 = 1.5625; for example, after 10
                // packets 15.625 is reported as 15. The final 100 is reported whatever number of
                // packets arrived.
                double progressDelta = (100.0 / FWUPDATEPROGRESS_TOTAL);
                while (!cancellationToken.IsCancellationRequested)
                {
                    // Any packet type is accepted, so Ack, Nack and progress are told apart here.
                    // Each read waits up to 10000 ms and honours the cancellation token.
                    var response = await ReadPacketAsync(DeviceCommand.Any, -1, -1, 10000, cancellationToken).ConfigureAwait(false);
                    if (response.DataType == DeviceCommand.Ack)
                        break; // completed, reopen required
                    if (response.DataType == DeviceCommand.Nack)
                        throw new DevicePacketException("Firmware update failed");
                    if (response.DataType != DeviceCommand.FWUpdateProgress)
                        throw new DevicePacketException($"Unexpected firmware update response - received {response.DataType}");
                    progressTotal += progressDelta;
                    progress?.Report((int)progressTotal);
                }
                progress?.Report(100);
            }
            finally
            {
                // The link is closed on success, failure or cancellation.
                await CloseAsync().ConfigureAwait(false);
            }
        }
    }

    public async Task FileTransferStartAsync(uint fileSize, string remoteFileName, int plateIndex = 0)
    {
        var data = new List<byte>();
        // The payload is a 4-byte size from LitteEndian.GetBytes, then the name as ASCII with no
        // length prefix or terminator.
        data.AddRange(LitteEndian.GetBytes(fileSize));
        data.AddRange(Encoding.ASCII.GetBytes(remoteFileName));
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.FileTransferStart, plateIndex, data.ToArray()).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task FileTransferDataAsync(byte[] fileData, uint offset, ushort length, int plateIndex = 0)
    {
        var data = new List<byte>();
        data.AddRange(LitteEndian.GetBytes(offset));
        data.AddRange(LitteEndian.GetBytes(length));
        // The payload is a 4-byte offset, a 2-byte length, then that slice of fileData, so the
        // caller passes the whole file and picks the window.
        data.AddRange(fileData.Slice((int)offset, (int)length));
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.FileTransferData, plateIndex, data.ToArray()).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task FileTransferEndAsync(uint crc, uint postProcessingFlags = 0, int plateIndex = 0)
    {
        var data = new List<byte>();
        // The payload is the 4-byte crc, then the 4-byte flags.
        data.AddRange(LitteEndian.GetBytes(crc));
        data.AddRange(LitteEndian.GetBytes(postProcessingFlags));
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.FileTransferEnd, plateIndex, data.ToArray()).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task SetTestAsync(string title, string subtitle)
    {
        // Lengths are capped at 255 because each string is sent with a one-byte length prefix.
        if (title.Length > MAX_SETTEST_STRLEN)
            throw new ArgumentOutOfRangeException(nameof(title));
        if (subtitle.Length > MAX_SETTEST_STRLEN)
            throw new ArgumentOutOfRangeException(nameof(subtitle));

        // The feature is checked after the lengths, so an over-long string throws
        // ArgumentOutOfRangeException even on firmware without the feature.
        EnsureSupportsFeature(DeviceFeature.SetTest);
        var data = new List<byte>();
        // Each string is length-prefixed; for example, the title "Run" becomes 03 52 75 6E.
        data.Add((byte)title.Length);
        data.AddRange(Encoding.ASCII.GetBytes(title));
        data.Add((byte)subtitle.Length);
        data.AddRange(Encoding.ASCII.GetBytes(subtitle));
        // LockCommandAsync takes the same commandActiveSemaphore as the direct UseWaitAsync calls.
        using (await LockCommandAsync().ConfigureAwait(false))
        {
            await SendCommandAsync(DeviceCommand.SetTest, data.ToArray()).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task SetDisplayUnitsAsync(DisplayUnits units)
    {
        EnsureSupportsFeature(DeviceFeature.SetDisplayUnits);
        using (await LockCommandAsync().ConfigureAwait(false))
        {
            await SendCommandAsync(DeviceCommand.SetDisplayUnits, new[] { (byte)units }).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    public async Task<string> GetDeviceNameAsync()
    {
        EnsureSupportsFeature(DeviceFeature.DeviceName);
        using (await LockCommandAsync().ConfigureAwait(false))
        {
            await SendCommandAsync(DeviceCommand.GetDeviceName).ConfigureAwait(false);
            var responsePacket = await ReadPacketAsync(DeviceCommand.AnsDeviceName).ConfigureAwait(false);
            // An empty payload means no name is set, and an empty string is returned.
            if (responsePacket.Data.Length == 0)
                return "";
            // The first byte is the name length and must equal the number of remaining bytes. For
            // example, "Plate" arrives as 6 bytes with 5 as the first byte.
            if (responsePacket.Data[0] != responsePacket.DataLength - 1)
                throw new DevicePacketException("Device name length does not match packet length");
            return Encoding.ASCII.GetString(responsePacket.Data.Slice(1));
        }
    }

    public async Task SetDeviceNameAsync(string name)
    {
        // At most 31 characters are allowed; the name is sent as a length byte followed by ASCII.
        if (name.Length > MAX_DEVICENAME_STRLEN)
            throw new ArgumentOutOfRangeException(nameof(name));
        EnsureSupportsFeature(DeviceFeature.DeviceName);
        var data = new List<byte>();
        data.Add((byte)name.Length);
        data.AddRange(Encoding.ASCII.GetBytes(name));
        using (await LockCommandAsync().ConfigureAwait(false))
        {
            await SendCommandAsync(DeviceCommand.SetDeviceName, data.ToArray()).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
        }
    }

    #region Device functions helpers

    ///<summary>
    /// Helper to ensure a specific device feature is supported
    ///</summary>
    private void EnsureSupportsFeature(DeviceFeature feature)
    {
        // Guards commands whose firmware support varies by device type.
        if (!deviceFunctions.SupportsFeature(feature))
            throw new NotSupportedByFirmwareException();
    }

    #endregion

    #region SOH packet protocol helpers
    /// <summary>
    /// Defaults to plate 0 and flushes stale input before writing.
    /// </summary>
    private Task SendCommandAsync(DeviceCommand command, byte[] data = null, [CallerMemberName]string caller = null)
    {
        return SendCommandAsync(command, 0, data, caller);
    }

    /// <summary>
    /// Flushes stale input before writing. Callers that must keep streamed data in the buffer pass
    /// false through the full overload.
    /// </summary>
    private Task SendCommandAsync(DeviceCommand command, int plateIndex, byte[] data = null, [CallerMemberName]string caller = null)
    {
        return SendCommandAsync(command, true, plateIndex, data, caller);
    }

    ///<summary>
    /// Helper to send a protocol command
    ///</summary>
    private async Task SendCommandAsync(DeviceCommand command, bool flushBuffers, int plateIndex, byte[] data = null, [CallerMemberName]string caller = null)
    {
        try
        {
            var packet = DevicePacket.CreateCommandPacket(command, plateIndex, data);
            // Holding measureSemaphore makes the open, flush and write one step with respect to
            // other reads and writes.
            using (await measureSemaphore.UseWaitAsync().ConfigureAwait(false))
            {
                // The link opens lazily here, which is how commands work again after
                // InitialiseAsync or any CloseAsync.
                await OpenAsync().ConfigureAwait(false);
                // The non-short-circuit & evaluates BytesAvailable even when flushBuffers is
                // false. Bytes are discarded only when both conditions hold, so stale bytes from
                // an earlier exchange are not read as this command's reply.
                if (deviceIO.BytesAvailable > 0 & flushBuffers)
                    await FlushAsync().ConfigureAwait(false);
                await deviceIO.WriteAsync(packet, default(System.Threading.CancellationToken)).ConfigureAwait(false);
            }
            // Monitoring and logging happen after the lock is released.
            deviceMonitor?.MonitorSend(caller, packet.ToDebugString(-1), $"{command}");
            logger.Debug("ForceDevice.SendCommandAsync - 0x{DevicePacket}", packet.ToHexString());
        }
        catch (Exception e) when (MonitorException(e, caller))
        {
            // MonitorException always returns false, so this filter only reports the exception to
            // the monitor and lets it propagate with its stack intact.
            throw;
        }
    }

    private async Task<DeviceResponse> ReadPacketAsync(DeviceCommand expectedCommand, int expectedDataLengthMin, int expectedDataLengthMax, int timeoutOverrideMS, CancellationToken cancellationToken, [CallerMemberName]string caller = null)
    {
        try
        {
            // Sized for the largest frame: 4 header bytes, up to 255 data bytes (the length is one
            // byte) and 2 trailing bytes, 261 in all.
            var buffer = new byte[261];
            using (await measureSemaphore.UseWaitAsync())
            {
                DeviceCommand receivedCommand;
                int nbytes;
                int n;
                while (true)
                {
                    // Reads the 4-byte header, where byte 2 is the packet type and byte 3 the data
                    // length. The data and 2 further bytes are then read into the same buffer
                    // after the header.
                    await deviceIO.ReadBytesAsync(buffer, 0, 4, timeoutOverrideMS, cancellationToken).ConfigureAwait(false);
                    receivedCommand = (DeviceCommand)buffer[2];
                    nbytes = buffer[3];
                    n = await deviceIO.ReadBytesAsync(buffer, 4, nbytes + 2, timeoutOverrideMS, cancellationToken).ConfigureAwait(false);
                    deviceMonitor?.MonitorRecv(caller, buffer.ToDebugString(n + 4), $"{receivedCommand}");
                    // A Nack becomes an exception carrying the 16-bit fail code when at least 2
                    // data bytes arrived, and code 0 otherwise.
                    if (receivedCommand == DeviceCommand.Nack)
                    {
                        var failCode = (nbytes >= 2 ? BitConverter.ToUInt16(buffer, 4) : (ushort)0);
                        throw failCode != 0 ? new NackDevicePacketException($"Device failure response, code 0x{failCode:x4}", failCode) : new NackDevicePacketException("Device failure response", 0);
                    }
                    // With Any, the first packet of whatever type is returned, unsolicited ones
                    // included.
                    if (expectedCommand == DeviceCommand.Any)
                        break;
                    if (receivedCommand != expectedCommand)
                    {
                        // Unsolicited packets are skipped while waiting for a specific reply. Any
                        // other wrong type throws UnexpectedDevicePacketException, which the retry
                        // wrapper may absorb.
                        if (receivedCommand.IsUnsolicited())
                            continue;   // loop for expected response - handle asynchronous events silently here, assumes no data streaming
                        throw new UnexpectedDevicePacketException($"Unexpected response data type - expected 0x{(byte)expectedCommand:x} ({expectedCommand}), received 0x{buffer[2]:x} ({receivedCommand})");
                    }
                    break;
                }
                // Negative limits disable the length checks. ReadPacketExpectedLengthAsync passes
                // the same value for both limits, which demands an exact length.
                if (expectedDataLengthMin >= 0 && nbytes < expectedDataLengthMin)
                    throw new DevicePacketException("Unexpected response data length - insufficient data");
                if (expectedDataLengthMax >= 0 && nbytes > expectedDataLengthMax)
                    throw new DevicePacketException("Unexpected response data length - excessive data");

                if (!receivedCommand.IsStreamData())
                    logger.Debug("ForceDevice.ReadPacketAsync - 0x{DevicePacket}", buffer.ToHexString(n + 4));
            }
            // The response is built from the buffer after the lock is released; the buffer belongs
            // to this call alone.
            return DeviceResponse.FromReponsePacket(buffer);
        }
        catch (Exception e) when (MonitorException(e, caller))
        {
            throw;
        }
    }

    private async Task<DeviceResponse> ReadPacketExpectedLengthAsync(DeviceCommand expectedCommand, int expectedDataLength, [CallerMemberName]string caller = null)
    {
        // No timeout override (-1) and no cancellation are used.
        return await ReadPacketAsync(expectedCommand, expectedDataLength, expectedDataLength, -1, CancellationToken.None, caller).ConfigureAwait(false);
    }

    private async Task<DeviceResponse> ReadPacketTimeoutAsync(DeviceCommand expectedCommand, int timeoutOverrideMS, [CallerMemberName]string caller = null)
    {
        // Accepts any data length and uses only the given timeout.
        return await ReadPacketAsync(expectedCommand, -1, -1, timeoutOverrideMS, CancellationToken.None, caller).ConfigureAwait(false);
    }

    ///<summary>
    /// Helper to read un-solicited responses on a background task until expected response is received or a read timeout occurs
    ///</summary>
    private async Task<DeviceResponse> ReadPacketAsync(DeviceCommand expectedCommand, int retryPacketCount = -1, [CallerMemberName]string caller = null)
    {
        // For a specific reply, the number of attempts is the retry count plus one, and at least
        // 1; a negative retryPacketCount uses the device type's default. For example,
        // retryPacketCount 2 allows 3 reads, while Any always gets one. Only
        // UnexpectedDevicePacketException triggers another read, and the last one is rethrown.
        var attemptCount = (expectedCommand != DeviceCommand.Any ? Math.Max(1, (retryPacketCount < 0 ? deviceFunctions.DefaultReadPacketRetryCount : retryPacketCount) + 1) : 1);
        var attempt = 1;
        while (attempt <= attemptCount)
        {
            try
            {
                return await ReadPacketAsync(expectedCommand, -1, -1, -1, CancellationToken.None, caller).ConfigureAwait(false);
            }
            catch (UnexpectedDevicePacketException) { if (attempt == attemptCount) throw; }
            attempt++;
        }
        throw new DevicePacketException("Response retry failure");
    }
    #endregion

    #region IDisposable

    /// <summary>
    /// Runs in order: detach the disconnect handler so no later Disconnected from the IO reaches
    /// this instance, dispose the IO, end measuring with a forced timer stop, then release both
    /// semaphores.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        logger.Debug("Disposing ForceDevice {DeviceType} {SerialNumber} (isDisposed={IsDisposed}, disposing={DisposingFlag})", DeviceInfo?.DeviceType, DeviceInfo?.SerialNumber, isDisposed, disposing);
        if (!isDisposed)
        {
            deviceIO.Disconnected -= OnDeviceIODisconnected;
            deviceIO.Dispose();         // Ensure measurement task closed before releasing serial port or usb
            EndMeasuring(true);         // stop background timer on dispose
            measureSemaphore?.Dispose();
            commandActiveSemaphore?.Dispose();
            isDisposed = true;
        }
    }

    /// <summary>
    /// DeviceDisconnected handlers run first, while IsMeasuring still holds its earlier value.
    /// Measuring(false) follows from EndMeasuring when measuring was active.
    /// </summary>
    private void OnDeviceIODisconnected(object sender, EventArgs args)
    {
        DeviceDisconnected?.Invoke(this, args);
        EndMeasuring(true);         // stop background timer on disconnect
    }
    #endregion

    #region Measurement functions

    ///<summary>
    /// Starts measuring on the ForceDevice
    /// measureCommand - specifies the type of measuring to start, use StartMeasWCounterNegative to use device defaults
    /// keepAlive - true (default) to send KeepAlive every 60s while measuring, or false to disable keep alive (when host takes control of timeout)
    ///</summary>
    private async Task BeginMeasuringAsync(DeviceCommand measureCommand, MeasureMode measureMode, bool keepAlive)
    {
        // Returns quietly when already measuring; this check is made before the lock is taken.
        if (IsMeasuring)
            return;

        using (await commandActiveSemaphore.UseWaitAsync())
        {
            if (measureCommand == DeviceCommand.StartMeasExt)
            {
                EnsureSupportsFeature(DeviceFeature.StartMeasuringExt);
                // The decoder is created before the start command is sent, so it is ready once the
                // timer starts draining.
                measureSampleDecoder = new SampleStreamDecoder(measureMode, DeviceInfo, isStartMeasuringExt: true);
                await SendCommandAsync(measureCommand, measureMode.ToDataPacket()).ConfigureAwait(false);
            }
            else
            {
                measureSampleDecoder = new SampleStreamDecoder(measureMode, DeviceInfo, isStartMeasuringExt: false);
                await SendCommandAsync(measureCommand).ConfigureAwait(false);
            }
            // The Ack is read directly here because the measuring timer starts only afterwards.
            // Unsolicited packets arriving before the Ack are skipped by ReadPacketAsync.
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
            // The device functions are told before StartupMeasuring sets IsMeasuring and arms the
            // 10 ms timer.
            deviceFunctions.OnBeginMeasuring(measureCommand, measureMode, keepAlive);
            StartupMeasuring(measureCommand, keepAlive);
        }
    }

    private async Task BeginMultiChannelMeasuringAsync(ConfiguredChannels configuredChannels, bool keepAlive)
    {
        if (IsMeasuring)
            return;

        // The multi-channel decoder uses the layout returned by ConfigureChannelsAsync.
        // ReadNextCompactDataPacket reads compact packets only while this decoder type is set.
        measureSampleDecoder = new MultiChannelSampleStreamDecoder(configuredChannels);
        using (await commandActiveSemaphore.UseWaitAsync())
        {
            await SendCommandAsync(DeviceCommand.StartMeasureCompact).ConfigureAwait(false);
            await ReadPacketAsync(DeviceCommand.Ack).ConfigureAwait(false);
            StartupMeasuring(DeviceCommand.StartMeasureCompact, keepAlive);
        }
    }

    /// <summary>
    /// Creates the timer only on the first call. Later calls keep the same timer and only reset the
    /// tracker, the last-sample mark, the keep-alive marker and the interval (10 ms measuring, 250
    /// ms idle) before restarting it.
    /// </summary>
    private void SetupBackgroundTimer(bool isMeasuring, bool keepAlive)
    {
        if (measureTimer == null)
        {
            measureTimer = new System.Timers.Timer(MEASURE_TIMER_INTERVAL);
            measureTimer.Elapsed += OnMeasureTimerElapsed;
            measureTimer.AutoReset = false;
            measureTimer.Enabled = true;
            measureTimerActive = true;
            // The keep-alive interval comes from the device functions that are current when the
            // timer is created.
            measureKeepAliveInterval = deviceFunctions.KeepAliveIntervalMS;
        }
        measureSampleTracker.Restart();
        measureTimerLastSample = 0;
        // A value of 1 turns keep-alive on and makes the first one due after interval + 1 ms on
        // the restarted tracker; 0 turns it off.
        measureTimerLastKeepAlive = keepAlive ? 1 : 0;
        measureTimer.Interval = (isMeasuring ? MEASURE_TIMER_INTERVAL : IDLE_TIMER_INTERVAL);
        measureTimer.Start();
    }

    private void StopBackgroundTimer()
    {
        measureTimerActive = false;
        // The handler is detached and the timer stopped before disposal. A tick already running
        // returns without re-arming, because measureTimerActive is false.
        if (measureTimer is { } timer)
        {
            timer.Elapsed -= OnMeasureTimerElapsed;
            timer.Stop();
            measureTimer?.Dispose();
            measureTimer = null;
        }
    }

    private void StartupMeasuring(DeviceCommand measureCommand, bool keepAlive)
    {
        // The timer is armed before IsMeasuring is set. A tick landing in between decodes samples
        // but raises SamplesReceived only once IsMeasuring is true.
        SetupBackgroundTimer(true, keepAlive);
        IsMeasuring = true;
        logger.Debug("Started measuring with {DeviceCommand}, keep alive {KeepAliveEnabled} every {KeepAliveInterval}ms", measureCommand, measureTimerLastKeepAlive > 0 ? "enabled" : "disabled", measureKeepAliveInterval);
        Measuring?.Invoke(this, new DeviceMeasuringEventArgs(true));
    }

    ///<summary>
    /// Ends measuring on the ForceDevice
    ///</summary>
    private void EndMeasuring(bool forceBackgroundTimerStop = false)
    {
        // Captured so that Measuring(false) is raised only on a real transition.
        var isMeasuring = IsMeasuring;
        IsMeasuring = false;
        measureSampleTracker?.Stop();
        // Once the decoder is cleared, later data packets produce no samples and compact packets
        // cause the input to be flushed.
        measureSampleDecoder = null;
        // The timer stops when forced or without a continuous connection; otherwise it is re-armed
        // in 250 ms idle mode with keep-alive on.
        if (forceBackgroundTimerStop || !EnableContinuousConnection)
            StopBackgroundTimer();
        else
            SetupBackgroundTimer(false, true);
        deviceFunctions.OnEndMeasuring();
        if (isMeasuring)
            Measuring?.Invoke(this, new DeviceMeasuringEventArgs(false));
    }

    #endregion

    #region Helpers
    private async Task FlushAsync()
    {
        try
        {
            // With a monitor attached, the waiting bytes are read first so the monitor can show
            // what was discarded; without one, they are only flushed.
            if (deviceMonitor != null)
            {
                var bytesAvailable = deviceIO.BytesAvailable;
                if (bytesAvailable > 0)
                {
                    var buffer = new byte[bytesAvailable];
                    await deviceIO.ReadBytesAsync(buffer, 0, bytesAvailable).ConfigureAwait(false);
                    deviceMonitor?.MonitorFlush(bytesAvailable, buffer.ToDebugString(), null);
                }
            }
            await deviceIO.FlushAsync(true, true).ConfigureAwait(false);
        }
        catch (Exception e) when (MonitorException(e))
        {
            throw;
        }
    }

    ///<summary>
    /// Helper to read the platform table, retrying until it is complete or the timeout expires
    ///</summary>
    private async Task<List<PlateDetails>> GetInitialisedPlatformTableAsync()
    {
        // In bootloader mode no table is requested, and an empty list is returned.
        if (DeviceInfo.Version.DeviceMode == DeviceMode.Bootloader)
            return new List<PlateDetails>();  // bootloader doesn't support platform table

        // Polls every 100 ms for up to 10000 ms. Read timeouts are retried and other exceptions
        // propagate. If no complete table arrives, a warning is logged and an empty list is
        // returned.
        var timeout = Stopwatch.StartNew();
        while (timeout.ElapsedMilliseconds < INIT_PLATFORMTABLE_TIMEOUT)
        {
            try
            {
                var platformTable = await GetPlatformTableAsync().ConfigureAwait(false);
                if (PlatformTable.IsComplete(platformTable))
                    return platformTable;
            }
            catch (ReadTimeoutException)
            {
                // ignore, keep trying until timeout
            }
            await Task.Delay(100).ConfigureAwait(false);
        }
        logger.Warning("Incomplete platform table, check secondary plates and connections");
        return new List<PlateDetails>();  // empty
    }

    private void SetupDischargeCurves()
    {
        // Rebuilt from scratch so that curve index matches platform table index. A null or empty
        // table leaves no curves, and GetPowerStatusUsingGetADCAsync then reports no battery
        // level.
        _plateDischargeCurves.Clear();
        if (DeviceInfo.PlatformTable?.Count > 0)
        {
            foreach (var platform in DeviceInfo.PlatformTable)
                _plateDischargeCurves.Add(DischargeCurveDatabase.FindPlateDischargeCurve(platform));
        }
    }

    private void OnMeasureTimerElapsed(object source, ElapsedEventArgs e)
    {
        // In bootloader mode the tick returns without re-arming, so the one-shot timer stays idle
        // until it is set up again.
        if (DeviceInfo.Version.DeviceMode == DeviceMode.Bootloader)
            return; // never handle measuring while in bootloader, flush data

        if (!measureTimerActive)
        {
            logger.Warning("Measure timer elapsed while not active!");
            return;
        }
        try
        {
            // The async work runs detached, so the Elapsed handler returns at once. The timer is
            // re-armed only at the end of that work, so one drain finishes before the next tick is
            // scheduled.
            TaskHelpers.FireAndForget(OnMeasureTimerElapsedAsync());
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Exception in OnMeasureTimerElapsed - {ErrorMessage}", ex.Message);
        }
    }

    private async Task OnMeasureTimerElapsedAsync()
    {
        logger.Verbose($"Entering OnMeasureTimerElapsed bytes_available = {deviceIO.BytesAvailable}, tracker = {measureSampleTracker.ElapsedMilliseconds}, tracker_delta={measureSampleTracker.ElapsedMilliseconds - measureTimerLastSample}");

        // When data is waiting, all of it is drained under commandActiveSemaphore, so no command
        // exchange can read these packets.
        if (deviceIO.BytesAvailable > 0)
        {
            try
            {
                using (await commandActiveSemaphore.UseWaitAsync())
                {
                    var samples = new List<DeviceSample>();
                    while (deviceIO.BytesAvailable > 0)
                    {
                        DeviceResponse response;
                        // A first byte of 2 is read as a framed packet and needs at least 5 bytes
                        // waiting. Any other first byte is read as a compact multi-channel packet.
                        if (deviceIO.PeekNextByte == 2)
                        {
                            if (deviceIO.BytesAvailable < 5)
                                break; // not enough data available yet, wait for timer elapsed again
                            response = await ReadPacketAsync(DeviceCommand.Any).ConfigureAwait(false);
                        }
                        else
                        {
                            response = await ReadNextCompactDataPacket().ConfigureAwait(false);
                            if (response == null)
                                break; // not enough data available yet, wait for timer elapsed again
                        }

                        // Stop, ignored, status and event packets are handled here. Everything
                        // else goes to the decoder, and each such packet refreshes the no-data
                        // mark even when the decoder yields no sample.
                        if (!HandleUnsolicitedCommand(response))
                        {
                            if (measureSampleDecoder?.DeviceResponseToSample(response) is { } sample)
                                samples.Add(sample);
                            measureTimerLastSample = measureSampleTracker.ElapsedMilliseconds;
                        }
                    }
                    // The samples from one tick are raised as one batch, and only while
                    // IsMeasuring is true.
                    if (IsMeasuring && samples.Count > 0)
                        OnSamplesReceived(samples);
                }
            }
            catch (Exception ex)
            {
                // Any read or decode error ends measuring through OnSampleErrorAsync. This return
                // skips re-arming here, and EndMeasuring inside that call decides whether the
                // timer continues.
                logger.Error(ex, "Measuring terminated - {ErrorMessage}", ex.Message);
                await OnSampleErrorAsync("Measuring terminated - " + ex.Message + ". Please ensure your devices are running the latest available firmware", ex);
                return; // terminate measuring
            }
        }
        else
        {
            // check for no data received timeout
            if (IsMeasuring && measureSampleTracker.ElapsedMilliseconds - measureTimerLastSample > MEASURE_NODATA_TIMEOUT)
            {
                // Reached only while measuring, when no input has arrived for more than 10000 ms
                // since the last data packet or since the timer was set up.
                logger.Error("Measuring terminated due to no data received within timeout");
                await OnSampleErrorAsync("Measuring terminated due to no data received within timeout. Please ensure your devices are running the latest available firmware");
                return; // terminate measuring
            }
        }

        // The keep-alive runs when it is enabled and its interval has passed since the last one,
        // in idle continuous-connection mode as well as while measuring. Failures are logged and
        // the mark still advances, so a failed keep-alive waits a full interval before the next
        // try.
        if (measureTimerLastKeepAlive > 0 && measureSampleTracker.ElapsedMilliseconds - measureTimerLastKeepAlive >= measureKeepAliveInterval)
        {
            try
            {
                if (deviceIO.IsOpen)
                    await KeepTestAliveAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.Error("Exception while sending keep-alive during measuring - {ErrorMessage}", e.Message);
            }
            measureTimerLastKeepAlive = measureSampleTracker.ElapsedMilliseconds;
        }

        // Keep background timer running - stopped explicitly with StopBackgroundTimer
        if (measureTimerActive)
            measureTimer?.Start();
    }

    ///<summary>
    /// Helper to decode compact data packets, where each packet ends with a flags byte
    ///</summary>
    private async Task<DeviceResponse> ReadNextCompactDataPacket(int timeoutOverrideMS = -1, CancellationToken cancellationToken = default(CancellationToken), [CallerMemberName]string caller = null)
    {
        try
        {
            // Without a multi-channel decoder a compact packet cannot be sized, so all input is
            // flushed and null is returned.
            if (!(measureSampleDecoder is MultiChannelSampleStreamDecoder decoder))
            {
                logger.Warning("ForceDevice compact data packet received when no sample decoder available, flushing buffer");
                await deviceIO.FlushAsync(true, true).ConfigureAwait(false);
                return null; // no valid packet received
            }

            using (await measureSemaphore.UseWaitAsync())
            {
                // The length comes from the flags: read the flags bytes, ask the decoder how many
                // data bytes they imply, then read that many. The response holds the flags
                // followed by the data.
                var flagsByteCount = decoder.CalculateDataStreamFlagsLength();
                var flags = new byte[flagsByteCount];
                await deviceIO.ReadBytesAsync(flags, 0, flagsByteCount, timeoutOverrideMS, cancellationToken).ConfigureAwait(false);
                var n = decoder.CalculateDataStreamPacketLength(flags);
                var buffer = new byte[flagsByteCount + n];
                Array.Copy(flags, buffer, flagsByteCount);
                await deviceIO.ReadBytesAsync(buffer, flagsByteCount, n, timeoutOverrideMS, cancellationToken).ConfigureAwait(false);
                deviceMonitor?.MonitorRecv(caller, buffer.ToDebugString(), $"{DeviceCommand.RawData}");
                return new DeviceResponse { DataType = DeviceCommand.RawData, Data = buffer };
            }
        }
        catch (Exception e) when (MonitorException(e, caller))
        {
            throw;
        }
    }

    ///<summary>
    /// Helper function to perform housekeeping on unsolicited responses
    ///</summary>
    private bool HandleUnsolicitedCommand(DeviceResponse response)
    {
        var unsolicitedCommand = false;
        // A stop reply ends measuring without forcing the timer to stop, so continuous connections
        // keep their idle timer.
        if (deviceFunctions.IsStopped(response.DataType))
        {
            EndMeasuring();
            unsolicitedCommand = true;
        }
        else if (deviceFunctions.IsIgnore(response.DataType))
        {
            unsolicitedCommand = true;
        }
        else if (response.DataType == DeviceCommand.AnsComsStatus)
        {
            // Caches the status and sets the event that GetDeviceComsStatusAsync waits on.
            lastAnsComsStatus = response.Data.ToDeviceComsStatus();
            ansComsStatusReceivedEvent.Set();
            unsolicitedCommand = true;
        }
        else if (response.DataType == DeviceCommand.DeviceEvent)
        {
            var deviceEvent = response.Data.ToDeviceEvent();
            RefreshDeviceInfoFromDeviceEvent(deviceEvent);
            DeviceEvent?.Invoke(this, new DeviceEventEventArgs(deviceEvent));
            unsolicitedCommand = true;
        }
        return unsolicitedCommand;
    }

    ///<summary>
    /// Helper function to refresh device info to handle async events, eg plate removed
    ///</summary>
    private void RefreshDeviceInfoFromDeviceEvent(DeviceEvent deviceEvent)
    {
        // Accessory changes apply to plate 0 only and are ignored when there is no platform table.
        if (DeviceInfo.PlatformTable == null || DeviceInfo.PlatformTable.Count < 1)
            return;

        switch (deviceEvent.EventType)
        {
            case DeviceEventType.LeftAccessoryChange:
                DeviceInfo.PlatformTable[0].AccessoryTypeLeft = AccessoryType.FromEventInfo(deviceEvent.EventInfo);
                break;
            case DeviceEventType.RightAccessoryChange:
                DeviceInfo.PlatformTable[0].AccessoryTypeRight = AccessoryType.FromEventInfo(deviceEvent.EventInfo);
                break;
        }
    }

    ///<summary>
    /// Helper function to invoke SamplesReceived event handler safely
    ///</summary>
    protected void OnSamplesReceived(List<DeviceSample> samples)
    {
        try
        {
            // Handler exceptions are contained here so they do not abort the drain. Each one is
            // turned into a sample error, which stops measuring.
            SamplesReceived?.Invoke(this, new DeviceSamplesReceivedEventArgs(samples));
        }
        catch (Exception e)
        {
            logger.Error(e, "Exception invoking SampleReceived event - {ErrorMessage}", e.Message);
            OnSampleErrorAsync("Exception invoking SampleReceived event - " + e.Message, e);
        }
    }

    ///<summary>
    /// Helper function to invoke SampleError event handler safely
    ///</summary>
    protected async Task OnSampleErrorAsync(string errMsg, Exception errException = null)
    {
        // Steps run in order: notify, send Stop and flush, then end measuring. Each step has its
        // own try, so one failure does not skip the rest.
        try
        {
            SampleError?.Invoke(this, new DeviceSampleErrorEventArgs(errMsg, errException));
        }
        catch (Exception e)
        {
            logger.Error(e, "Exception invoking SampleError event - {ErrorMessage}", e.Message);
        }

        try
        {
            // Stop goes to plate 0 with flushBuffers false, and the flush follows the write.
            await SendCommandAsync(DeviceCommand.Stop, false, 0).ConfigureAwait(false);
            await FlushAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            logger.Error(e, "Exception stopping sampling during SampleError event - {ErrorMessage}", e.Message);
        }

        try
        {
            // The stop is not forced, so a continuous connection re-arms the idle timer.
            EndMeasuring(false);
        }
        catch (Exception e)
        {
            logger.Error(e, "Exception in EndMeasuring - {ErrorMessage}", e.Message);
        }
    }

    /// <summary>
    /// Reports to the monitor, if there is one, and returns false, so exception filters that call
    /// it never catch.
    /// </summary>
    private bool MonitorException(Exception ex, [CallerMemberName]string caller = null)
    {
        deviceMonitor?.MonitorException(caller, ex);
        return false; // continue handling exception
    }
    #endregion

    /// IDeviceFunctionAccess accessor for DeviceFunctions internals  
    internal class DeviceFunctionAccess : IDeviceFunctionAccess
    {
        /// <summary>
        /// Gives device-function objects the private send, read and lock helpers of the owning
        /// instance, so their commands share the same semaphores and protocol handling.
        /// </summary>
        private readonly ForceDevice forceDevice;

        DeviceInfo IDeviceFunctionAccess.DeviceInfo => forceDevice.DeviceInfo;

        bool IDeviceFunctionAccess.IsMeasuring => forceDevice.IsMeasuring;

        internal DeviceFunctionAccess(ForceDevice forceDevice)
        {
            // A null owner is rejected.
            this.forceDevice = forceDevice ?? throw new ArgumentNullException(nameof(forceDevice));
        }

        async Task<IDisposable> IDeviceFunctionAccess.LockCommandAsync()
        {
            return await forceDevice.LockCommandAsync().ConfigureAwait(false);
        }

        async Task IDeviceFunctionAccess.SendCommandAsync(DeviceCommand command, byte[] data, string caller)
        {
            await forceDevice.SendCommandAsync(command, data, caller).ConfigureAwait(false);
        }

        async Task IDeviceFunctionAccess.SendCommandAsync(DeviceCommand command, int plateIndex, byte[] data, string caller)
        {
            await forceDevice.SendCommandAsync(command, plateIndex, data, caller).ConfigureAwait(false);
        }

        async Task IDeviceFunctionAccess.SendCommandAsync(DeviceCommand command, bool flushBuffers, int plateIndex, byte[] data, string caller)
        {
            await forceDevice.SendCommandAsync(command, flushBuffers, plateIndex, data, caller).ConfigureAwait(false);
        }

        async Task<DeviceResponse> IDeviceFunctionAccess.ReadPacketExpectedLengthAsync(DeviceCommand expectedCommand, int expectedDataLength, string caller)
        {
            return await forceDevice.ReadPacketExpectedLengthAsync(expectedCommand, expectedDataLength, caller).ConfigureAwait(false);
        }

        async Task<DeviceResponse> IDeviceFunctionAccess.ReadPacketAsync(DeviceCommand expectedCommand, int retryPacketCount, string caller)
        {
            return await forceDevice.ReadPacketAsync(expectedCommand, retryPacketCount, caller).ConfigureAwait(false);
        }

        /// <summary>
        /// Exposes the ADC-based power status builder so device-function objects can reuse it.
        /// </summary>
        async Task<PowerStatus> IDeviceFunctionAccess.GetPowerStatusUsingGetADCAsync(int plateIndex, IList<DischargeCurve> dischargeCurves)
        {
            return await forceDevice.GetPowerStatusUsingGetADCAsync(plateIndex, dischargeCurves).ConfigureAwait(false);
        }

        async Task IDeviceFunctionAccess.CloseAsync()
        {
            await forceDevice.CloseAsync().ConfigureAwait(false);
        }

        async Task IDeviceFunctionAccess.StartBootModeAsync(int plateIndex)
        {
            await forceDevice.StartBootModeAsync(plateIndex).ConfigureAwait(false);
        }
    }
}
}
