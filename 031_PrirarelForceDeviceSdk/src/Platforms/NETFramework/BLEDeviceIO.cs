/*
 * Presents a Windows Bluetooth LE device as the SDK's byte-stream device interface. Opening looks
 * the device up by its id, finds the configured GATT service and its read and write
 * characteristics, and turns on notifications for the read characteristic. Each notification
 * payload is appended to an incoming buffer under a lock, and reads move that data into a separate
 * read buffer before copying the requested bytes out. Writes send a whole byte array as one
 * characteristic write. A reported disconnect closes the stream and raises Disconnected. OpenAsync
 * must succeed before reads or writes, which otherwise throw InvalidOperationException.
 */
namespace Prirarel.ForceDevice.Sdk.Platforms.NETFramework {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;
    using System.Threading.Tasks;
    using Serilog;
    using Prirarel.ForceDevice.Sdk.Exceptions;
    using Windows.Devices.Bluetooth;
    using Windows.Devices.Bluetooth.GenericAttributeProfile;
    using Windows.Storage.Streams;

    public partial class BLEDeviceIO : IDeviceIO {
        private readonly BLEDeviceConfig _deviceConfig;
        private string _deviceId;
        private ulong _deviceAddress;

        /// <summary>
        /// Assigned only after a successful open, so connection status changes can be watched; the
        /// status handler ignores events while this is null.
        /// </summary>
        private BluetoothLEDevice _device;

        /// <summary>
        /// Non-null exactly when IsOpen is true; _OpenAsync assigns it after the characteristic
        /// lookups succeed but before notifications are enabled.
        /// </summary>
        private GattCharacteristic _readCharacteristic;
        private GattCharacteristic _writeCharacteristic;

        private readonly ILogger _logger = Log.ForContext<BLEDeviceIO>();
        /// <summary>
        /// _readBuffer is consumed by PopBytes on the reading side, while _incomingBuffer is filled
        /// by the notification handler; only the incoming list is guarded by _incomingLock, so the
        /// handler never touches the list a reader is copying from.
        /// </summary>
        private List<byte> _readBuffer = new List<byte>();
        private List<byte> _incomingBuffer = new List<byte>();
        private readonly object _incomingLock = new object();
        private byte[] _peekBuffer = new byte[1];
        /// <summary>
        /// These counters mirror the two lists' lengths, so BytesAvailable can be checked without
        /// taking the lock.
        /// </summary>
        private volatile int _readBytesAvailable;
        private volatile int _incomingBytesAvailable;

        private System.Timers.Timer _acquireTimer;

        /// <summary>
        /// In milliseconds. ReadBytesAsync uses it when no positive override is given, and Flush
        /// uses it as its overall limit.
        /// </summary>
        public int ReadTimeout { get; set; } = 2000;

        private bool _isDisposed;

        private Stopwatch _readStopwatch = Stopwatch.StartNew();

        public IDeviceProperties DeviceProperties { get; private set; }

        public int BytesAvailable => _readBytesAvailable + _incomingBytesAvailable;

        public byte PeekNextByte {
            get {
                // Copies the first buffered byte without removing it, so a following read still
                // returns it.
                PopBytes(_peekBuffer, 0, 1, false);
                return _peekBuffer[0];
            }
        }

        public bool IsOpen => _readCharacteristic != null;

        public event EventHandler Disconnected;

        /// <summary>
        /// The id and address are captured up front because each open attempt looks the device up
        /// again by id. Manufacturer data is decoded once into the properties object.
        /// </summary>
        public BLEDeviceIO(BluetoothLEDevice device, byte[] manufacturerData, BLEDeviceConfig deviceConfig) {
            if (device == null) { throw new ArgumentNullException(nameof(device)); }

            _deviceConfig = deviceConfig ?? throw new ArgumentNullException(nameof(deviceConfig));
            _deviceId = device.DeviceId;
            _deviceAddress = device.BluetoothAddress;

            this.DeviceProperties = new BLEDeviceProperties() {
                DeviceId = device.DeviceId,
                DeviceName = device.Name,
                DeviceDescription = "",
                ConnectionPort = null,
                ManufacturerData = ManufacturerDataBLE.Decode(manufacturerData),
            };
        }

        /// <summary>
        /// Both the finalizer and Dispose go through Dispose(bool), which closes the connection
        /// only once.
        /// </summary>
        ~BLEDeviceIO() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
        }

        public Task OpenAsync() {
            return this._OpenAsync();
        }

        public Task CloseAsync() {
            this.Close();
            return Task.CompletedTask;
        }

        public void SetDtrEnable(bool enable) {
            _logger.Debug("BLEDeviceIO: Ignoring SetDtrEnable({Enable})", enable);
        }

        /// <summary>
        /// Wraps the bytes in a WinRT buffer through DataWriter and writes them in a single call.
        /// Any failure, including a non-Success GATT status, is logged and rethrown as a
        /// DeviceIOException that names the device and keeps the original exception as its inner
        /// exception.
        /// </summary>
        public async Task WriteAsync(byte[] data, CancellationToken cancellationToken = default(CancellationToken)) {
            if (!IsOpen) { throw new InvalidOperationException("BLEDeviceIO.DataWrite failed - data stream is not open"); }

            _logger.Debug("BLEDeviceIO: {DeviceId} Data Write - 0x" + data.ToHexString("", -1), _deviceId);

            try {
                var writer = new DataWriter();
                writer.WriteBytes(data);
                var buffer = writer.DetachBuffer();

                var result = await _writeCharacteristic.WriteValueAsync(buffer).AsTask().ConfigureAwait(false);

                if (result != GattCommunicationStatus.Success) { throw new DeviceIOException(result.ToString()); }
            } catch (Exception e) {
                _logger.Error("BLEDeviceIO.DataWrite [{DeviceName}] failed - {ErrorMessage}", this.DeviceProperties.DeviceName, e.Message);
                throw new DeviceIOException("BLEDeviceIO.DataWrite [" + this.DeviceProperties.DeviceName + "] failed - " + e.Message, e);
            }
        }

        /// <summary>
        /// Polls every 2 ms until at least count bytes are buffered, then returns exactly count; it
        /// never returns a partial read. A positive timeoutOverride replaces ReadTimeout, so the
        /// default of -1 gives 2000 ms. When the time runs out, a ReadTimeoutException is thrown.
        /// </summary>
        public async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count, int timeoutOverride = -1, CancellationToken cancellationToken = default(CancellationToken)) {
            if (!IsOpen) { throw new InvalidOperationException("Unable to read from device - data stream is not open"); }

            var timeout = (timeoutOverride > 0) ? timeoutOverride : ReadTimeout;
            var stopwatch = Stopwatch.StartNew();

            while (stopwatch.ElapsedMilliseconds < timeout && !cancellationToken.IsCancellationRequested) {
                if (BytesAvailable >= count) {
                    // If PopBytes returns 0, the loop tries again at once without delaying.
                    if (PopBytes(buffer, offset, count) == count) { return count; }
                } else {
                    await Task.Delay(2).ConfigureAwait(false);
                }

                // Cancellation seen after a poll throws OperationCanceledException here. A token
                // that is already cancelled on entry skips the loop and ends in
                // ReadTimeoutException instead.
                cancellationToken.ThrowIfCancellationRequested();
            }

            throw new ReadTimeoutException("Timeout during read from bluetooth device");
        }

        public Task FlushAsync(bool read = true, bool write = true) {
            Flush(read, write);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Discards buffered input until no data has been seen for 250 ms, or until ReadTimeout
        /// elapses overall. For example, if bytes arrive every 100 ms, the quiet window keeps
        /// restarting and the loop ends only at ReadTimeout; with an idle device it returns after
        /// about 250 ms of 10 ms sleeps. Does nothing when the device is not open.
        /// </summary>
        public void Flush(bool read = true, bool write = true) {
            if (!IsOpen) {
                return;
            }

            var stopwatch = Stopwatch.StartNew();
            long flushStartTime = 0;
            int totalFlushed = 0;

            while (stopwatch.ElapsedMilliseconds < ReadTimeout && (stopwatch.ElapsedMilliseconds - flushStartTime) < 250) {
                if (BytesAvailable > 0) {
                    // The incoming list is cleared under the lock, so a notification arriving at
                    // the same time is either cleared here or seen on the next pass.
                    lock (_incomingLock)
                    {
                        _incomingBuffer.Clear();
                        _incomingBytesAvailable = 0;
                    }

                    Interlocked.Exchange(ref _readBytesAvailable, 0);
                    totalFlushed += _readBuffer.Count;
                    _readBuffer.Clear();
                    // Restarts the 250 ms quiet window from the moment the last data was
                    // discarded.
                    flushStartTime = stopwatch.ElapsedMilliseconds;
                    continue;
                } else {
                    Thread.Sleep(10);
                }
            }

            _logger.Debug($"BLEDeviceIO.FlushDataRead flushed {totalFlushed} bytes in {stopwatch.ElapsedMilliseconds}ms");
        }

        protected virtual void Dispose(bool disposing) {
            if (!_isDisposed) {
                Close();
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Repeats the whole lookup until the read characteristic is set. Each failed attempt
        /// closes the stream and disposes the device it obtained, and the third failure throws a
        /// DeviceIOException wrapping that attempt's error. Uncached queries make every attempt ask
        /// the device instead of reusing the system's GATT cache.
        /// </summary>
        private async Task<bool> _OpenAsync() {
            int failures = 0;

            while (!IsOpen) {
                BluetoothLEDevice device = null;

                try {
                    device = await BluetoothLEDevice.FromIdAsync(_deviceId).AsTask().ConfigureAwait(false);

                    if (device == null) {
                        throw new DeviceIOException("Unable to find Bluetooth device " + _deviceId);
                    }

                    _logger.Debug("BLEDeviceIO.Open " + this.DeviceProperties.DeviceName + " (" + _deviceId + ") - querying GATT services");

                    var serviceStatus = await device.GetGattServicesForUuidAsync(_deviceConfig.ServiceId, BluetoothCacheMode.Uncached).AsTask().ConfigureAwait(false);

                    if (serviceStatus.Status != GattCommunicationStatus.Success) {
                        throw new DeviceIOException($"BTLE service query failed for {_deviceConfig.ServiceId} - {serviceStatus.Status}");
                    }

                    var service = serviceStatus.Services.FirstOrDefault();

                    if (service == null) { throw new DeviceIOException("Service query failed - no supported services found"); }

                    _logger.Debug($"Found BTLE device {_deviceId} GATT service {service.Uuid}");

                    var characteristicsStatus = await service.GetCharacteristicsAsync(BluetoothCacheMode.Uncached).AsTask().ConfigureAwait(false);

                    if (characteristicsStatus.Status != GattCommunicationStatus.Success) {
                        throw new DeviceIOException($"Characteristics query failed - {characteristicsStatus.Status}");
                    }

                    // Logs every characteristic of the service for diagnostics; the needed ones
                    // are then looked up by their configured UUIDs.
                    foreach(var ch in characteristicsStatus.Characteristics) {
                        _logger.Debug($"Service {service.Uuid} GATT characteristic {ch.Uuid} {ch.CharacteristicProperties}");
                    }

                    var readCharacteristicStatus = await service.GetCharacteristicsForUuidAsync(_deviceConfig.ReadCharacteristicId, BluetoothCacheMode.Uncached).AsTask().ConfigureAwait(false);

                    if (readCharacteristicStatus.Status != GattCommunicationStatus.Success) {
                        throw new DeviceIOException($"Read characteristic query failed for {_deviceConfig.ReadCharacteristicId} - {readCharacteristicStatus.Status}");
                    }

                    if (readCharacteristicStatus.Characteristics?.Any() != true) {
                        throw new DeviceIOException($"Read characteristic {_deviceConfig.ReadCharacteristicId} not found on device");
                    }

                    var writeCharacteristicStatus = await service.GetCharacteristicsForUuidAsync(_deviceConfig.WriteCharacteristicId, BluetoothCacheMode.Uncached).AsTask().ConfigureAwait(false);

                    if (writeCharacteristicStatus.Status != GattCommunicationStatus.Success) {
                        throw new DeviceIOException($"Write characteristic query failed for {_deviceConfig.WriteCharacteristicId} - {writeCharacteristicStatus.Status}");
                    }

                    if (writeCharacteristicStatus.Characteristics?.Any() != true) {
                        throw new DeviceIOException($"Write characteristic {_deviceConfig.WriteCharacteristicId} not found on device");
                    }

                    // _device is assigned only after both characteristics have been found.
                    _device = device;
                    _device.ConnectionStatusChanged += Device_ConnectionStatusChanged;

                    _readCharacteristic = readCharacteristicStatus.Characteristics.FirstOrDefault();

                    // Writing Notify to the client configuration descriptor makes the device push
                    // data; without it, ValueChanged would not fire.
                    var notifyStatus = await _readCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify).AsTask().ConfigureAwait(false);

                    if (notifyStatus != GattCommunicationStatus.Success) {
                        throw new DeviceIOException($"Enabling notifications failed - {notifyStatus}");
                    }

                    _readCharacteristic.ValueChanged += CharRead_ValueChanged;

                    _writeCharacteristic = writeCharacteristicStatus.Characteristics.FirstOrDefault();

                    _logger.Debug("Successfully opened device " + this.DeviceProperties.DeviceName);

                    return true;
                } catch (Exception e) {
                    this.Close();
                    device?.Dispose();
                    device = null;

                    // The pre-increment makes the logged retry number start at 1.
                    _logger.Debug("BLEDeviceIO.Open [{DeviceName}] failed ({Retry}) - {ErrorMessage}", this.DeviceProperties.DeviceName, + (++failures), e.Message);

                    if (failures  == 3) {
                        throw new DeviceIOException("BLEDeviceIO.Open [" + this.DeviceProperties.DeviceName + "] failed - " + e.Message, e);
                    }
                }
            }

            return IsOpen;
        }

        /// <summary>
        /// Reads the status from the stored device rather than from the sender argument. On
        /// Disconnected, Close runs before Disconnected is raised.
        /// </summary>
        private void Device_ConnectionStatusChanged(BluetoothLEDevice device, object args) {
            if (_device == null) {
                return;
            }

            var status = _device.ConnectionStatus;

            _logger.Information("Connection status changed: {ConnectionStatus}", status);

            if (status == BluetoothConnectionStatus.Disconnected) {
                Close();
                Disconnected?.Invoke(this, EventArgs.Empty);
                return;
            }
        }

        /// <summary>
        /// Runs on a WinRT callback for each notification. The payload is copied into a new array
        /// and appended under _incomingLock, so it cannot interleave with PopBytes swapping the
        /// list out.
        /// </summary>
        private void CharRead_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) {
            var dataReader = DataReader.FromBuffer(args.CharacteristicValue);
            // This exception is thrown inside the event callback, not to a reader.
            if (args.CharacteristicValue.Length != dataReader.UnconsumedBufferLength) {
                throw new Exception("CharRead_ValueChanged args.CharacteristicValue.Length != reader.UnconsumedBufferLength !!");
            }
            byte[] data = new byte[dataReader.UnconsumedBufferLength];
            dataReader.ReadBytes(data);

            lock (_incomingLock) {
                _incomingBuffer.AddRange(data);
                _incomingBytesAvailable += data.Length;
            }
        }

        /// <summary>
        /// Returns count after copying the oldest bytes, or 0 when fewer than count are buffered,
        /// leaving everything in place. When the read buffer alone is short, the whole incoming
        /// list is merged into it first. Example: with 3 bytes in the read buffer, 5 incoming and
        /// count 6, the merge gives 8 bytes, six are copied and removed, and 2 remain. With
        /// removePoppedBytes false the bytes are only copied, as PeekNextByte needs.
        /// </summary>
        private int PopBytes(byte[] buffer, int offset, int count, bool removePoppedBytes = true) {
            if (BytesAvailable < count) { return 0; }

            if (_readBytesAvailable < count) {
                List<byte> incomingBuffer = null;

                lock (_incomingLock) {
                    // Swapping the reference instead of copying keeps the lock held only briefly;
                    // the notification handler then appends to the fresh list.
                    incomingBuffer = _incomingBuffer;
                    _incomingBuffer = new List<byte>();
                    _incomingBytesAvailable = 0;
                }

                _readBuffer.AddRange(incomingBuffer);
                Interlocked.Add(ref _readBytesAvailable, incomingBuffer.Count);
            }

            if (_readBuffer.Count < count) { return 0; }

            _readBuffer.CopyTo(0, buffer, offset, count);

            if (removePoppedBytes) {
                Interlocked.Add(ref _readBytesAvailable, -count);
                _readBuffer.RemoveRange(0, count);
            }

            return count;
        }

        /// <summary>
        /// Sets up a polling alternative to notifications: a one-shot 10 ms timer that reads the
        /// characteristic value and re-arms itself after each read, so reads never overlap. A
        /// second call while a timer exists does nothing.
        /// </summary>
        private void StartAcquire() {
            if (_acquireTimer != null) {
                return;
            }

            _acquireTimer = new System.Timers.Timer(10);
            _acquireTimer.Elapsed += OnAcquireTimerElapsed;
            _acquireTimer.AutoReset = false;
            _acquireTimer.Enabled = true;
            _acquireTimer.Start();
        }

        /// <summary>
        /// Setting the field to null also stops the re-arm at the end of a read already in
        /// progress.
        /// </summary>
        private void StopAcquire() {
            _acquireTimer?.Stop();
            _acquireTimer?.Dispose();
            _acquireTimer = null;
        }

        /// <summary>
        /// Declared async void because it is a timer event handler. Successful reads are appended
        /// straight to _readBuffer and counted, bypassing the incoming buffer; failed reads are
        /// dropped without logging before the timer is re-armed.
        /// </summary>
        private async void OnAcquireTimerElapsed(Object source, System.Timers.ElapsedEventArgs e) {
            var responseStatus = await _readCharacteristic.ReadValueAsync().AsTask().ConfigureAwait(false);

            if (responseStatus.Status == GattCommunicationStatus.Success) {
                byte[] data = responseStatus.Value.ToArray();
                _logger.Debug("BLEDeviceIO.OnAcquireTimerElapsed - {DataLength} bytes available", data.Length);
                lock (_readBuffer) {
                    _readBuffer.AddRange(data);
                    Interlocked.Add(ref _readBytesAvailable, data.Length);
                }
            }

            _acquireTimer?.Start();
        }

    }
}
