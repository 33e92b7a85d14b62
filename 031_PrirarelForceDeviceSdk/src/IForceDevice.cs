using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;

namespace Prirarel.ForceDevice.Sdk

{
    /// <summary>
    /// IForceDevice Interface
    /// </summary>
    public interface IForceDevice : IDisposable
    {
        /// <summary>
        /// Gets device properties
        /// </summary>
        IDeviceProperties DeviceProperties { get; }

        /// <summary>
        /// Gets device info
        /// </summary>
        DeviceInfo DeviceInfo { get; }

        /// <summary>
        /// Gets is the device Initialised
        /// </summary>
        bool IsInitialised { get; }

        /// <summary>
        /// Gets is the device currently measuring
        /// </summary>
        bool IsMeasuring { get; }

        /// <summary>
        /// Gets if the device is paused
        /// </summary>
        bool IsPaused { get; }

        /// <summary>
        /// Gets or Sets whether continuous connection is enabled
        /// </summary>
        bool EnableContinuousConnection { get; set; }

        /// <summary>
        /// Device Measurement event
        /// </summary>
        event EventHandler<DeviceMeasuringEventArgs> Measuring;

        /// <summary>
        /// Device Sample received event
        /// </summary>
        event EventHandler<Core.DeviceSamplesReceivedEventArgs> SamplesReceived;

        /// <summary>
        /// Device Sample error event
        /// </summary>
        event EventHandler<DeviceSampleErrorEventArgs> SampleError;

        /// <summary>
        /// Device Error event
        /// </summary>
        event EventHandler<DeviceEventEventArgs> DeviceEvent;

        /// <summary>
        /// Device Disconnect event
        /// </summary>
        event EventHandler DeviceDisconnected;

        /// <summary>
        /// Connect to the device and open test
        /// </summary>
        /// <param name="retryTimeout">Retry timeout ms</param>
        /// <returns>Task</returns>
        Task OpenAsync(int retryTimeout = 0);

        /// <summary>
        /// Disconnect from the device and close test
        /// </summary>
        /// <returns>Task</returns>
        Task CloseAsync();

        /// <summary>
        /// Connect to the device and open test
        /// </summary>
        /// <param name="retryTimeout">Retry timeout ms</param>
        /// <returns>Task</returns>
        [Obsolete("Use OpenAsync direct replacement")]
        Task Open(int retryTimeout = 0);

        /// <summary>
        /// Disconnect from the device and close test
        /// </summary>
        /// <returns>Task</returns>
        [Obsolete("Use CloseAsync direct replacement")]
        Task Close();

        /// <summary>
        /// Initial configuration of the device and reporting details
        /// </summary>
        /// <returns>Task</returns>
        Task InitialiseAsync();

        /// <summary>
        /// Refreshes the device info
        /// </summary>
        /// <returns></returns>
        Task<bool> RefreshDeviceInfoAsync();

        /// <summary>
        /// Check if the device supports a feature
        /// </summary>
        /// <param name="feature">The feature</param>
        /// <returns>True, if supported</returns>
        bool SupportsFeature(DeviceFeature feature);

        /// <summary>
        /// Retrieve the firmware version
        /// </summary>
        /// <param name="plateIndex">The index of the plate to retrieve the version for</param>
        /// <returns>Firmware version</returns>
        Task<String> GetVersionAsync(int plateIndex = 0);

        /// <summary>
        /// Retrieve the device unique Id
        /// </summary>
        /// <param name="plateIndex">The index of the plate to retrive the serial number for</param>
        /// <returns>unique Id</returns>
        Task<UInt64> GetUniqueIdAsync(int plateIndex = 0);

        /// <summary>
        /// Retrieve the device serial number
        /// </summary>
        /// <param name="plateIndex">The index of the plate to retrive the serial number for</param>
        /// <returns>Device Serial Number</returns>
        Task<String> GetSerialNumberAsync(int plateIndex = 0);

        /// <summary>
        /// Change the Serial Number of the device
        /// </summary>
        /// <param name="serialNumber">New serial number, 10 characters maximum</param>
        /// <returns>Task</returns>
        Task SetSerialNumberAsync(String serialNumber);

        /// <summary>
        /// Gets the configuration byte of the master 
        /// </summary>
        /// <returns>Force frame device type</returns>
        Task<byte> GetForceFrameDeviceTypeAsync();

        /// <summary>
        /// Get the configuration of all plates attached to the system
        /// </summary>
        /// <returns>List of plate details</returns>
        Task<List<PlateDetails>> GetPlatformTableAsync();

        /// <summary>
        /// Get the calibration points for the given channel from the device
        /// Note: this function may produce a timeout exception if the target device
        /// requires more time to respond.
        /// </summary>
        /// <param name="channelIndex">channelIndex</param>
        /// <returns>A list of calibration points</returns>
        Task<List<CalibrationPoint>> GetCalibrationTableAsync(int channelIndex);

        /// <summary>
        /// Clear the calibration table of the device for the given channel 
        /// </summary>
        /// <param name="channelIndex">the channel index of the calibration table</param>
        /// <returns>Task</returns>
        Task ClearCalibrationTableAsync(int channelIndex);

        /// <summary>
        /// Adds a force and current adc calibration point to the current adc calibration table
        /// </summary>
        /// <param name="channelIndex">channel index for the calibration point</param>
        /// <param name="forceValue">force calibration value</param>
        /// <returns>Task</returns>
        Task AddCalibrationPointAsync(int channelIndex, Int16 forceValue);

        /// <summary>
        /// Adds a force and adc calibration point to the calibration table directly
        /// </summary>
        /// <param name="channelIndex">channel index for the calibration point</param>
        /// <param name="adcValue">ADC value</param>
        /// <param name="forceValue">force calibration value</param>
        /// <returns>Task</returns>
        Task AddCalibrationPointDirectAsync(int channelIndex, UInt16 adcValue, Int16 forceValue);

        /// <summary>
        /// Apply a zero offset of all channels of the device
        /// </summary>
        /// <param name="plateIndex">channelIndex</param>
        /// <returns>Task</returns>
        Task ZeroCalAsync(int plateIndex = 0);

        /// <summary>
        /// Zero offset a specific channel on the device
        /// </summary>
        /// <param name="channelIndex">channelIndex</param>
        /// <param name="plateIndex">The index of the plate to get the force channel for</param>
        /// <returns>Task</returns>
        Task ZeroCalChannelAsync(int channelIndex, int plateIndex = 0);

        /// <summary>
        /// Get the adc on the device
        /// </summary>
        /// <param name="adcType">trigger|current|raw adc, defined in Constants class</param>
        /// <param name="plateIndex">The index of the plate to retrieve the ADC for</param>
        /// <returns>adc value</returns>
        Task<Int16> GetADCAsync(byte adcType, int plateIndex = 0);

        /// <summary>
        /// Get the current power status
        /// </summary>
        /// <param name="plateIndex">The index of the plate to retrieve the power state for</param>
        /// <returns>Power status structure</returns>
        Task<PowerStatus> GetPowerStatusAsync(int plateIndex = 0);

        /// <summary>
        /// Control the power state of the device
        /// </summary>
        /// <param name="powerState">Power state to request from the device</param>
        /// <param name="initOnWake">on wake reinitialise/configure the device</param>
        /// <returns>Task</returns>
        Task PowerControlAsync(PowerState powerState, bool initOnWake = true);

        /// <summary>
        /// Flash the power LED on the device
        /// </summary>
        /// <param name="plateIndex">The index of the plate to flash the LED for</param>
        /// <returns>Task</returns>
        Task FlashPowerLEDAsync(int plateIndex = 0, byte data = 1);

        /// <summary>
        /// Configure the plate hardware dimension nad capabilities
        /// </summary>
        /// <param name="plateType">The type of plate <see cref="PlateType"/></param>
        /// <param name="hwVersion">the version of the plate</param>
        /// <param name="plateCaps">plate capabilities (see FF spec)</param>
        /// <param name="plateLength">the plate length in 1/10th mm</param>
        /// <param name="plateWidth">the plate width 1/10th mm</param>
        /// <returns>Task</returns>
        Task SetPlateHWDetails(byte plateType, byte hwVersion, uint plateCaps, ushort plateLength, ushort plateWidth);


        /// <summary>
        /// Set the measuring start trigger frequency of the device
        /// </summary>
        /// <remarks>Not used in master mode</remarks>
        /// <param name="frequency">sampling frequency</param>
        /// <returns>Task</returns>
        Task SetSamplingFrequencyAsync(int frequency);

        /// <summary>
        /// Gets the measure mode of the device
        /// </summary>
        /// <returns></returns>
        Task<MeasureMode> GetMeasureModeAsync();

        /// <summary>
        /// Start the unit measuring, with an automatic full zero offset
        /// of every sample captured
        /// </summary>
        /// <param name="measureCommand">Measurement start command</param>
        /// <param name="keepAlive">Keep-alive on</param>
        /// <returns>Task</returns>
        Task StartMeasuringAsync(DeviceCommand measureCommand = DeviceCommand.StartMeasWCounterNegative, bool keepAlive = true);

        /// <summary>
        /// Start measuring with seamless zero offset with extended measure mode
        /// </summary>
        /// <param name="measureMode">extended measurement mode</param>
        /// <param name="keepAlive">Keep-alive on</param>
        /// <returns>Task</returns>
        Task StartMeasuringExtAsync(MeasureMode measureMode, bool keepAlive = true);

        /// <summary>
        /// Start measurements with up to 8 software channels. Channel zero offsets, and final output
        /// channel equation(s) are processed by the application or device firmware.
        /// </summary>
        /// <param name="channelConfig">channel measurement configuration</param>
        /// <param name="keepAlive">Keep-alive on</param>
        /// <returns>Task</returns>
        Task StartMeasuringMultiChannelAsync(ChannelConfig channelConfig, bool keepAlive = true);

        /// <summary>
        /// Pause or resume the device measurement 
        /// </summary>
        /// <remarks>This function does pauses the reading of measurements from the entire system for a platform with 
        /// multiple plates (including tails). It actively requests the master to halt the send of measurement frames </remarks>
        /// <param name="pause">pause or resume measuring</param>
        void PauseMeasuring(bool pause);

        /// <summary>
        /// Stop the measurements from being taken
        /// </summary>
        /// <returns>Task</returns>
        Task StopMeasuringAsync();

        /// <summary>
        /// Command to keep the communication connection active if no device messages are required for a period of time
        /// </summary>
        /// <returns>Task</returns>
        Task KeepTestAliveAsync();

        /// <summary>
        /// Gets the device communications status
        /// </summary>
        /// <returns>Communication status</returns>
        Task<DeviceComsStatus> GetDeviceComsStatusAsync();

        /// <summary>
        /// Starts the device in embedded bootloader mode
        /// </summary>
        /// <param name="plateIndex">Plate index to start boot mode on</param>
        /// <returns>Task</returns>
        Task StartBootModeAsync(int plateIndex);

        /// <summary>
        /// Restarts the device. A restart is similar to power cycling the device
        /// </summary>
        /// <returns>Task</returns>
        Task RestartDeviceAsync();

        /// <summary>
        /// Updates the embedded Firmware
        /// </summary>
        /// <param name="plateIndex">Plate index to update</param>
        /// <param name="firmwareType">Embedded firmware type</param>
        /// <param name="progress">progress object to track progress</param>
        /// <param name="cancellationToken">cancellation token to cancel operation</param>
        /// <returns></returns>
        Task UpdateEmbeddedFirmwareAsync(int plateIndex, EmeddedFirmwareType firmwareType, IProgress<int> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Set the serial bridging mode for the device to allow serial comms to that peripheral
        /// </summary>
        /// <param name="plateIndex">Plate index to set serial bridge mode</param>
        /// <param name="serialPort1">Serial bridge port 1</param>
        /// <param name="serialPort2">Serial bridge port 2</param>
        /// <returns>Task</returns>
        Task SetSerialBridgeAsync(int plateIndex, SerialBridgePort serialPort1, SerialBridgePort serialPort2);

        /// <summary>
        /// Starts an SD file transfer and signals if the file is valid or not.
        /// </summary>
        /// <param name="fileSize">Total file size</param>
        /// <param name="remoteFileName">File name on the device, max 50 characters. 
        /// Uses the standard naming convention 8 letters followed by 3 letter extension seperated by a '.'</param>
        /// <param name="plateIndex">The plate from which to obtain logged data</param>
        /// <returns>Task</returns>
        Task FileTransferStartAsync(uint fileSize, string remoteFileName, int plateIndex = 0);

        /// <summary>
        /// A block of a file that is stored in an SD card compatible medium
        /// </summary>
        /// <param name="data">File for transfer data buffer</param>
        /// <param name="offset">Offset from start of file</param>
        /// <param name="length">Size in bytes of buffer</param>
        /// <param name="plateIndex">The plate from which to obtain logged data</param>
        /// <returns>Task</returns>
        Task FileTransferDataAsync(byte[] data, uint offset, ushort length, int plateIndex = 0);

        /// <summary>
        /// Finalises the file transfer
        /// </summary>
        /// <param name="crc">CRC of the complete uploaded file (CRC-32 Ethernet)</param>
        /// <param name="postProcessingFlags">Flags to set post processing configurations</param>
        /// <param name="plateIndex">The plate from which to obtain logged data</param>
        /// <returns>Task</returns>
        Task FileTransferEndAsync(uint crc, uint postProcessingFlags = 0x00, int plateIndex = 0);

        /// <summary>
        /// Sets an ascii string header indicating the name of the test
        /// </summary>
        /// <param name="title">Test title</param>
        /// <param name="subtitle">Test sub title</param>
        /// <returns>Task</returns>
        Task SetTestAsync(string title, string subtitle);

        /// <summary>
        /// Sets the display units for measurements, valid currently for Peak RFD and Peak RFD Time measurements
        /// </summary>
        /// <param name="units">display units</param>
        /// <returns>Task</returns>
        Task SetDisplayUnitsAsync(DisplayUnits units);

        /// <summary>
        /// Retrieves the current device name
        /// </summary>
        /// <returns><see cref="string"/> containing the device name</returns>
        Task<string> GetDeviceNameAsync();

        /// <summary>
        /// Sets the device name
        /// </summary>
        /// <param name="name"><see cref="string"/> device name</param>
        /// <returns>Task</returns>
        Task SetDeviceNameAsync(string name);


    }
}
