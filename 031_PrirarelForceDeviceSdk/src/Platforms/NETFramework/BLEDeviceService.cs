/*
 * Scans for Bluetooth LE advertisements with the Windows advertisement watcher and turns matching
 * devices into BLEDeviceIO objects. FindConnectedDevicesAsync clears earlier results, starts the
 * watcher through StartMonitor, then polls every 250 ms until a time limit ends the scan, and
 * returns the devices collected. AdvertisementWatcher_Received runs for each advertisement: it
 * caches manufacturer data from connectable adverts, and for scan responses whose first service
 * UUID matches a configured device type it calls FilterAndCreateDeviceAsync to open and check the
 * device. The polling loop and the handler share _deviceAddInProgress, which keeps the scan open
 * while a device is being created, and _scanInactivityStopwatch, which is restarted after each
 * creation attempt.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Prirarel.ForceDevice.Sdk.Platforms.NETFramework {
  public partial class BLEDeviceService {
    private readonly ILogger _logger = Log.ForContext<BLEDeviceService>();

    /// <summary>
    /// Time of the last handled scan response per address, used to ignore repeats within 10
    /// seconds; the handler locks it because adverts can arrive concurrently.
    /// </summary>
    private Dictionary<ulong, DateTime> _deviceLastAdvert = new Dictionary<ulong, DateTime>();

    /// <summary>
    /// First non-empty manufacturer data seen per address from a connectable undirected advert,
    /// later handed to the created device; cleared by StartMonitor.
    /// </summary>
    private ConcurrentDictionary<ulong, byte[]> _deviceManufacturerData = new ConcurrentDictionary<ulong, byte[]>();

    /// <summary>
    /// Addresses whose device creation is running; while it is non-empty the scan loop will not
    /// end.
    /// </summary>
    private ConcurrentDictionary<ulong, CancellationTokenSource> _deviceAddInProgress =
      new ConcurrentDictionary<ulong, CancellationTokenSource>();

    /// <summary>
    /// Milliseconds without a finished creation attempt after which a one-shot scan ends.
    /// </summary>
    private const long MIN_DISCOVER_TIME = 2500L;

    /// <summary>
    /// Scan length in milliseconds used when findTimeout is negative.
    /// </summary>
    private const long MAX_DISCOVER_TIME = 10000L;

    private const int MIN_ADVERT_PERIOD = 10;

    private BluetoothLEAdvertisementWatcher _advertisementWatcher;

    /// <summary>
    /// Devices found in the current scan, keyed by Bluetooth address; adds and disposal lock it.
    /// </summary>
    private Dictionary<ulong, BLEDeviceIO> _discoveredDevices = new Dictionary<ulong, BLEDeviceIO>();

    /// <summary>
    /// Configs for the requested device types keyed by GATT service UUID, built by StartMonitor.
    /// </summary>
    private Dictionary<Guid, BLEDeviceConfig> _discoverServiceConfigs;

    private Stopwatch _scanInactivityStopwatch;

    public bool IsMonitoring {
      get { return _advertisementWatcher != null; }
    }

    public event Func<object, BLEDeviceDiscoveredEventArgs, Task> BLEDeviceDiscoveredAsync;

    public async Task<List<BLEDeviceIO>> FindConnectedDevicesAsync(
      DeviceType[] deviceTypes, int findTimeout, CancellationToken cancelToken) {
      if (IsMonitoring) {
        throw new InvalidOperationException("A bluetooth scan is currently in progress");
      }

      // Example: findTimeout -1 gives a one-shot scan that ends after 2500 ms with no finished
      // attempt or after 10000 ms; findTimeout 5000 ends only after 5000 ms, with no inactivity
      // check.
      long maxDiscoverTime = findTimeout < 0 ? MAX_DISCOVER_TIME : findTimeout;
      bool isOneShotScan = findTimeout < 0;

      _discoveredDevices.Clear();

      StartMonitor(deviceTypes);

      try {
        Stopwatch scanDurationStopwatch = Stopwatch.StartNew();
        _scanInactivityStopwatch = Stopwatch.StartNew();

        // Cancellation leaves the loop normally, so devices found so far are still returned.
        while (!cancelToken.IsCancellationRequested) {
          await Task.Delay(250).ConfigureAwait(continueOnCapturedContext: false);

          // Both exits require no creation in progress, so a scan can run past its limit while a
          // device is still being opened.
          if ((_deviceAddInProgress.Count == 0
               && scanDurationStopwatch.ElapsedMilliseconds > maxDiscoverTime)
              || (isOneShotScan
                  && _deviceAddInProgress.Count == 0
                  && _scanInactivityStopwatch.ElapsedMilliseconds > MIN_DISCOVER_TIME)) {
            break;
          }
        }

        _scanInactivityStopwatch.Stop();

        StopMonitor();

        _logger.Information($"Discovered {_discoveredDevices.Count} devices in {scanDurationStopwatch.ElapsedMilliseconds}ms");

        List<BLEDeviceIO> devices = _discoveredDevices.Values.ToList();

        // The returned devices now belong to the caller and are not disposed here, unlike the
        // error path.
        _discoveredDevices.Clear();

        return devices;
      }
      catch (Exception e) {
        StopMonitor();
        ResetDiscoveredDevices();

        throw new ForceDeviceException($"Error checking for Bluetooth devices - {e.Message}", e);
      }
    }

    private void StartMonitor(DeviceType[] deviceTypes) {
      if (IsMonitoring) {
        return;
      }

      _logger.Debug("BLEDeviceService.StartMonitor - Starting AdvertisementWatcher");

      // ToDictionary throws if two configs share a ServiceId.
      _discoverServiceConfigs = deviceTypes.DefaultDeviceBLEConfig().ToDictionary(c => c.ServiceId);

      _deviceAddInProgress.Clear();
      _deviceManufacturerData.Clear();

      try {
        // Active mode asks devices for scan responses, the only advert type that leads to device
        // creation below.
        _advertisementWatcher = new BluetoothLEAdvertisementWatcher {
                                                                      ScanningMode =
                                                                        BluetoothLEScanningMode.Active
                                                                    };
        _advertisementWatcher.Received += AdvertisementWatcher_Received;
        _advertisementWatcher.Start();
      }
      catch (Exception e) {
        StopMonitor();

        _logger.Error("AdvertisementWatcher.Start failed - " + e.Message);

        throw new ForceDeviceException("Bluetooth scan did not start - please enable Bluetooth or "
                                       + "select connection type 'Only use USB device connection'",
                                       e);
      }
    }

    private async void AdvertisementWatcher_Received(
      BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args) {
      // Only connectable undirected adverts supply manufacturer data, and only the first non-empty
      // one per address is kept.
      if (args.AdvertisementType == BluetoothLEAdvertisementType.ConnectableUndirected && !_deviceManufacturerData.ContainsKey(args.BluetoothAddress)) {
        byte[] manufacturerData = args.Advertisement.GetManufacturerDataByCompanyId(0x55AA).FirstOrDefault()?.Data.ToArray();

        if (manufacturerData != null && manufacturerData.Length > 0) {
          _logger.Debug("BLEDeviceService.AdvertisementWatcher_Received - {AdvertType} {DeviceAddress} 0x{DataBytes}", args.AdvertisementType, args.BluetoothAddress.ToString("x"), manufacturerData.ToHexString(""));

          _deviceManufacturerData.TryAdd(args.BluetoothAddress, manufacturerData);
        }
      }

      // Everything past here handles scan responses only.
      if (args.AdvertisementType != BluetoothLEAdvertisementType.ScanResponse) {
        return;
      }

      DateTime now = DateTime.UtcNow;

      lock (_deviceLastAdvert) {
        // Example: a response handled at 0 s blocks the same address until 10 s; one at 4 s is
        // dropped, one at 11 s is handled and resets the timestamp.
        if (_deviceLastAdvert.TryGetValue(args.BluetoothAddress, out DateTime lastTime) && now - lastTime < TimeSpan.FromSeconds(10.0)) {
          return;
        }

        _deviceLastAdvert[args.BluetoothAddress] = now;
      }

      if (args.Advertisement?.ServiceUuids?.Any() != true) {
        return;
      }

      // Only the first advertised service UUID selects the device config.
      Guid serviceId = args.Advertisement.ServiceUuids[0];

      if (!_discoverServiceConfigs.TryGetValue(serviceId, out BLEDeviceConfig deviceConfig)) {
        return;
      }

      _logger.Debug("BLEDeviceService.AdvertisementWatcher_Received - {AdvertType} {DeviceAddress} {Service}", args.AdvertisementType, args.BluetoothAddress.ToString("x"), serviceId);

      if (_discoveredDevices.ContainsKey(args.BluetoothAddress)) {
        return;
      }

      using (var cts = new CancellationTokenSource()) {
        // TryAdd lets just one creation run per address; a concurrent response for the same
        // address returns here.
        if (!_deviceAddInProgress.TryAdd(args.BluetoothAddress, cts)) {
          return;
        }

        try {
          byte[] manufacturerData;
          // manufacturerData stays null when no connectable advert with data was cached for this
          // address.
          _deviceManufacturerData.TryGetValue(args.BluetoothAddress, out manufacturerData);

          BLEDeviceIO device = await FilterAndCreateDeviceAsync(
                                 args.BluetoothAddress, manufacturerData, deviceConfig, cts.Token)
                                 .ConfigureAwait(false);

          if (device == null) {
            _logger.Information("AdvertisementWatcher_Received complete - create device failed, device ignored");
            return;
          }

          lock (_discoveredDevices) {
            _discoveredDevices.Add(args.BluetoothAddress, device);
          }

          if (BLEDeviceDiscoveredAsync != null) {
            await TaskHelpers.RaiseAsync(
              BLEDeviceDiscoveredAsync, this, new BLEDeviceDiscoveredEventArgs(device));
          }
        }
        finally {
          // Runs on success, failure or rejection, so a one-shot scan gets another 2500 ms after
          // each attempt; the entry is removed before the using block disposes its token source.
          _scanInactivityStopwatch?.Restart();

          _deviceAddInProgress.TryRemove(
            args.BluetoothAddress, out CancellationTokenSource _);
        }
      }
    }

    /// <summary>
    /// Disposes every found device and empties the map under the same lock the handler uses when
    /// adding.
    /// </summary>
    private void ResetDiscoveredDevices() {
      lock (_discoveredDevices) {
        foreach (BLEDeviceIO disposeDevice in _discoveredDevices.Values) {
          disposeDevice.Dispose();
        }

        _discoveredDevices.Clear();
      }
    }

    /// <summary>
    /// Returns null on a name or service mismatch, which is not retried, and also after three
    /// failed attempts or on cancellation; any exception is logged and the next attempt starts.
    /// </summary>
    private async Task<BLEDeviceIO> FilterAndCreateDeviceAsync(
      ulong bluetoothAddress, byte[] manufacturerData, BLEDeviceConfig deviceConfig,
      CancellationToken cancelToken = default(CancellationToken)) {
      _logger.Debug("BLEDeviceService.FilterAndCreateDeviceAsync - 0x{BluetoothAddress}", bluetoothAddress.ToString("x"));

      int iretry = 0;

      while (iretry < 3 && !cancelToken.IsCancellationRequested) {
        try {
          BluetoothLEDevice bleDevice = null;
          bool deviceHandedOff = false;
          try {
            bleDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(
                          bluetoothAddress).AsTask(cancelToken)
                          .ConfigureAwait(false);
            // A null lookup result is turned into an exception so it counts as a failed attempt
            // and is retried.
            if (bleDevice == null) {
              throw new DeviceIOException($"Device at address 0x{bluetoothAddress:x} could not " +
                                          "be found");
            }

            _logger.Debug("Querying Device at Bluetooth Address 0x{BluetoothAddress}", bluetoothAddress.ToString("x"));

            // The name filter applies only when the config names a device, and needs an exact
            // match.
            if (!string.IsNullOrEmpty(deviceConfig.DeviceName) &&
                deviceConfig.DeviceName != bleDevice.Name) {
              _logger.Debug("Skipping device {BluetoothAddress} - device did not match filter name criteria", bluetoothAddress.ToString("x"));

              return null;
            }

            GattDeviceServicesResult gattDeviceServices =
              await bleDevice.GetGattServicesForUuidAsync(deviceConfig.ServiceId).AsTask(cancelToken).ConfigureAwait(false);

            // A failed GATT query counts as a failed attempt and is retried.
            if (gattDeviceServices.Status != GattCommunicationStatus.Success) {
              throw new DeviceIOException($"Device at address 0x{bluetoothAddress:x} " +
                                          "connect failed - " + gattDeviceServices.Status);
            }

            if (gattDeviceServices.Services?.Count > 0) {
              // BLEDeviceIO is given bleDevice, which stays open for it after this return.
              BLEDeviceIO device = new BLEDeviceIO(bleDevice, manufacturerData, deviceConfig);
              deviceHandedOff = true;
              return device;
            }

            _logger.Debug("Skipping device 0x{BluetoothAddress} - device did not match filter service criteria", bluetoothAddress.ToString("x"));

            return null;
          }
          finally {
            // Disposes the Bluetooth device on every path that did not hand it to a BLEDeviceIO,
            // including mismatches and exceptions.
            if (!deviceHandedOff) {
              bleDevice?.Dispose();
            }
          }
        }
        catch (Exception e) {
          _logger.Information("BLEDeviceService.FilterAndCreateDeviceAsync failed ({Retry}) [{ErrorClass}] - {ErrorMessage}", iretry, e.GetType().FullName, e.Message);
        }

        iretry++;
      }

      // Tells apart a cancelled token from three exhausted attempts for logging; both return null.
      if (cancelToken.IsCancellationRequested) {
        _logger.Information("BLEDeviceService.FilterAndCreateDeviceAsync 0x{BluetoothAddress} cancelled after device removed", bluetoothAddress.ToString("x"));
      }
      else {
        _logger.Warning("BLEDeviceService.FilterAndCreateDeviceAsync 0x{BluetoothAddress} cancelled after multiple failed attempts", bluetoothAddress.ToString("x"));
      }

      return null;
    }
  }
}
