using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk;

namespace Prirarel.ForceDevice.Firmware
{
    /// <summary>
    /// A device which supports the firmware update process.
    /// </summary>
    public interface IFirmwareUpdater : INotifyPropertyChanged
    {
        /// <summary>
        /// The current state of the firmware update process.
        /// </summary>
        UpdateFirmwareState State { get; }

        /// <summary>
        /// The index of the update plate for the update to the LoadPlatesFirmwareVersions collection.
        /// </summary>
        int UpdatePlateIndex { get; }

        /// <summary>
        /// Gets the firmware contained inside the firmware package used to update the device.
        /// </summary>
        string UpdatePlateFirmwareFile { get; }

        /// <summary>
        /// Sets an existing firmware package as the current firmware package.
        /// </summary>
        /// <param name="package">The firmware package to set.</param>
        void SetFirmwarePackage(FirmwarePackage package);

        /// <summary>
        /// Loads the firmware package from a provided file.
        /// </summary>
        /// <param name="packageFile">The file path to load the firmware package from.</param>
        /// <param name="password">The password to use in decryption progress.</param>
        /// <param name="verifierKey">The verifier key to use to verify the package signature.</param>
        /// <param name="verifierKey2">An optional second verifier key to use to verify the package signature.</param>
        /// <param name="onLoaded">Optional callback which is executed once the firmware is loaded.</param>
        /// <returns>Awaitable task containing the load process.</returns>
        Task LoadFirmwarePackageAsync(string packageFile, string password, string verifierKey, string verifierKey2 = null, Action<FirmwarePackage> onLoaded = null);

        /// <summary>
        /// Loads a single firmware file.
        /// </summary>
        /// <param name="firmwareFile">The firmware file to load.</param>
        /// <param name="onLoaded">Optional callback which is executed once the firmware is loaded.</param>
        /// <returns>Awaitable task containing the load process.</returns>
        Task LoadFirmwareFileAsync(string firmwareFile, Action<FirmwarePackage> onLoaded = null);

        /// <summary>
        /// Loads a single firmware file.
        /// </summary>
        /// <param name="firmwareFile">The firmware file to load.</param>
        /// <param name="zipPassword">The password to use to decrypt the firmware zip.</param>
        /// <param name="onLoaded">Optional callback which is executed once the firmware is loaded.</param>
        /// <returns>Awaitable task containing the load process.</returns>
        Task LoadFirmwareFileAsync(string firmwareFile, string zipPassword, Action<FirmwarePackage> onLoaded = null);

        /// <summary>
        /// Updates the device firmware.
        /// </summary>
        /// <param name="progress">The progress callback.</param>
        /// <param name="cancelToken">Cancellation token.</param>
        /// <returns>Awaitable task containing an IForceDevice of the updated device.</returns>
        Task<IForceDevice> UpdateDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken);
    }

    /// <summary>
    /// The states that the device can be in during an update.
    /// </summary>
    public enum UpdateFirmwareState
    {
        /// <summary>
        /// Initialised is the first member and has the value 0, so it is what a default or
        /// unassigned UpdateFirmwareState holds.
        /// </summary>
        Initialised,
        /// <summary>
        /// Members take their values from their position, with none given explicitly. Inserting or
        /// reordering a member changes the numbers of every later member, so any code that stores,
        /// compares or range-checks the numeric values would read a different state.
        /// </summary>
        ValidatingFile,
        ReadyToUpdate,
        RebootingToBootloader,
        Updating,
        Verifying,
        Rebooting,
        UpdatingBootloader,
        UpdatingBluetooth,
        /// <summary>
        /// Completed has the value 9 and Failed the value 10 because of their position as the last
        /// two members.
        /// </summary>
        Completed,
        Failed
    }
}
