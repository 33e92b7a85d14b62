using System.Runtime.CompilerServices;
using Ionic.Zip;
using Serilog;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk;

namespace Prirarel.ForceDevice.Firmware
{
	/// <summary>
	/// Factory for creating an object that updates firmware on either a force device or a boot device in bootloader mode.
	/// </summary>
	public class FirmwareUpdater : IFirmwareUpdater
	{
		/// <summary>
		/// This is set once by SetFirmwareUpdater during construction and is non-null afterwards.
		/// </summary>
		private IFirmwareUpdater _firmwareUpdater;

		/// <summary>
		/// The current state of the object, used to report to the user
		/// </summary>
		public UpdateFirmwareState State { get => _firmwareUpdater.State; }

		/// <summary>
		/// For primary and secondary plates, notifies the index of the plate currently being updated.
		/// </summary>
		public int UpdatePlateIndex { get => _firmwareUpdater.UpdatePlateIndex; }

		/// <summary>
		/// While firmware is being updated, notifies the name of the firmware file used to update this device
		/// </summary>
		public string UpdatePlateFirmwareFile { get => _firmwareUpdater.UpdatePlateFirmwareFile; }

		/// <summary>
		/// If true, do not check that the loaded firmware package supports the connected device hardware version
		/// </summary>
		public bool BypassHardwareCompatibilityRequirement
		{
			// Every updater created here derives from FirmwareUpdaterBase. For any other type the
			// getter returns false and the setter is ignored.
			get => (_firmwareUpdater as FirmwareUpdaterBase)?.BypassHardwareCompatibilityRequirement ?? false;
            set
			{
				if (_firmwareUpdater is FirmwareUpdaterBase u) u.BypassHardwareCompatibilityRequirement = value;
			} 
		}

		/// <summary>
		/// If true, files will be uploaded, but the device will not be updated
		/// </summary>
		public bool SimulateUpdate
		{
			get => (_firmwareUpdater as FirmwareUpdaterBase)?.SimulateUpdate ?? false;
			set
			{
				if (_firmwareUpdater is FirmwareUpdaterBase u) u.SimulateUpdate = value;
			}
		}
		
		/// <summary>
		/// Raised every time a property changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Sets the firmware package that will be used to update the device.
		/// </summary>
		/// <param name="package"></param>
		public void SetFirmwarePackage(FirmwarePackage package) => _firmwareUpdater.SetFirmwarePackage(package);

		/// <summary>
		/// Loads a firmware package file and verified it was signed with the specified key
		/// </summary>
		/// <param name="packageFile">The name of the zip archive containing the firmware image(s) and manifest file</param>
		/// <param name="password">The password used to decrypt the archive</param>
		/// <param name="verifierKey">The key used to confirm the digital signature used to sign the archive</param>
		/// <param name="verifierKey2">The second half of the key. If the key is split, verifierKey is the first half and verifierKey2 is the second half.</param>
		/// <param name="onLoaded">Callback providing access to the FirmwarePackage object once it has been loaded and verified.</param>
		/// <returns>A task to wait for when it is not possible to complete firmware load synchronously.</returns>
		public Task LoadFirmwarePackageAsync(string packageFile, string password, string verifierKey, string verifierKey2 = null, Action<FirmwarePackage> onLoaded = null) =>
			_firmwareUpdater.LoadFirmwarePackageAsync(packageFile, password, verifierKey, verifierKey2, onLoaded);

		/// <summary>
		/// Loads firmware file which may or may not be password protected.
		/// </summary>
		/// <param name="firmwareFile">The name of the firmware file - .zip or .*</param>
		/// <param name="onLoaded">Callback providing access to the FirmwarePackage object once it has been loaded and verified.</param>
		/// <returns>A task to wait for when it is not possible to complete firmware load synchronously.</returns>
		public Task LoadFirmwareFileAsync(string firmwareFile, Action<FirmwarePackage> onLoaded = null) =>
			_firmwareUpdater.LoadFirmwareFileAsync(firmwareFile, onLoaded);

		/// <summary>
		/// Loads firmware file which may or may not be password protected.
		/// </summary>
		/// <param name="firmwareFile">The name of the firmware file - .zip or .*</param>
		/// <param name="zipPassword">The password required to unzip the file.</param>
		/// <param name="onLoaded">Callback providing access to the FirmwarePackage object once it has been loaded and verified.</param>
		/// <returns>A task to wait for when it is not possible to complete firmware load synchronously.</returns>
		public Task LoadFirmwareFileAsync(string firmwareFile, string zipPassword, Action<FirmwarePackage> onLoaded = null) =>
			_firmwareUpdater.LoadFirmwareFileAsync(firmwareFile, zipPassword, onLoaded);

		/// <summary>
		/// Updates the device firmware by transferring the firmware image across the wire and restarting the device.
		/// </summary>
		/// <param name="progress">Optional, provides progress updates during the update process</param>
		/// <param name="cancelToken">Optional, may be used to cancel the update operation.</param>
		public Task<IForceDevice> UpdateDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken) =>
			_firmwareUpdater.UpdateDeviceFirmwareAsync(progress, cancelToken);

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="forceDevice">The force device being updated</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public FirmwareUpdater(IForceDevice forceDevice, IDeviceRestartService deviceRestartService = null)
		{
			Initialise(forceDevice, deviceRestartService);
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bootDevice">The boot device to update (must be running in bootloader mode)</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public FirmwareUpdater(IBootDevice bootDevice, IDeviceRestartService deviceRestartService)
		{
			Initialise(bootDevice, deviceRestartService);
		}

		private void Initialise(IForceDevice forceDevice, IDeviceRestartService deviceRestartService)
		{
            if (forceDevice == null) throw new ArgumentNullException(nameof(forceDevice));

            // This mirrors the base constructor check, so the error is raised before an updater
            // type is chosen.
            if (deviceRestartService == null && forceDevice.SupportsFeature(DeviceFeature.BootDevice))
                throw new ArgumentNullException(nameof(deviceRestartService), $"Devices of type {forceDevice.DeviceInfo.DeviceType} require a deviceRestartService");
			
			switch (forceDevice.DeviceInfo.DeviceType)
			{
				case DeviceType.LorreTraWireless:
					SetFirmwareUpdater(new LorreTraWirelessFirmwareUpdater(forceDevice, deviceRestartService));
					break;
				
				case DeviceType.DynaMo:
				case DeviceType.DynaMoLite:
				case DeviceType.DynaMoHome:
				case DeviceType.SmartSpeedPlus:
					
					// The connection type is compared as an exact string. Any value other than
					// "BLE" selects the DFU updater.
					if (forceDevice.DeviceProperties.ConnectionType == "BLE")
					{
						SetFirmwareUpdater(new MultiPartFirmwareUpdater(forceDevice, deviceRestartService));
					}
					else
					{
						SetFirmwareUpdater(new DFUFirmwareUpdater(forceDevice, deviceRestartService));
					}
					break;

				// Every other device type, including Unknown, uses the bootloader-based updater.
				default:
					SetFirmwareUpdater(new LorreTraFirmwareUpdater(forceDevice, deviceRestartService));
					break;
			}
		}
		
		private void Initialise(IBootDevice bootDevice, IDeviceRestartService deviceRestartService)
		{
            if (bootDevice == null) throw new ArgumentNullException(nameof(bootDevice));
			
			// Only device types that support bootloader mode reach the LorreTra updater. The
			// types listed here are rejected.
			switch (bootDevice.DeviceInfo.DeviceType)
			{
				case DeviceType.LorreTraWireless:
				case DeviceType.DynaMo:
				case DeviceType.DynaMoLite:
				case DeviceType.DynaMoHome:
				case DeviceType.SmartSpeedPlus:
					throw new InvalidOperationException("Device does not support bootloader mode");
			}
				
			SetFirmwareUpdater(new LorreTraFirmwareUpdater(bootDevice, deviceRestartService));
		}

		private void SetFirmwareUpdater(IFirmwareUpdater firmwareUpdater)
		{
			_firmwareUpdater = firmwareUpdater;
			// Inner events are re-raised with this facade as sender. The Initialised change raised
			// inside the inner constructor happens before this handler is attached, so it is never
			// forwarded.
			_firmwareUpdater.PropertyChanged += (s, e) => { PropertyChanged?.Invoke(this, e); };
		}
	}
	/// <summary>
	/// Base class for firmware updaters - updates firmware on a force device or on a boot device running in bootloader mode.
	/// </summary>
	public abstract class FirmwareUpdaterBase : IFirmwareUpdater
	{
		/// <summary>
		/// The Force Device to update
		/// </summary>
		protected IForceDevice _forceDevice;

		/// <summary>
		/// For LorreTra devices, the force device is reset into boot mode before updating firmware.
		/// While updating firmware the reference must be held to _bootDevice, after updating it is released and _forceDevice is re-initialised.
		/// </summary>
		protected IBootDevice _bootDevice;

		/// <summary>
		/// Attempts to restart the device are passed to this object which may use UI to coordinate with the user.
		/// </summary>
		protected readonly IDeviceRestartService _deviceRestartService;

		/// <summary>
		/// The firmware package being uploaded to the device - set by calling SetFirmwarePackage
		/// </summary>
		protected FirmwarePackage _firmwarePackage;

		/// <summary>
		/// The state of this instance - see Prirarel.ForceDevice.Firmware.UpdateFirmwareState
		/// </summary>
		protected UpdateFirmwareState _updateFirmwareState;

		/// <summary>
		/// For primary and secondary plates, the index of the plate currently being updated.
		/// </summary>
		protected int _updatePlateIndex;

		/// <summary>
		/// The name of the firmware file being uploaded to the connected device
		/// </summary>
		protected string _updatePlatFirmwareFile;
		
		/// <summary>
		/// If true, do not check that the loaded firmware package supports the connected device hardware version
		/// </summary>
		public bool BypassHardwareCompatibilityRequirement { get; set; } = false;

		/// <summary>
		/// If true, files will be uploaded, but the device will not be updated
		/// </summary>
		public bool SimulateUpdate { get; set; } = false;
		
		/// <summary>
		/// Raised everytime firmware update state or any other data changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Logger for firmware update - used to log update progress and errors
		/// </summary>
		protected readonly ILogger _logger = Serilog.Log.ForContext<IFirmwareUpdater>();

		/// <summary>
		/// Reports the device type of the device being updated
		/// </summary>
		public DeviceType DeviceType
		{
			// Precedence: simulated type, then the force device, then the boot device, otherwise
			// Unknown.
			get => SimulateDeviceType ?? _forceDevice?.DeviceInfo.DeviceType ?? _bootDevice?.DeviceInfo.DeviceType ?? DeviceType.Unknown;
		}

		/// <summary>
		/// Provides the contents of the package manifest
		/// </summary>
		public PackageManifest FirmwarePackageManifest => _firmwarePackage?.Manifest;

		/// <summary>
		/// Can be used in unit testing to cause the firmware updater to think it is updating a device of another type.
		/// </summary>
		public DeviceType? SimulateDeviceType { get; set; }
		
		/// <summary>
		/// The state of this instance - see Prirarel.ForceDevice.Firmware.UpdateFirmwareState
		/// </summary>
		public UpdateFirmwareState State
		{
			get => _updateFirmwareState;
			protected set => SetProperty(ref _updateFirmwareState, value);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="forceDevice">The force device being updated</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public FirmwareUpdaterBase(IForceDevice forceDevice, IDeviceRestartService deviceRestartService = null)
		{
			_forceDevice = forceDevice ?? throw new ArgumentNullException(nameof(forceDevice));

			if (deviceRestartService == null && _forceDevice.SupportsFeature(DeviceFeature.BootDevice))
                throw new ArgumentNullException(nameof(deviceRestartService), $"Devices of type {forceDevice.DeviceInfo.DeviceType} require a deviceRestartService");

            _deviceRestartService = deviceRestartService;
			// This raises PropertyChanged during construction, before any subscriber can attach.
			State = UpdateFirmwareState.Initialised;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bootDevice">The boot device to update (must be running in bootloader mode)</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public FirmwareUpdaterBase(IBootDevice bootDevice, IDeviceRestartService deviceRestartService)
		{
            _bootDevice = bootDevice ?? throw new ArgumentNullException(nameof(bootDevice));
			
			// A boot device is accepted only when its connection type is exactly "USB".
			if (bootDevice.DeviceProperties.ConnectionType != "USB")
				throw new InvalidOperationException("Firmware can only be updated when connected with a USB cable");

            _deviceRestartService = deviceRestartService ?? throw new ArgumentNullException(nameof(deviceRestartService));

            State = UpdateFirmwareState.Initialised;
		}

		/// <summary>
		/// Sets the firmware package that will be used to update the device.
		/// </summary>
		/// <param name="package">FirmwarePackage - may either have been read from a file or downloaded from a webservice</param>
		/// <exception cref="ArgumentNullException">Thrown if the firmware package has not been set</exception>
		/// <exception cref="FirmwareUpdateException">Thrown if the firmware package is not compatible with the hardware revision of the device</exception>
		public void SetFirmwarePackage(FirmwarePackage package)
		{
            if (package == null) throw new ArgumentNullException(nameof(package));
			
			State = UpdateFirmwareState.ValidatingFile;
			
			// This compares against DeviceType, which honours SimulateDeviceType, so a simulated
			// type can accept a package for another device.
			if (package.Manifest.DeviceType != DeviceType)
				throw new FirmwareUpdateException("Firmware package does not support this device");

			if (_forceDevice != null && !BypassHardwareCompatibilityRequirement)
			{
				foreach (var plate in _forceDevice.DeviceInfo.PlatformTable)
				{
                    if (plate.HardwareVersion.IsZero && (DeviceType == DeviceType.LorreTra || DeviceType == DeviceType.ForceFrame))
                    {
                        // For LorreTra and ForceFrames we don't require a hardware (force plate) revision.
                        // This allows plates detached for the Dyno configuration to be updated, there should be only
                        // one firmware image in the package for these devices, so we don't need to check~.
                        continue; 
                    }
					// A negative index means no image matches. The message depends on whether the
					// plate is the primary (index 0) or a secondary.
					if (package.FindCompatibleFirmwareIndex(plate.HardwareVersion) < 0)
					{
						throw new FirmwareUpdateException(plate.PlateIndex == 0
							? "Firmware package does not support this version of the device"
							: "Firmware package does not support one or more secondary plates, please separate plates and update each individually");
					}
				}
			}

			// The package is stored only after every check passes. A rejected package leaves any
			// earlier package in place, and State stays at ValidatingFile.
			_firmwarePackage = package;
			State = UpdateFirmwareState.ReadyToUpdate;
		}
		
		/// <summary>
		/// Loads a firmware package file and verified it was signed with the specified key
		/// </summary>
		/// <param name="packageFile">The name of the zip archive containing the firmware image(s) and manifest file</param>
		/// <param name="password">The password used to decrypt the archive</param>
		/// <param name="verifierKey">The key used to confirm the digital signature used to sign the archive</param>
		/// <param name="verifierKey2">The second half of the key. If the key is split, verifierKey is the first half and verifierKey2 is the second half.</param>
		/// <param name="onLoaded">Callback providing access to the FirmwarePackage object once it has been loaded and verified.</param>
		/// <returns>A task to wait for when it is not possible to complete firmware load synchronously.</returns>
		public async Task LoadFirmwarePackageAsync(string packageFile, string password, string verifierKey, string verifierKey2 = null, Action<FirmwarePackage> onLoaded = null)
		{
			if (string.IsNullOrEmpty(packageFile)) throw new ArgumentNullException(nameof(packageFile));
			// An empty password is accepted. Only null is rejected.
			if (password == null) throw new ArgumentNullException(nameof(password));
			if (string.IsNullOrEmpty(verifierKey)) throw new ArgumentNullException(nameof(verifierKey));

			State = UpdateFirmwareState.ValidatingFile;

			// With no second key, verifierKey is read as a whole key. Otherwise the two halves are
			// combined into one key.
			var verifier = new SignatureVerifier(verifierKey2 == null ? Signer.ReadRsaKey(verifierKey) : Signer.MakeRsaKey(verifierKey, verifierKey2, false), "SHA256withRSA");
			var package = await FirmwarePackageReader.LoadPackageFileAsync(packageFile, password, verifier);
			// The callback runs before SetFirmwarePackage checks device type and hardware, so it
			// can receive a package that is then rejected.
			onLoaded?.Invoke(package);
			SetFirmwarePackage(package);
		}

		/// <summary>
		/// Loads firmware file which may or may not be password protected.
		/// </summary>
		/// <param name="firmwareFile">The name of the firmware file - .zip or .*</param>
		/// <param name="zipPassword">The password required to unzip the file.</param>
		/// <param name="onLoaded">Callback providing access to the FirmwarePackage object once it has been loaded and verified.</param>
		/// <returns>A task to wait for when it is not possible to complete firmware load synchronously.</returns>
		public async Task LoadFirmwareFileAsync(string firmwareFile, string zipPassword, Action<FirmwarePackage> onLoaded = null)
		{
			if (string.IsNullOrEmpty(firmwareFile)) throw new ArgumentNullException(nameof(firmwareFile));
			State = UpdateFirmwareState.ValidatingFile;
			// A null zipPassword is passed through for files that are not password protected.
			var package = await FirmwareReader.LoadFirmwareFileAsync(firmwareFile, zipPassword);
			onLoaded?.Invoke(package);
			SetFirmwarePackage(package);
		}

		/// <summary>
		/// Loads firmware file which may or may not be password protected.
		/// </summary>
		/// <param name="firmwareFile">The name of the firmware file - .zip or .*</param>
		/// <param name="onLoaded">Callback providing access to the FirmwarePackage object once it has been loaded and verified.</param>
		/// <returns>A task to wait for when it is not possible to complete firmware load synchronously.</returns>
		public Task LoadFirmwareFileAsync(string firmwareFile, Action<FirmwarePackage> onLoaded = null) =>
			LoadFirmwareFileAsync(firmwareFile, null, onLoaded);

		/// <summary>
		/// Updates the device firmware by transferring the firmware image across the wire and restarting the device.
		/// </summary>
		/// <param name="progress">Optional, provides progress updates during the update process</param>
		/// <param name="cancelToken">Optional, may be used to cancel the update operation.</param>
		public abstract Task<IForceDevice> UpdateDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken);

		/// <summary>
		/// For primary and secondary plates, notifies the index of the plate currently being updated.
		/// </summary>
		public int UpdatePlateIndex
		{
			get => _updatePlateIndex;
			protected set => SetProperty(ref _updatePlateIndex, value);
		}

		/// <summary>
		/// While firmware is being updated, notifies the name of the firmware file used to update this device
		/// </summary>
		public string UpdatePlateFirmwareFile
		{
			get => _updatePlatFirmwareFile;
			protected set => SetProperty(ref _updatePlatFirmwareFile, value);
		}

		/// <summary>
		/// Attempts to find a compatible firmware image in a firmware package based on the hardware version of the device.
		/// If BypassHardwareCompatibilityRequirement is true, attempts to find a firmware image anyway.
		/// </summary>
		/// <param name="hardwareVersion">The hardware version of the connected device / plate</param>
		/// <returns>The index of the firmware image in the firmware package</returns>
		/// <exception cref="FirmwareUpdateException">Thrown if BypassHardwareCompatibilityRequirement is not set and no firmware image can be found for the hardware revision.</exception>
		protected int FindCompatibleFirmwareIndex(VersionNumber hardwareVersion)
		{
			// A negative index means no image in the package matches this hardware version.
			var firmwareFileIndex = _firmwarePackage.FindCompatibleFirmwareIndex(hardwareVersion);

			if (firmwareFileIndex < 0)
			{
				if (!BypassHardwareCompatibilityRequirement)
					throw new FirmwareUpdateException($"Firmware package does not support device version {hardwareVersion}");

				_logger.Warning("Firmware package does not support device version {HardwareVersion} but continuing with update using first available image", hardwareVersion);
				// With the bypass set, an unmatched hardware version falls back to the first image
				// in the package.
				firmwareFileIndex = 0;
			}

			return firmwareFileIndex;
		}

		/// <summary>
		/// Restarts the device at the end of an update. If the device to be updated is currently in boot mode, it is restarted first
		/// as a normal device.
		/// </summary>
		protected async Task RestartDeviceAsync() 
		{
			State = UpdateFirmwareState.Rebooting;
			_logger.Information("Rebooting device into normal mode");

			if (_bootDevice != null)
			{
				// The boot device reference is dropped and replaced by the restarted force device.
				// Afterwards _bootDevice is null, so the next plate goes through a full reboot
				// into bootloader mode again.
				var bootDevice = _bootDevice;
				_bootDevice = null;
				_forceDevice = await _deviceRestartService.RestartBootDeviceAsync(bootDevice);
			}
			else if (_forceDevice != null)
			{
				var forceDevice = _forceDevice;
				_forceDevice = null;
				// The field stays null until the restart service returns the new device instance.
				_forceDevice = await _deviceRestartService.RestartForceDeviceAsync(forceDevice);
			}
		}

		/// <summary>
		/// Compares the current and new values for a given property. If the value has changed,
		/// updates the property with its new value and raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
		/// </summary>
		/// <typeparam name="T">The type of property being updated</typeparam>
		/// <param name="storage">A reference to the property being updated</param>
		/// <param name="value">The new property value</param>
		/// <param name="propertyName">The name of the property being updated</param>
		/// <returns><see langword="true"/> if the property was changed, <see langword="false"/> otherwise</returns>
		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			// Equals handles null on either side. No event is raised when the value is unchanged.
			if (Equals(storage, value))
				return false;
			
			storage = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			
			return true;
		}
	}
}

namespace Prirarel.ForceDevice.Firmware
{
	/// <summary>
	/// Updates firmware on LorreTra multi-plate systems via the plate's bootloader.
	/// Restarts the connected device between updating each plate.
	/// </summary>
	internal class LorreTraFirmwareUpdater : FirmwareUpdaterBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="forceDevice">The force device, or primary plate to be updated</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public LorreTraFirmwareUpdater(IForceDevice forceDevice, IDeviceRestartService deviceRestartService = null)
			: base(forceDevice, deviceRestartService)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bootDevice">The boot device to update (must be running in bootloader mode)</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public LorreTraFirmwareUpdater(IBootDevice bootDevice, IDeviceRestartService deviceRestartService)
			: base(bootDevice, deviceRestartService)
		{
		}

		/// <summary>
		/// Updates the device firmware by transferring the firmware image across the wire and restarting the device.
		/// </summary>
		/// <param name="progress">Optional, provides progress updates during the update process (only reports upload progress)</param>
		/// <param name="cancelToken">Optional, may be used to cancel the update operation.</param>
		/// <returns>Once firmware is updated with permission of the user, the device is restarted and a new instance representing the restarted device is returned.</returns>
		public override async Task<IForceDevice> UpdateDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken)
		{
			// SetFirmwarePackage or one of the load methods must succeed before an update can
			// start.
			if (_firmwarePackage == null) throw new InvalidOperationException("A firmware package has not been loaded");
			
			var plateIndex = 0;
			UpdatePlateIndex = 0;

			// The bound is read again on every pass because _forceDevice is replaced by each
			// restart. With no force device (started from a boot device) exactly one pass runs.
			while (plateIndex < (_forceDevice?.DeviceInfo.PlateCount ?? 1))
			{
				UpdatePlateIndex = plateIndex;
				// Each plate gets an equal slice of overall progress. For example, with 2 plates,
				// plate 1 covers the second half.
				var plateProgress = new ChildProgress(plateIndex, 1, _forceDevice?.DeviceInfo.PlateCount ?? 1, progress);
				await UpdatePlateFirmwareAsync(plateIndex, plateProgress, cancelToken);
				plateIndex++;
			}

			// Completed is set only after every plate has finished. The returned device is the
			// instance from the last restart, not the one passed to the constructor.
			State = UpdateFirmwareState.Completed;
			return _forceDevice;
		}

		private async Task UpdatePlateFirmwareAsync(int plateIndex, IProgress<int> progress, CancellationToken cancelToken)
		{
			_logger.Information("Updating firmware for plate {PlateIndex}", plateIndex);
			
			// Both decisions are read here, before RebootToBootloaderModeAsync clears
			// _forceDevice. When there is no force device (the updater was built from a boot
			// device) or SimulateUpdate is set, the bootloader and Bluetooth are always updated.
			var updateBootloader = SimulateUpdate || _forceDevice?.DeviceInfo == null || _forceDevice.DeviceInfo.PlatformTable[plateIndex].BootloaderVersion < _firmwarePackage.Manifest.BootloaderVersion;
			var updateBluetooth = SimulateUpdate || _forceDevice?.DeviceInfo == null || _forceDevice.DeviceInfo.PlatformTable[plateIndex].BluetoothVersion < _firmwarePackage.Manifest.BluetoothVersion;
			
			// The upload gets 2 weighted stages and Bluetooth gets 1. The bootloader update gets
			// no progress. For example, with Bluetooth the upload covers 2 of 3 stages; without
			// it, the upload covers the whole plate.
			var totalProgressStages = updateBluetooth ? 3 : 2;

			await RebootToBootloaderModeAsync(plateIndex);
			await UpdateBootDeviceFirmwareAsync(new ChildProgress(0, 2, totalProgressStages, progress), cancelToken);
			await RestartDeviceAsync();
			// Secondary plates get a second restart after the upload. The primary plate gets only
			// one.
			if (plateIndex > 0)
			{
				await RestartDeviceAsync();
			}
			
			// PlateCount is read from the device returned by the restarts above. A secondary plate
			// that the restarted device no longer reports ends the update here.
			if (plateIndex >= _forceDevice.DeviceInfo.PlateCount)
			{
				throw new FirmwareUpdateException($"Secondary plate {plateIndex} has disappeared during firmware update");
			}
			
			if (updateBootloader)
			{
				// Null progress is passed, so the bootloader update adds nothing to reported
				// progress.
				await UpdateBootloaderAsync(plateIndex, null, cancelToken);
			}

			if (updateBluetooth)
			{
				await UpdateBluetoothFirmwareAsync(plateIndex, new ChildProgress(2, 1, totalProgressStages, progress), cancelToken);
			}

			// The final restart runs only when an embedded bootloader or Bluetooth update was
			// performed.
			if (updateBootloader || updateBluetooth)
			{
				await RestartDeviceAsync();
			}
		}

		/// <summary>
		/// If the connected force device is not already running in bootloader mode, restarts the device
		/// in bootloader mode.
		/// </summary>
		private async Task RebootToBootloaderModeAsync(int plateIndex)
		{
			State = UpdateFirmwareState.RebootingToBootloader;

			// A device built as a boot device, or left in boot mode, is used as it is.
			if (_bootDevice != null) return;
			
			_logger.Information("Rebooting plate {PlateIndex} into bootloader mode", plateIndex);
			var forceDevice = _forceDevice;
			// The old reference is cleared before the await, so while the restart service runs
			// this instance holds neither a force device nor a boot device.
			_forceDevice = null;
			_bootDevice = await _deviceRestartService.RebootToBootloaderModeAsync(forceDevice, plateIndex);
		}

		/// <summary>
		/// Updates the device firmware by transferring the firmware image across the wire and restarting the device.
		/// </summary>
		/// <param name="progress">Optional, provides progress updates during the update process (only reports upload progress)</param>
		/// <param name="cancelToken">Optional, may be used to cancel the update operation.</param>
		private async Task UpdateBootDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken)
		{
			try
			{
				var firmwareFileIndex = FindCompatibleFirmwareIndex(_bootDevice.DeviceInfo.HardwareVersion);
				UpdatePlateFirmwareFile = _firmwarePackage.Manifest.FirmwareFiles[firmwareFileIndex].FirmwareFile;
				State = UpdateFirmwareState.Updating;
				var firmware = _firmwarePackage.FirmwareImages[firmwareFileIndex];
				// The simulated upload returns the image length, so the size check below always
				// passes in simulation.
				var bytesUploaded = SimulateUpdate ? await SimulateUpdateFirmwareAsync(firmware, progress, cancelToken) : await _bootDevice.UpdateFirmwareAsync(firmware, progress, cancelToken);
				
				State = UpdateFirmwareState.Verifying;
				// The byte count reported by the device must match the image exactly, or the
				// update fails before the checksum is read.
				if (bytesUploaded != firmware.Length)
				{
					throw new InvalidDataException("Upload data size mismatch");
				}
				var checksum = await _bootDevice.GetAppChecksumAsync();
			}
			catch (Exception e) when (!(e is OperationCanceledException))
			{
				throw new FirmwareUpdateException("Error updating device firmware - " + e.Message, e);
			}
		}

		private async Task<bool> UpdateBootloaderAsync(int plateIndex, IProgress<int> progress, CancellationToken cancelToken)
		{
			_logger.Information("Updating bootloader on plate {PlateIndex}", plateIndex);
			
			State = UpdateFirmwareState.UpdatingBootloader;
			try
			{
				if (SimulateUpdate)
					await SimulateUpdateEmbeddedFirmwareAsync(progress, cancelToken);
				else
					await _forceDevice.UpdateEmbeddedFirmwareAsync(plateIndex, EmeddedFirmwareType.Bootloader, progress, cancelToken);
				return true;
			}
			catch (Exception ex)
			{
				// Unlike the image upload, this catch also wraps OperationCanceledException, so a
				// cancellation surfaces as FirmwareUpdateException.
				throw new FirmwareUpdateException($"Error updating bootloader - {ex.Message}", ex);
			}
		}

		private async Task<bool> UpdateBluetoothFirmwareAsync(int plateIndex, IProgress<int> progress, CancellationToken cancelToken)
		{
			_logger.Information("Updating bluetooth on plate {PlateIndex}", plateIndex);
			
			State = UpdateFirmwareState.UpdatingBluetooth;
			try
			{
				if (SimulateUpdate)
					await SimulateUpdateEmbeddedFirmwareAsync(progress, cancelToken);
				else
					await _forceDevice.UpdateEmbeddedFirmwareAsync(plateIndex, EmeddedFirmwareType.Bluetooth, progress, cancelToken);
				return true;
			}
			catch (Exception ex)
			{
				throw new FirmwareUpdateException($"Error updating bluetooth firmware - {ex.Message}", ex);
			}
		}
		
		private async Task<int> SimulateUpdateFirmwareAsync(byte[] firmware, IProgress<int> progress, CancellationToken cancelToken)
		{
			progress?.Report(0);
			// 100 steps of 10 ms (about one second) report 1 to 100. Cancellation is checked after
			// each report.
			for (var i = 0; i < 100; i++)
			{
				await Task.Delay(10);
				progress?.Report(i + 1);
				if (cancelToken.IsCancellationRequested)
					throw new OperationCanceledException("Cancelled at user request");
			}
			return firmware.Length;
		}

		private async Task SimulateUpdateEmbeddedFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken)
		{
			// With no progress sink there is a single 500 ms wait. Cancelling it throws from
			// Task.Delay as an OperationCanceledException.
			if (progress == null)
			{
				await Task.Delay(500, cancelToken);
				return;
			}			
			
			progress?.Report(0);
			for (var i = 0; i < 100; i++)
			{
				await Task.Delay(10);
				progress?.Report(i + 1);
				if (cancelToken.IsCancellationRequested)
					throw new OperationCanceledException("Cancelled at user request");
			}
		}
	}
}

namespace Prirarel.ForceDevice.Firmware
{
	/// <summary>
	/// Updates firmware on LorreTra wireless base stations by transferring the image to the wireless adapter.
	/// </summary>
	internal class LorreTraWirelessFirmwareUpdater : FirmwareUpdaterBase
	{
		/// <summary>
		/// Passed to OpenAsync. The second, longer value is used when the Bluetooth module firmware
		/// is also expected to update.
		/// </summary>
		private const int FDWA_REOPEN_TIMEOUT = 10000;
		private const int FDWA_BTUPDATE_REOPEN_TIMEOUT = 40000;
		

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="forceDevice">The force device, or primary plate to be updated</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public LorreTraWirelessFirmwareUpdater(IForceDevice forceDevice, IDeviceRestartService deviceRestartService = null) : base(forceDevice, deviceRestartService)
		{
		}

		/// <summary>
		/// Updates the device firmware by transferring the firmware image across the wire, then closes and reopens the device.
		/// </summary>
		/// <param name="progress">Optional, provides progress updates during the update process (only reports upload progress)</param>
		/// <param name="cancelToken">Optional, may be used to cancel the update operation.</param>
		/// <returns>The updated device once it has been reopened and initialised.</returns>
		public override async Task<IForceDevice> UpdateDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken)
		{
			if (_firmwarePackage == null) throw new InvalidOperationException("A firmware package has not been loaded");

			_logger.Information("Updating firmware for wireless adapter");
			try
			{
				// Only the primary plate (index 0) decides which image is sent and whether a
				// Bluetooth update is expected.
				var primaryPlate = _forceDevice.DeviceInfo.PlatformTable[0];
				var firmwareFileIndex = FindCompatibleFirmwareIndex(primaryPlate.HardwareVersion);
				UpdatePlateFirmwareFile = _firmwarePackage.Manifest.FirmwareFiles[firmwareFileIndex].FirmwareFile;

				// for the FDWA update, we need to check if the bluetooth module firmware is updated to determine
				// how long to wait for the adapter to restart.
				var expectBluetoothUpdate = primaryPlate.BluetoothVersion < _firmwarePackage.Manifest.BluetoothVersion;
				
				State = UpdateFirmwareState.Updating;
				var firmware = _firmwarePackage.FirmwareImages[firmwareFileIndex];

				// Because of ConfigureAwait(false), the State changes below, and their
				// PropertyChanged events, may be raised off the caller's synchronisation context.
				await _forceDevice.TransferFileAsync(firmware, "FDAdapter", progress, cancelToken)
				                  .ConfigureAwait(false);

				// Verifying is shown when a Bluetooth update is expected, since the adapter is
				// given the longer reopen timeout in that case.
				State = expectBluetoothUpdate ? UpdateFirmwareState.Verifying : UpdateFirmwareState.Rebooting;

				// close and reopen the device with an extended timeout to allow the adapter to restart
				await _forceDevice.CloseAsync();
				// A fixed 1000 ms pause between closing and reopening the adapter.
				await Task.Delay(1000);
				await _forceDevice.OpenAsync(expectBluetoothUpdate ? FDWA_BTUPDATE_REOPEN_TIMEOUT : FDWA_REOPEN_TIMEOUT);

				await _forceDevice.InitialiseAsync();
			}
			catch (Exception e)  when (!(e is OperationCanceledException))
			{
				throw new FirmwareUpdateException("Error updating device firmware - " + e.Message, e);
			}

			State = UpdateFirmwareState.Completed;
			return _forceDevice;
		}
	}
}

namespace Prirarel.ForceDevice.Firmware
{
	/// <summary>
	/// Updates firmware using the bootloader and application images contained in a multi-part firmware package.
	/// </summary>
	internal class MultiPartFirmwareUpdater : FirmwareUpdaterBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="forceDevice">The force device, or primary plate to be updated</param>
		/// <param name="deviceRestartService">Attempts to restart the device are passed to this object which may use UI to coordinate with the user.</param>
		public MultiPartFirmwareUpdater(IForceDevice forceDevice, IDeviceRestartService deviceRestartService = null) : base(forceDevice, deviceRestartService)
		{
		}

		/// <summary>
		/// Updates the device firmware by loading separate bootloader and application images from the firmware package
		/// and transferring these across the wire using the standard file transfer protocol.
		/// </summary>
		/// <param name="progress">Optional, provides progress updates during the update process (only reports upload progress)</param>
		/// <param name="cancelToken">Optional, may be used to cancel the update operation.</param>
		/// <returns>The updated device once it has been reopened and initialised.</returns>
		public override async Task<IForceDevice> UpdateDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken)
		{
			if (_firmwarePackage == null) throw new InvalidOperationException("A firmware package has not been loaded");

			_logger.Information("Updating with multi-part firmware");
			try
			{
				progress?.Report(0);
				// The image is chosen from the device's own version info, not from the platform
				// table.
				var firmwareFileIndex = FindCompatibleFirmwareIndex(_forceDevice.DeviceInfo.Version.HardwareVersion);
				UpdatePlateFirmwareFile = _firmwarePackage.Manifest.FirmwareFiles[firmwareFileIndex].FirmwareFile;

				// The selected image is itself a zip archive holding boot.dat, boot.bin, app.dat
				// and app.bin. Entry names are read as UTF-8.
				using (var zipStream = new MemoryStream(_firmwarePackage.FirmwareImages[firmwareFileIndex]))
				using (var zipFile = ZipFile.Read(zipStream, new ReadOptions { Encoding = Encoding.UTF8 }))
				{
					// reboot the device in bootloader mode
					State = UpdateFirmwareState.RebootingToBootloader;
					await EnterBootModeAsync();

					// This is read after entering boot mode, so the version compared against the
					// manifest bootloader version is the one the device reports while in boot
					// mode.
					var updatingBootloader = _forceDevice.DeviceInfo.Version.FirmwareVersion < _firmwarePackage.Manifest.BootloaderVersion;
					// The bootloader gets weight 1 and the app gets weight 4. For example, with a
					// bootloader update the app spans stages 1 to 4 of 5; without one, the app
					// spans all 4 of 4.
					var totalProgressStages = updatingBootloader ? 5 : 4;
					var progressStage = 0;
					if (updatingBootloader)
					{
						// upload boot.dat and boot.bin
						await Task.Delay(1000);
						await UpdateMultiPartBootloaderAsync(zipFile, new ChildProgress(progressStage++, 1, totalProgressStages, progress), cancelToken);

						// reboot in bootloader mode to apply new bootloader
						State = UpdateFirmwareState.RebootingToBootloader;
						// This re-enters boot mode so the new bootloader takes effect. It returns
						// at once if the device already reports BootMode.
						await EnterBootModeAsync();
					}

					// upload app.dat and app.bin
					await Task.Delay(1000);
					await UpdateMultiPartAppAsync(zipFile, new ChildProgress(progressStage++, 4, totalProgressStages, progress), cancelToken);
					
					progress?.Report(100);
				}
			}
			catch (Exception e) when (!(e is OperationCanceledException))
			{
				throw new FirmwareUpdateException("Error updating device firmware - " + e.Message, e);
			}

			State = UpdateFirmwareState.Completed;
			return _forceDevice;
		}

		private async Task EnterBootModeAsync()
		{
			// Already in boot mode: no restart is needed.
			if (_forceDevice.DeviceInfo.Version.DeviceMode == DeviceMode.Bootloader) return;

			// Plate index 0 is always used for the boot mode request.
			await _forceDevice.StartBootModeAsync(0);
			await Task.Delay(1000);
			await _forceDevice.InitialiseAsync();
			// The mode is checked after re-initialising, so a device that came back in normal mode
			// stops the update here.
			if (_forceDevice.DeviceInfo.Version.DeviceMode != DeviceMode.Bootloader)
			{
				throw new FirmwareUpdateException("Device did not restart in bootloader mode");
			}
		}

		private async Task UpdateMultiPartBootloaderAsync(ZipFile zipFile, IProgress<int> progress, CancellationToken cancelToken)
		{
			State = UpdateFirmwareState.UpdatingBootloader;
			_logger.Information("Updating bootloader from {VersionFrom} to {VersionTo}", _forceDevice.DeviceInfo.Version.FirmwareVersion, _firmwarePackage.Manifest.BootloaderVersion);

			try
			{
				// Each .dat entry is sent without progress. Only the .bin transfer reports
				// progress for its stage.
				await _forceDevice.TransferFileAsync(zipFile.FindEntry("boot.dat"), null, cancelToken)
								  .ConfigureAwait(false);

				await _forceDevice.TransferFileAsync(zipFile.FindEntry("boot.bin"), progress, cancelToken)
								  .ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				_logger.Warning("Bootloader update failed, continuing with app update - {ErrorMessage}", ex.Message);
				await _forceDevice.RestartDeviceAsync()
								  .ConfigureAwait(false);
			}

			// The close, reopen (20000) and initialise run whether or not the bootloader transfer
			// succeeded.
			State = UpdateFirmwareState.Rebooting;
			await _forceDevice.CloseAsync();
			await _forceDevice.OpenAsync(20000);
			await _forceDevice.InitialiseAsync();
		}

		private async Task UpdateMultiPartAppAsync(ZipFile zipFile, IProgress<int> progress, CancellationToken cancelToken)
		{
			State = UpdateFirmwareState.Updating;
			_logger.Information("Updating app firmware to {VersionTo}", _firmwarePackage.Manifest.FirmwareVersion);
			// upload app.dat and app.bin
			await _forceDevice.TransferFileAsync(zipFile.FindEntry("app.dat"), null, cancelToken)
							  .ConfigureAwait(false);

			await _forceDevice.TransferFileAsync(zipFile.FindEntry("app.bin"), progress, cancelToken)
							  .ConfigureAwait(false);

			// The device is reopened with 20000 and re-initialised so the returned instance
			// reflects the new app firmware.
			State = UpdateFirmwareState.Rebooting;
			await _forceDevice.CloseAsync();
			await _forceDevice.OpenAsync(20000);
			await _forceDevice.InitialiseAsync();
		}
	}
}
