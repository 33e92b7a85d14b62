namespace Prirarel.ForceDevice.Sdk.Platforms.NETFramework {
  public partial class BLEDeviceService {
    /// <summary>
    /// Stops and releases the advertisement watcher, so IsMonitoring becomes false. Safe to call
    /// when not monitoring.
    /// </summary>
    private void StopMonitor() {
      if (_advertisementWatcher == null) {
        return;
      }

      _logger.Debug("BLEDeviceService.StopMonitor - Stopping AdvertisementWatcher");

      _advertisementWatcher.Received -= AdvertisementWatcher_Received;
      _advertisementWatcher.Stop();
      _advertisementWatcher = null;
    }
  }
}
