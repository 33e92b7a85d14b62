using LorreTra.LorreTraProvider;
using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Sample;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Firmware;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
	/// <summary>
	/// Wrapper for IForceDevice with additional properties for manipulating the platform version.
	/// </summary>
	public class LorreTraPlatformItem : BindableBaseWithModified, IProgress<int>
	{
		/// <summary>
		/// Exactly one of _forceDevice and _bootDevice is set by a constructor; UpdateFirmwareAsync
		/// builds its updater from whichever is non-null, and a completed update switches to a
		/// force device.
		/// </summary>
		private IForceDevice _forceDevice;
		private IBootDevice _bootDevice;
		private string _name;
		private bool _isEnabled;
		private string _version = "";
		private string _batteryInfo = "";
		private bool _isFirmwareUpdateable;
		private bool _isUpdating;
		private bool _isUpdateComplete;
		private string _updateFirmwareStatus;
		private double _updateFirmwareProgress;
		private FirmwareUpdater _firmwareUpdater;
		private IFirmwareUpdateService _firmwareUpdateService;
		private IFirmwareUpdateInfo _firmwareUpdateInfo;
		private bool _isFirmwareDownloadAvailable;
		private bool _isFirmwareUpdateAvailable;
		private bool _isFirmwareUpdateChecked;

		/// <summary />
		/// <param name="lorretraPlatform"></param>
		/// <param name="isEnabled"></param>
		/// <param name="firmwareUpdateService"></param>
		/// <remarks>
		/// ## Remarks
		/// DeviceInfo must be retrieved and therefore connect to the platform in order to present
		/// these member properties.
		/// </remarks>
		public LorreTraPlatformItem(LorreTraPlatform lorretraPlatform, bool isEnabled, IFirmwareUpdateService firmwareUpdateService)
		{
			// The null check covers ForceDevice, but the exception names lorretraPlatform, so a
			// null platform argument throws NullReferenceException here instead.
			_forceDevice = lorretraPlatform.ForceDevice ?? throw new ArgumentNullException(nameof(lorretraPlatform));
			_bootDevice = null;

			Name = lorretraPlatform.Platform.Name;
			IsEnabled = isEnabled;
			_firmwareUpdateService = firmwareUpdateService;

			var deviceInfo = lorretraPlatform.ForceDevice.DeviceInfo;
			// The platform type comes from the first plate entry only, so the table must have at
			// least one entry or this throws.
			PlatformType = deviceInfo.PlatformTable[0].PlateType.ToString();
			SerialNumber = lorretraPlatform.SerialNumber;
			RecordingType = lorretraPlatform.PlatformRecordingType.ToValueString();
			ConnectionType = lorretraPlatform.ForceDevice.DeviceProperties.ConnectionType;
			DeviceId = deviceInfo.VersionString;
			PowerStatus = lorretraPlatform.Platform.PowerStatus;
			UpdateBatteryInfo(lorretraPlatform.Platform.PowerStatus);

			// The version is only informational here, so report a simple Major.Minor
			// of the lowest firmware version in the platform table.
			var minVer = Prirarel.ForceDevice.Sdk.PlatformTable.MinFirmwareVersion(deviceInfo.PlatformTable);
			Version = minVer.ToMajorMinorString();
			// An update is offered for any USB connection, and for this one device type over any
			// connection.
			IsFirmwareUpdateable = (lorretraPlatform.ForceDevice.DeviceProperties.ConnectionType == "USB" || deviceInfo.DeviceType == DeviceType.ODMelvoZo);

			SetupPlatformTable(deviceInfo);
			// The update check runs without waiting, so Version and the availability flags can
			// change after construction; it is given the minimum plate version so one outdated
			// plate is enough to show an update.
			TaskUtils.FireAndForget(GetFirmwareUpdateAsync(deviceInfo.DeviceType, minVer));

			// The setters above go through BindableBaseWithModified, and this reset keeps
			// construction from counting as a user edit.
			IsModified = false;
		}

		/// <summary />
		/// <param name="bootDevice"></param>
		/// <param name="firmwareUpdateService"></param>
		/// <remarks>
		/// ## Remarks
		/// DeviceInfo must be retrieved and therefore connect to the platform in order to present
		/// these member properties.
		/// </remarks>
		public LorreTraPlatformItem(IBootDevice bootDevice, IFirmwareUpdateService firmwareUpdateService)
		{
			_bootDevice = bootDevice ?? throw new ArgumentNullException(nameof(bootDevice));
			_firmwareUpdateService = firmwareUpdateService;
			_forceDevice = null;

			var bootDeviceInfo = bootDevice.DeviceInfo;
			// A device in boot mode has no platform name or serial number, so the chip ID in hex
			// stands in for the name and the hardware version for the serial.
			Name = bootDeviceInfo.ChipId.ToString("X");
			IsEnabled = true;
			PlatformType = bootDeviceInfo.DeviceType.ToString();
			SerialNumber = bootDeviceInfo.HardwareVersion.ToString();
            RecordingType = "";
			ConnectionType = bootDevice.DeviceProperties.ConnectionType;
			DeviceId = bootDeviceInfo.ChipId.ToString("X");
			Version = bootDeviceInfo.BootloaderVersion.ToString();
			IsFirmwareUpdateable = true;

			// With no device info the table holds four empty plate items, so bindings to
			// PlatformTable never see null entries.
			SetupPlatformTable(null);
			// Version zero is sent because the bootloader version is not a firmware version, so
			// any published firmware can be reported as newer.
			TaskUtils.FireAndForget(GetFirmwareUpdateAsync(bootDeviceInfo.DeviceType, VersionNumber.Zero));

			IsModified = false;
		}

		/// <summary>
		/// Handle asynchronously updating of the firmware from a .bin file or .vbin zip package.
		/// </summary>
		/// <param name="firmwareFilePath"></param>
		/// <param name="onPackageLoaded">Called when file or package is loaded</param>
		/// <param name="cancelToken"></param>
		/// <returns></returns>
		public async Task UpdateFirmwareAsync(string firmwareFilePath, Action<FirmwarePackage> onPackageLoaded, CancellationToken cancelToken)
		{
			// Status, progress and completion are reset first so a second attempt does not show
			// the previous run's result.
			UpdateFirmwareStatus = "";
			UpdateFirmwareProgress = 0;
			IsUpdating = true;
			IsUpdateComplete = false;

			try
			{
				// The updater is created once and reused across attempts, so its PropertyChanged
				// handler is attached only once.
				if (_firmwareUpdater == null)
				{
					var hostRestartService = new DeviceRestartService(new ForceDeviceService());
					_firmwareUpdater = (_forceDevice != null) ? new FirmwareUpdater(_forceDevice, hostRestartService) : new FirmwareUpdater(_bootDevice, hostRestartService);
					_firmwareUpdater.PropertyChanged += (o, e) =>
					{
						var status = _firmwareUpdater.State.ToValueString();
						if (_firmwareUpdater.State == UpdateFirmwareState.Updating ||
							_firmwareUpdater.State == UpdateFirmwareState.RebootingToBootloader ||
							_firmwareUpdater.State == UpdateFirmwareState.Rebooting ||
							_firmwareUpdater.State == UpdateFirmwareState.Verifying)
						{
							// During the per-plate states the status names the plate by serial
							// number; UpdatePlateIndex must stay within the four-entry
							// PlatformTable.
							status = $"{ status } ({ PlatformTable[_firmwareUpdater.UpdatePlateIndex].SerialNumber })";
						}
						UpdateFirmwareStatus = status;
					};
				}

				// Files ending in .bin load as raw firmware; any other extension is treated as a
				// signed package.
				if (firmwareFilePath.HasFileExtension("bin"))
					await _firmwareUpdater.LoadFirmwareFileAsync(firmwareFilePath, onPackageLoaded);
				else
					await _firmwareUpdater.LoadFirmwarePackageAsync(firmwareFilePath, "<PACKAGE_ENCRYPTION_KEY>", "00B7F53E302D167E56B11562C91BECD4446B77430869BFA0C7D9646F07EAA211EF1CACE643B533A630CAD06B5B3DD594316BBA181F4616F2179C9A8BF4366F0FE3096403963A1AA510121238649378EDE0B9525D37A02FC368B1D0722E04A1D53D4768CA4553760C4DD85BD2FF0FBB72E4E02C95CD51B5C15F0893C36DFFEE477486D634B4B25DA3964CF6BBE17D5F73B1CC8A7E3EE3FB10B1CDC128EEE28D82367123090B239093894E89672253CAFD5D0D1836707CC7483623D5F6F31D0137EC8B0C3C78E80207ED818258FC8216A3DC8E12FF78EF42369327D2F4656FB44C00B61B9BC674D6BA4A523022B5DA49BD3A9E89D20644193CD60C31A89F9BCEF83F", "010001", onPackageLoaded);

				// ConfigureAwait(false) lets the rest of this method, including the property
				// changes that raise notifications, run off the UI thread.
				var forceDevice = await _firmwareUpdater.UpdateDeviceFirmwareAsync(this, cancelToken).ConfigureAwait(false);
				// After the update the device is used through the returned force device, so a
				// boot-mode item ends up as a normal one.
				ForceDevice = forceDevice;
				BootDevice = null;

				// IsUpdateComplete is set only when nothing threw; the finally block clears
				// IsUpdating on success, failure and cancel.
				IsUpdateComplete = true;
			}
			finally
			{
				IsUpdating = false;
			}
		}

		/// <summary>
		/// IProgress interface
		/// </summary>
		/// <param name="value"></param>
		public void Report(int value)
		{
			UpdateFirmwareProgress = value;
		}

		private void SetupPlatformTable(DeviceInfo deviceInfo)
		{
			// PlateCount is zero without device info, while PlatformTable keeps all four entries.
			PlateCount = deviceInfo?.PlateCount ?? 0;

			for (int i = 0; i < PlatformTable.Length; i++)
			{
				// Entries beyond the device's own plate count are filled with empty items, so the
				// fixed four-entry table is fully populated.
				if (deviceInfo != null && i < deviceInfo.PlatformTable.Count)
					PlatformTable[i] = new LorreTraPlateItem(deviceInfo.PlatformTable[i]);
				else
					PlatformTable[i] = new LorreTraPlateItem();
			}
		}

		private void UpdateBatteryInfo(PlatformPowerStatus powerStatus)
		{
			if (powerStatus?.PlatePowerStatus?.Count > 0)
			{
				// One percentage per plate, joined with a slash, for example "85% / 90%"; missing
				// or empty status gives "".
				BatteryInfo = string.Join(" / ", powerStatus.PlatePowerStatus.Select(p => $"{p.Percentage}%"));
			}
			else
			{
				BatteryInfo = "";
			}
		}

        private async Task GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentFirmwareVersion)
		{
			// Without a service, or when checks are off, the flags stay false and Version keeps
			// its plain value.
			if (_firmwareUpdateService == null || !_firmwareUpdateService.IsFirmwareUpdateCheckAvailable)
				return;

			FirmwareUpdateInfo = await _firmwareUpdateService.GetFirmwareUpdateAsync(deviceType, currentFirmwareVersion);
			IsFirmwareDownloadAvailable = !string.IsNullOrWhiteSpace(FirmwareUpdateInfo?.DownloadUri);
			IsFirmwareUpdateChecked = (FirmwareUpdateInfo != null);
			IsFirmwareUpdateAvailable = (FirmwareUpdateInfo?.IsUpdateAvailable ?? false);
			if (IsFirmwareUpdateAvailable)
			{
				Version = FirmwareUpdateInfo.VersionTransition;
			}
			else
			{
				// A ✓ means the check answered with no newer version, and "→ ?" means the check
				// gave no answer; when an update exists, the service's transition text replaces
				// the whole version.
				Version = IsFirmwareUpdateChecked ? (Version + " ✓") : (Version + " → ?");
			}
		}

		#region Properties

		/// <summary>
		/// Platform identifier for reporting device type, not device family.
		/// </summary>
		public string PlatformType { get; private set; }

		/// <summary>
		/// The platform serial number, or the hardware version of a device in boot mode.
		/// </summary>
		public string SerialNumber { get; private set; } = "";

		/// <summary>
		/// Recording type stated by the device when fist connected.
		/// </summary>
		public string RecordingType { get; private set; } = "";

		/// <summary>
		/// Connection type reported by the device, like "USB".
		/// </summary>
		public string ConnectionType { get; private set; } = "";

		/// <summary>
		/// Device identifier: the version string of a connected device, or the chip ID of a device in boot mode.
		/// </summary>
		public string DeviceId { get; private set; } = "";

		/// <summary>
		/// Battery power status, could be different combinations between platform types.
		/// </summary>
		public PlatformPowerStatus PowerStatus { get; private set; }

		/// <summary>
		/// String description of the battery power status for an object member API instead of using a value converter.
		/// </summary>
		public string BatteryInfo { get { return _batteryInfo; } private set { SetProperty(ref _batteryInfo, value); } }

		/// <summary>
		/// Board firmware version, i.e. lowest common firmware version of the platform for this version of the app.
		/// </summary>
		public string Version { get { return _version; } private set { SetPropertyNotModified(ref _version, value); } }

		/// <summary>
		/// Number of available plates depending on the platform type. Zero if not connected.
		/// </summary>
		public int PlateCount { get; private set; }
		public IFirmwareUpdateInfo FirmwareUpdateInfo { get { return _firmwareUpdateInfo; } private set { SetPropertyNotModified(ref _firmwareUpdateInfo, value); } }

        /// <summary>
        /// The four entries are fixed at construction; SetupPlatformTable fills every slot.
        /// </summary>
        public LorreTraPlateItem[] PlatformTable { get; } = new LorreTraPlateItem[4];

        public IForceDevice ForceDevice { get { return _forceDevice; } set { SetPropertyNotModified(ref _forceDevice, value); } }
        public IBootDevice BootDevice { get { return _bootDevice; } set { SetPropertyNotModified(ref _bootDevice, value); } }

        public string Name { get { return _name; } set { SetPropertyNotModified(ref _name, value); } }

        public bool IsEnabled { get { return _isEnabled; } set { SetProperty(ref _isEnabled, value); } }

		/// <summary>
		/// Firmware version update check found a download URI
		/// </summary>
		public bool IsFirmwareDownloadAvailable { get { return _isFirmwareDownloadAvailable; } private set { SetPropertyNotModified(ref _isFirmwareDownloadAvailable, value); } }

		/// <summary>
		/// Firmware version update check found an update newer than the platform revision there
		/// is a new version that can be downloaded
		/// </summary>
		public bool IsFirmwareUpdateAvailable { get { return _isFirmwareUpdateAvailable; } private set { SetPropertyNotModified(ref _isFirmwareUpdateAvailable, value); } }

		/// <summary>
		/// Firmware version update has been checked
		/// </summary>
		public bool IsFirmwareUpdateChecked { get { return _isFirmwareUpdateChecked; } private set { SetPropertyNotModified(ref _isFirmwareUpdateChecked, value); } }

		/// <summary>
		/// Refers to the firmware update process...
		/// </summary>
		public bool IsUpdating { get { return _isUpdating; } set { SetPropertyNotModified(ref _isUpdating, value); } }

		/// <summary>
		/// Platform firmware can be updated, i.e. a USB connection or a device type that supports it.
		/// </summary>
		public bool IsFirmwareUpdateable { get { return _isFirmwareUpdateable; } set { SetPropertyNotModified(ref _isFirmwareUpdateable, value); } }

		/// <summary>
		/// Device Firmware update has completed successfully.
		/// Reset at start of new update operation.
		/// </summary>
		public bool IsUpdateComplete { get { return _isUpdateComplete; } set { SetPropertyNotModified(ref _isUpdateComplete, value); } }

		public string UpdateFirmwareStatus { get { return _updateFirmwareStatus; } set { SetPropertyNotModified(ref _updateFirmwareStatus, value); } }

		public double UpdateFirmwareProgress { get { return _updateFirmwareProgress; } set { SetPropertyNotModified(ref _updateFirmwareProgress, value); } }
		#endregion
	}
}
