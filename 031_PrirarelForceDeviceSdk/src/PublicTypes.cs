/*
 * Declares the SDK's shared types: byte-backed command codes, status and device enums, constant
 * sets, and interfaces. The interfaces split device handling into transport, boot mode, restart,
 * diagnostic monitoring and the sample-filter chain. Internally, IDeviceFunctions holds
 * per-device-type timings, feature checks and operations created per DeviceType by its factory.
 * IDeviceFunctionAccess exposes command sending, packet reading, locking and closing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Codes are explicit and skip values (for example 0x22 and 0x37 to 0x39), so a code cannot be
    /// found by arithmetic on a neighbour; the byte backing caps them at 0xFF.
    /// </summary>
    public enum DeviceCommand : byte
    {
        /// <summary>
        /// Request and answer codes mostly sit in adjacent pairs, e.g. ReqVersion 0x00 and
        /// AnsVersion 0x01, GetUniqueID 0x1A and AnsUniqueID 0x1B.
        /// </summary>
        ReqVersion = 0x00,
        AnsVersion = 0x01,
        StartMeas = 0x02,
        Stream = 0x03,
        Stop = 0x04,
        Stopped = 0x05,
        ReqADC = 0x06,
        AnsADC = 0x07,
        TriggerStart = 0x08,
        Ack = 0x09,
        Nack = 0x0A,
        CalStream = 0x0B,
        AddCalPoint = 0x0C,
        ClrCalTable = 0x0D,
        ReqCalTable = 0x0E,
        AnsCalTable = 0x0F,
        KeepTestAlive = 0x10,
        ResendData = 0x11,
        SetSampFreq = 0x12,
        ZeroCal = 0x13,
        StartMeasWCounter = 0x14,
        TriggerStartWCounter = 0x15,
        StreamWCounter = 0x16,
        StartMeasWNegative = 0x17,
        AddCalPointDirect = 0x18,
        StartMeasWCounterNegative = 0x19,
        GetUniqueID = 0x1A,
        AnsUniqueID = 0x1B,
        SetSerialNo = 0x1C,
        GetSerialNo = 0x1D,
        AnsSerialNo = 0x1E,
        GetDeviceType = 0x1F,
        AnsDeviceType = 0x20,
        StartBootMode = 0x21,
        FlashPwrLED = 0x23,
        ReqPlatformTable = 0x24,
        AnsPlatformTable = 0x25,
        RestartDevice = 0x26,
        GetSingleSample = 0x27,
        AnsSingleSample = 0x28,
        SetSerialBridge = 0x29,
        SetSettings = 0x2A,
        GetSettings = 0x2B,
        AnsSettings = 0x2C,
        SetPlateHWDetails = 0x2D,
        GetMeasMode = 0x2E,
        AnsMeasMode = 0x2F,
        StartMeasExt = 0x30,
        StreamDataExt = 0x31,
        StreamDataExtDelta = 0x32,
        GetComsStatus = 0x33,
        AnsComsStatus = 0x34,
        StartFWUpdate = 0x35,
        FWUpdateProgress = 0x36,
        GetPowerStatus = 0x3A,
        AnsPowerStatus = 0x3B,
        PowerControl = 0x40,
        ConfigureChannels = 0x50,
        AnsConfigureChannels = 0x51,
        DataStreamCheck = 0x52,
        StartMeasureCompact = 0x53,
        SetTest = 0x54,
        DeviceEvent = 0x55,
        SetDisplayUnits = 0x56,
        GetDeviceName = 0x5C,
        SetDeviceName = 0x5D,
        AnsDeviceName = 0x5E,
        FileTransferStart = 0x70,
        FileTransferData = 0x71,
        FileTransferEnd = 0x72,
        RawData = 0xFE,
        Any = 0xFF
    }

    /// <summary>
    /// String constants rather than an enum, matching the string-typed
    /// IDeviceProperties.ConnectionType.
    /// </summary>
    public static class ConnectionType
    {
        public const string USB = "USB";
        public const string BLE = "BLE";
    }

    /// <summary>
    /// The converter writes members by name, so renaming one changes the JSON produced and stops
    /// older JSON with the old name from being read.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DeviceType
    {
        None = 0x00,
        NordBord = 0x01,
        ForceFrame = 0x02,
        LorreTra = 0x03,
        LorreTraWireless = 0x04,
        DynaMo = 0x05,
        DynaMoLite = 0x06,
        DynaMoHome = 0x07,
        SmartSpeedPlus = 0x08,
        PRIRARELForce = 0x09,
        PRIRARELGrip = 0x0A,
        PRIRARELKinetic = 0x0B,
        Unknown = 0x63,
        MelvoZoLite = 0x64,
        MelvoZoMini = 0x65,
        NanoMelvoZo = 0x66,
        MSquared = 0x67,
        VFP = 0x68,
        ODMelvoZo = 0x69
    }

    public enum DeviceMode : byte
    {
        Normal = 0x00,
        Bootloader = 0x01,
        Standby = 0x02
    }

    public enum EmeddedFirmwareType : byte
    {
        Bluetooth = 0x00,
        Bootloader = 0x01
    }

    /// <summary>
    /// No explicit values, so members number from 0 in declaration order; inserting one in the
    /// middle renumbers every member after it.
    /// </summary>
    public enum DeviceFeature
    {
        GetCommsStatus,
        GetPowerStatus,
        BootDevice,
        MultiPlateBootloader,
        StartMeasuringExt,
        StartMeasuringCompact,
        PowerControl,
        SetTest,
        SetDisplayUnits,
        DeviceName
    }

    /// <summary>
    /// Byte constants rather than an enum, so any byte can be carried without a cast; UNDEFINED is
    /// 0.
    /// </summary>
    public static class BatteryType
    {
        public const byte UNDEFINED = 0x00;
        public const byte BT_86502P1S = 0x01;
        public const byte BT_SJYPN525060 = 0x02;
    }

    public enum BluetoothPHY : byte
    {
        OneMegabit = 0x01,
        TwoMegabit = 0x02
    }

    /// <summary>
    /// Flags: sources combine bitwise, e.g. External | USB = 0x03, so testing for one source needs
    /// a mask rather than an equality check.
    /// </summary>
    [Flags]
    public enum ChargeSource : byte
    {
        External = 0x01,
        USB = 0x02,
        SwitchingCharger = 0x04
    }

    public enum ChargerState : byte
    {
        Precharge = 0x00,
        Charging = 0x01,
        ChargeDone = 0x02,
        Fault = 0x03,
        Sleep = 0x04,
        NoCharger = 0x05,
        NotCharging = 0x06,
        ChargerAttachedPaused = 0x07
    }

    public enum BatteryState : byte
    {
        Unknown = 0x00,
        Fault = 0x01,
        Critical = 0x02,
        Low = 0x03,
        Good = 0x04,
        Full = 0x05,
        OutOfBounds = 0x06
    }

    /// <summary>
    /// Implicit values Newtons = 0, Kg = 1, lbs = 2 in a byte; reordering members changes these
    /// numbers.
    /// </summary>
    public enum DisplayUnits : byte
    {
        Newtons,
        Kg,
        lbs
    }
    /// <summary>
    /// UInt16-backed, with values grouped in tens: buttons 1 to 3, accessory changes 10 and 11,
    /// power-off 20 and 21; NoEvent is 0, the type's default.
    /// </summary>
    public enum DeviceEventType : UInt16
    {
        NoEvent = 0,
        Button1 = 1,
        Button2 = 2,
        Button3 = 3,
        LeftAccessoryChange = 10,
        RightAccessoryChange = 11,
        UserPowerOff = 20,
        IdlePowerOff = 21,
    }
    public static class DynaMoAccessory
    {
        public const byte None = 0;
        public const byte CurvedPad = 1;
        public const byte FlatPad = 2;
        public const byte PalmPad = 3;
        public const byte TensionLink = 4;
        public const byte GripInner = 5;
        public const byte GripOuter = 6;
    }

    public interface IDeviceProperties
    {
        string ConnectionType { get; }
        string ConnectionPort { get; }
        string DeviceId { get; }
        string DeviceName { get; }
        string DeviceDescription { get; }
        string DeviceImage { get; }
        IManufacturerData ManufacturerData { get; }
    }

    /// <summary>
    /// Disposable, so whoever owns an IDeviceIO must dispose it; Disconnected is a plain
    /// EventHandler that carries no details.
    /// </summary>
    public interface IDeviceIO : IDisposable
    {
        IDeviceProperties DeviceProperties { get; }
        int ReadTimeout { get; set; }
        event EventHandler Disconnected;
        bool IsOpen { get; }
        Task OpenAsync();
        Task CloseAsync();
        void SetDtrEnable(bool enable);
        Task FlushAsync(bool read = true, bool write = true);
        Task WriteAsync(byte[] data, CancellationToken cancellationToken = default(CancellationToken));
        int BytesAvailable { get; }
        byte PeekNextByte { get; }
        Task<int> ReadBytesAsync(byte[] buffer, int offset, int count, int timeoutOverride = -1, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// Boot-mode counterpart with its own DeviceProperties; UpdateFirmwareAsync takes the whole
    /// image as one byte array, with progress and cancellation both optional.
    /// </summary>
    public interface IBootDevice : IDisposable
    {
        IDeviceProperties DeviceProperties { get; }
        BootDeviceInfo DeviceInfo { get; }
        Task Close();
        Task InitialiseAsync();
        Task<string> GetChipIdAsync();
        Task<uint> GetAppChecksumAsync();
        Task StartBootMode();
        Task RestartDevice();
        Task ToggleDtrEnableAsync();
        Task<int> UpdateFirmwareAsync(byte[] firmwareImage, IProgress<int> progress = null, CancellationToken cancelToken = default(CancellationToken));
    }

    /// <summary>
    /// Each method takes one device and returns a device to use afterwards, of the same or the
    /// other kind, so callers should switch to the returned reference.
    /// </summary>
    public interface IDeviceRestartService
    {
        Task<IForceDevice> RestartForceDeviceAsync(IForceDevice forceDevice);
        Task<IForceDevice> RestartBootDeviceAsync(IBootDevice bootDevice);
        Task<IBootDevice> RebootToBootloaderModeAsync(IForceDevice forceDevice, int plateIndex);
    }

    /// <summary>
    /// Diagnostic hooks: traffic calls take an area label, the buffer already rendered as a string
    /// and a meaning string, while exceptions are passed as objects.
    /// </summary>
    public interface IDeviceMonitor
    {
        string Mode { get; }
        int Instance { get; }
        int Count { get; }

        bool IsOpen { get; }

        string Port { get; }
        ulong UniqueId { get; }
        string DeviceInfo { get; }

        void MonitorOpen(string port);
        void MonitorInit(ulong uniqueId, string deviceInfo);
        void MonitorClose();
        void MonitorAction(string area, string action, string message);
        void MonitorFlush(int bytesAvailable, string buffer, string meaning);
        void MonitorSend(string area, string buffer, string meaning);
        void MonitorRecv(string area, string buffer, string meaning);
        void MonitorException(string area, Exception ex);
    }

    public interface IDeviceMonitorFactory
    {
        IDeviceMonitor CreateDeviceMonitor(string mode, int instance);
    }

    /// <summary>
    /// IsDisposable tells the wrapping filter whether disposing this link is its job; the filters
    /// that wrap a link check it before calling Dispose.
    /// </summary>
    public interface IDeviceSampleFilter : IDisposable
    {
        bool IsDisposable { get; }
        event EventHandler<DeviceSamplesReceivedEventArgs> SamplesReceived;
        event EventHandler<DeviceSampleErrorEventArgs> SampleError;
    }

    /// <summary>
    /// Wraps a source in a filter chosen for the given device type, so the chain can differ per
    /// device.
    /// </summary>
    public interface IDeviceSampleFilterFactory
    {
        IDeviceSampleFilter CreateFilter(IDeviceSampleFilter source, DeviceType deviceType);
    }

    public interface IDeviceSampleFilterService : IDisposable
    {
        IForceDevice ForceDevice { get; set; }
        IDeviceSampleFilter Source { get; }
        IDeviceSampleFilter Filter { get; }
    }

    internal interface IDeviceFunctionsFactory
    {
        IDeviceFunctions CreateDeviceFunctions(DeviceType deviceType);
    }

    /// <summary>
    /// Obtained per DeviceType from IDeviceFunctionsFactory; the MS-suffixed members are timeouts
    /// and intervals, and SupportsFeature answers per DeviceFeature.
    /// </summary>
    internal interface IDeviceFunctions
    {
        int DefaultReadPacketRetryCount { get; }

        int CalibrateClearTimeoutMS { get; }
        int CalibratePointTimeoutMS { get; }
        int KeepAliveIntervalMS { get; }

        bool SupportsFeature(DeviceFeature feature);

        Task<byte> GetForceFrameDeviceTypeAsync();
        Task<List<PlateDetails>> GetPlatformTableAsync();
        void OnBeginMeasuring(DeviceCommand measureCommand, MeasureMode measureMode, bool keepAlive);
        void OnEndMeasuring();
        Task ZeroCalAsync(int plateIndex);
        Task ZeroCalChannelAsync(int channelIndex, int plateIndex);
        Task<PowerStatus> GetPowerStatusAsync(int plateIndex, IList<DischargeCurve> dischargeCurves);
        Task FlashPowerLEDAsync(int plateIndex, byte data);
        Task KeepTestAliveAsync();
        Task StopMeasuringAsync(bool isRetry);
        bool IsStopped(DeviceCommand deviceCommand);
        bool IsIgnore(DeviceCommand deviceCommand);
        Task RestartDeviceAsync();
    }

    internal interface IDeviceFunctionAccess
    {
        DeviceInfo DeviceInfo { get; }

        bool IsMeasuring { get; }

        /// <summary>
        /// Returns an IDisposable, so it fits a using block that scopes the locked section.
        /// </summary>
        Task<IDisposable> LockCommandAsync();

        /// <summary>
        /// The compiler fills caller with the calling member's name when it is omitted, so callers
        /// normally leave it out.
        /// </summary>
        Task SendCommandAsync(DeviceCommand command, byte[] data = null, [System.Runtime.CompilerServices.CallerMemberName]string caller = null);
        Task SendCommandAsync(DeviceCommand command, int plateIndex, byte[] data = null, [System.Runtime.CompilerServices.CallerMemberName]string caller = null);
        Task SendCommandAsync(DeviceCommand command, bool flushBuffers, int plateIndex, byte[] data = null, [System.Runtime.CompilerServices.CallerMemberName]string caller = null);
        Task<DeviceResponse> ReadPacketExpectedLengthAsync(DeviceCommand expectedCommand, int expectedDataLength, [System.Runtime.CompilerServices.CallerMemberName]string caller = null);
        /// <summary>
        /// retryPacketCount defaults to -1 when not given; ReadPacketExpectedLengthAsync also takes
        /// an expected data length alongside the expected command.
        /// </summary>
        Task<DeviceResponse> ReadPacketAsync(DeviceCommand expectedCommand, int retryPacketCount = -1, [System.Runtime.CompilerServices.CallerMemberName]string caller = null);

        Task<PowerStatus> GetPowerStatusUsingGetADCAsync(int plateIndex, IList<DischargeCurve> dischargeCurves);

        Task CloseAsync();
        Task StartBootModeAsync(int plateIndex);
    }
}
