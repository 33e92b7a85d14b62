// Stand-in for the WinRT Bluetooth LE API (Windows.Devices.Bluetooth*) with the members that
// Prirarel.ForceDevice.Sdk calls. This machine has no Bluetooth radio: the advertisement watcher
// starts and stops but hears no advertisements, and no device is found by address or id.
using System;
using System.Collections.Generic;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothCacheMode
    {
        Cached = 0,
        Uncached = 1
    }

    public enum BluetoothConnectionStatus
    {
        Disconnected = 0,
        Connected = 1
    }

    public sealed class BluetoothLEDevice : IDisposable
    {
        private BluetoothLEDevice() { }

        public string DeviceId { get; private set; }
        public string Name { get; private set; }
        public ulong BluetoothAddress { get; private set; }
        /// <summary>
        /// Always Disconnected in this stub, unlike WinRT, which reports the link's current state.
        /// </summary>
        public BluetoothConnectionStatus ConnectionStatus => BluetoothConnectionStatus.Disconnected;

        /// <summary>
        /// Never raised in this stub.
        /// </summary>
        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        /// <summary>
        /// Completes at once with null for every address. WinRT gives null only when no device is
        /// found.
        /// </summary>
        public static IAsyncOperation<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress) => new CompletedOperation<BluetoothLEDevice>(null);

        public static IAsyncOperation<BluetoothLEDevice> FromIdAsync(string deviceId) => new CompletedOperation<BluetoothLEDevice>(null);

        public IAsyncOperation<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid) => GetGattServicesForUuidAsync(serviceUuid, BluetoothCacheMode.Cached);

        /// <summary>
        /// Completes at once with Unreachable and no services, whatever the uuid or cache mode,
        /// unlike WinRT, which queries the device.
        /// </summary>
        public IAsyncOperation<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid, BluetoothCacheMode cacheMode) =>
            new CompletedOperation<GattDeviceServicesResult>(new GattDeviceServicesResult(GattCommunicationStatus.Unreachable, new GattDeviceService[0]));

        public void Dispose() { }
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEScanningMode
    {
        Passive = 0,
        Active = 1
    }

    public enum BluetoothLEAdvertisementType
    {
        ConnectableUndirected = 0,
        ConnectableDirected = 1,
        ScannableUndirected = 2,
        NonConnectableUndirected = 3,
        ScanResponse = 4
    }

    public sealed class BluetoothLEManufacturerData
    {
        public ushort CompanyId { get; set; }
        public IBuffer Data { get; set; }
    }

    public sealed class BluetoothLEAdvertisement
    {
        public IList<Guid> ServiceUuids { get; } = new List<Guid>();
        public IList<BluetoothLEManufacturerData> ManufacturerData { get; } = new List<BluetoothLEManufacturerData>();

        public IReadOnlyList<BluetoothLEManufacturerData> GetManufacturerDataByCompanyId(ushort companyId) =>
            ((List<BluetoothLEManufacturerData>)ManufacturerData).FindAll(d => d.CompanyId == companyId);
    }

    public sealed class BluetoothLEAdvertisementReceivedEventArgs
    {
        public BluetoothLEAdvertisementType AdvertisementType { get; set; }
        public ulong BluetoothAddress { get; set; }
        public BluetoothLEAdvertisement Advertisement { get; set; }
    }

    public sealed class BluetoothLEAdvertisementWatcher
    {
        public BluetoothLEScanningMode ScanningMode { get; set; }

        /// <summary>
        /// Never raised in this stub, since Start does nothing.
        /// </summary>
        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        /// <summary>Starts listening; with no radio nothing is ever received.</summary>
        public void Start() { }

        public void Stop() { }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success = 0,
        Unreachable = 1,
        ProtocolError = 2,
        AccessDenied = 3
    }

    [Flags]
    public enum GattCharacteristicProperties : uint
    {
        None = 0,
        Read = 2,
        WriteWithoutResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32
    }

    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None = 0,
        Notify = 1,
        Indicate = 2
    }

    public sealed class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(GattCommunicationStatus status, IReadOnlyList<GattDeviceService> services)
        {
            Status = status;
            Services = services;
        }

        public GattCommunicationStatus Status { get; }
        public IReadOnlyList<GattDeviceService> Services { get; }
    }

    public sealed class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(GattCommunicationStatus status, IReadOnlyList<GattCharacteristic> characteristics)
        {
            Status = status;
            Characteristics = characteristics;
        }

        public GattCommunicationStatus Status { get; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }

    public sealed class GattReadResult
    {
        public GattCommunicationStatus Status { get; set; }
        public IBuffer Value { get; set; }
    }

    public sealed class GattValueChangedEventArgs
    {
        public IBuffer CharacteristicValue { get; set; }
    }

    public sealed class GattDeviceService
    {
        private GattDeviceService() { }

        public Guid Uuid { get; private set; }

        public IAsyncOperation<GattCharacteristicsResult> GetCharacteristicsAsync(BluetoothCacheMode cacheMode) =>
            new CompletedOperation<GattCharacteristicsResult>(new GattCharacteristicsResult(GattCommunicationStatus.Unreachable, new GattCharacteristic[0]));

        /// <summary>
        /// Ignores the uuid and gives the same Unreachable, empty result as
        /// GetCharacteristicsAsync.
        /// </summary>
        public IAsyncOperation<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid, BluetoothCacheMode cacheMode) =>
            GetCharacteristicsAsync(cacheMode);
    }

    public sealed class GattCharacteristic
    {
        private GattCharacteristic() { }

        public Guid Uuid { get; private set; }
        public GattCharacteristicProperties CharacteristicProperties { get; private set; }

        /// <summary>
        /// Never raised in this stub.
        /// </summary>
        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Writes nothing and completes with Unreachable. The read and the descriptor write below
        /// also give Unreachable, and the read's Value stays null.
        /// </summary>
        public IAsyncOperation<GattCommunicationStatus> WriteValueAsync(IBuffer value) => new CompletedOperation<GattCommunicationStatus>(GattCommunicationStatus.Unreachable);

        public IAsyncOperation<GattReadResult> ReadValueAsync() =>
            new CompletedOperation<GattReadResult>(new GattReadResult { Status = GattCommunicationStatus.Unreachable });

        public IAsyncOperation<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue) =>
            new CompletedOperation<GattCommunicationStatus>(GattCommunicationStatus.Unreachable);
    }
}
