using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Byte helpers for packets, logs and monitors. A count of -1 means the whole array.
    /// </summary>
    internal static class ByteArrayExtensions
    {
        public static string ToHexString(this byte[] data, int count = -1) => data.ToHexString("", count);

        public static string ToHexString(this byte[] data, string separator, int count = -1) =>
            String.Join(separator, data.Take(count < 0 ? data.Length : count).Select(b => b.ToString("x2")));

        /// <summary>
        /// Hex bytes separated by spaces, e.g. "02 02 00 00 ff 03".
        /// </summary>
        public static string ToDebugString(this byte[] data, int count = -1) => data.ToHexString(" ", count);

        /// <summary>
        /// Printable characters as they are, control characters as &lt;0x..&gt;, e.g. "CHIPID&lt;0x0d&gt;".
        /// </summary>
        public static string ToDebugASCIIString(this byte[] data) =>
            String.Concat(data.Select(b => b >= 0x20 && b < 0x7F ? ((char)b).ToString() : $"<0x{b:x2}>"));

        /// <summary>
        /// Two BCD digits, e.g. 0x21 gives 21.
        /// </summary>
        public static int ToIntFromBCD(this byte bcdByte) => ((bcdByte >> 4) * 10) + (bcdByte & 0x0F);

        public static byte[] Slice(this byte[] data, int index) => data.Skip(index).ToArray();
    }

    internal static class CollectionExtensions
    {
        public static void AddRangeIfNotNull<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null)
                list.AddRange(items);
        }

        /// <summary>
        /// Waits for the semaphore and returns a handle that releases it when disposed.
        /// </summary>
        public static async Task<IDisposable> UseWaitAsync(this SemaphoreSlim semaphore, CancellationToken cancellationToken = default(CancellationToken))
        {
            await semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new SemaphoreRelease(semaphore);
        }

        private sealed class SemaphoreRelease : IDisposable
        {
            private SemaphoreSlim semaphore;

            public SemaphoreRelease(SemaphoreSlim semaphore) => this.semaphore = semaphore;

            public void Dispose() => Interlocked.Exchange(ref semaphore, null)?.Release();
        }
    }

    internal static class DeviceSampleExtensions
    {
        /// <summary>
        /// The sample with the marker added to its markers.
        /// </summary>
        public static DeviceSampleExt ToDeviceSampleMarker(this DeviceSample sample, SampleMarker marker)
        {
            var result = sample as DeviceSampleExt ?? new DeviceSampleExt(sample);
            result.SampleMarkers = (result.SampleMarkers ?? new SampleMarker[0]).Concat(new[] { marker }).ToArray();
            return result;
        }
    }

    public static class VersionByteExtensions
    {
        /// <summary>
        /// A version byte holds the major in its upper nibble and the minor in its lower one.
        /// </summary>
        public static VersionNumber ToVersionNumber(this byte versionByte, string id) => new VersionNumber(id, versionByte);

        /// <summary>
        /// e.g. 0x13 gives "1.3".
        /// </summary>
        public static string ToVersionString(this byte versionByte) => new VersionNumber("", versionByte).ToMajorMinorString();

        /// <summary>
        /// Inverse of <see cref="ToVersionNumber"/>; an unset version gives 0.
        /// </summary>
        public static byte ToVersionByte(this VersionNumber version) => version.IsSet ? (byte)((version.Major << 4) | (version.Minor & 0x0F)) : (byte)0;
    }

    public static class DeviceTypeExtensions
    {
        /// <summary>
        /// Nordic UART service: commands are written to RX and replies notified on TX.
        /// </summary>
        private static readonly BLEDeviceConfig NordicUartConfig = new BLEDeviceConfig
        {
            ServiceId = new Guid("6e400001-b5a3-f393-e0a9-e50e24dcca9e"),
            WriteCharacteristicId = new Guid("6e400002-b5a3-f393-e0a9-e50e24dcca9e"),
            ReadCharacteristicId = new Guid("6e400003-b5a3-f393-e0a9-e50e24dcca9e"),
            DeviceName = ""
        };

        /// <summary>
        /// Older devices carry a 4 digit BCD serial number, the nRF based ones a 32 bit number.
        /// </summary>
        public static bool UsesBCDEncodedSerialNumber(this DeviceType deviceType) =>
            deviceType != DeviceType.DynaMo && deviceType != DeviceType.DynaMoLite && deviceType != DeviceType.DynaMoHome && deviceType != DeviceType.SmartSpeedPlus;

        /// <summary>
        /// Devices with attachable accessories (pads, foot plates, grips).
        /// </summary>
        public static bool UsesAccessories(this DeviceType deviceType) =>
            deviceType == DeviceType.ForceFrame || deviceType == DeviceType.DynaMo || deviceType == DeviceType.DynaMoLite || deviceType == DeviceType.DynaMoHome;

        /// <summary>
        /// The wireless adapter reports the RF channel it uses with its plates.
        /// </summary>
        public static bool UsesPlatformTableChannel(this DeviceType deviceType) => deviceType == DeviceType.LorreTraWireless;

        /// <summary>
        /// BLE discovery settings, one per distinct service; all force devices use the Nordic UART
        /// service, so any set of device types (or none, meaning all) gives that one config.
        /// </summary>
        public static IEnumerable<BLEDeviceConfig> DefaultDeviceBLEConfig(this DeviceType[] deviceTypes) => new[] { NordicUartConfig };

        public static DeviceType ToDeviceType(this PlateType plateType)
        {
            switch (plateType)
            {
                case PlateType.DynaMo: return DeviceType.DynaMo;
                case PlateType.DynaMoLite: return DeviceType.DynaMoLite;
                case PlateType.DynaMoHome: return DeviceType.DynaMoHome;
                case PlateType.SmartSpeedPlus: return DeviceType.SmartSpeedPlus;
                case PlateType.Wireless: return DeviceType.LorreTraWireless;
                case PlateType.Unknown: return DeviceType.Unknown;
                default: return DeviceType.LorreTra;
            }
        }

        /// <summary>
        /// e.g. plate type 0x06 gives "FP06".
        /// </summary>
        public static string ToDeviceTypeIdString(this PlateType plateType) => $"FP{(byte)plateType:X2}";

        /// <summary>
        /// Packets the device sends on its own, not as the reply to a command.
        /// </summary>
        public static bool IsUnsolicited(this DeviceCommand command) =>
            command == DeviceCommand.DeviceEvent || command == DeviceCommand.AnsComsStatus || command == DeviceCommand.Stopped;

        public static bool IsStreamData(this DeviceCommand command) =>
            command == DeviceCommand.Stream || command == DeviceCommand.StreamWCounter || command == DeviceCommand.StreamDataExt ||
            command == DeviceCommand.StreamDataExtDelta || command == DeviceCommand.CalStream || command == DeviceCommand.DataStreamCheck ||
            command == DeviceCommand.RawData;
    }
}
