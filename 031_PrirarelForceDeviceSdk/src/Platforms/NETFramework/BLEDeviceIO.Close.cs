namespace Prirarel.ForceDevice.Sdk.Platforms.NETFramework {
    public partial class BLEDeviceIO {
        /// <summary>
        /// Detaches from the characteristics and the device and releases the device, so IsOpen
        /// becomes false. Safe to call when already closed.
        /// </summary>
        public void Close() {
            StopAcquire();

            if (_readCharacteristic != null) {
                _readCharacteristic.ValueChanged -= CharRead_ValueChanged;
                _readCharacteristic = null;
            }

            _writeCharacteristic = null;

            if (_device != null) {
                _device.ConnectionStatusChanged -= Device_ConnectionStatusChanged;
                _device.Dispose();
                _device = null;
            }
        }
    }
}
