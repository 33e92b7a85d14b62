/*
 * Updates device firmware over a USB connection by restarting the device into its bootloader,
 * finding the bootloader's serial port and sending images through a DfuOperation.
 * UpdateDeviceFirmwareAsync picks the image that matches the hardware version and refuses a
 * downgrade. It then runs a bootloader pass only when the device's bootloader is older, followed
 * by the application pass. Each pass goes through DfuUpdateAsync, which reboots into boot mode,
 * transfers, then closes, reopens and reinitialises _forceDevice so the next pass or caller has a
 * live device. State is stepped through each phase and reaches Completed only on success.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;
using Nordic.nRF.DFU;
using Serilog;
using Prirarel.ForceDevice.Sdk;
using Prirarel.ForceDevice.Sdk.Platforms.NETFramework;

namespace Prirarel.ForceDevice.Firmware
{
    public class DFUFirmwareUpdater : FirmwareUpdaterBase
    {
        // vendor id (VID) and product id (PID) of a device in bootloader mode
        private const uint BOOT_VID = 0x1915;
        private const uint BOOT_PID = 0x521F;

        public DFUFirmwareUpdater(IForceDevice forceDevice, IDeviceRestartService deviceRestartService = null) : base(forceDevice, deviceRestartService)
        {
            // The string comparison is exact and case-sensitive, so any other connection type
            // fails here, after the base constructor has run.
            if(forceDevice.DeviceProperties.ConnectionType != "USB")
                throw new InvalidOperationException($"DFU firmware update is only supported with a USB connection");
        }

        public override async Task<IForceDevice> UpdateDeviceFirmwareAsync(IProgress<int> progress, CancellationToken cancelToken)
        {
            // The firmware package must be loaded before this is called.
            if(_firmwarePackage == null)
                throw new InvalidOperationException($"A firmware package has not been loaded");

            _logger.Information("Updating with multi-part firmware using DFU");
            try
            {
                progress?.Report(0);

                // The same index selects both the manifest entry here and the raw image bytes in
                // ReadDfuUpdatesFromPackage, so the two lists must line up.
                int firmwareFileIndex = FindCompatibleFirmwareIndex(_forceDevice.DeviceInfo.Version.HardwareVersion);
                UpdatePlateFirmwareFile = _firmwarePackage.Manifest.FirmwareFiles[firmwareFileIndex].FirmwareFile;
                // Only a strictly newer device version is refused, so reflashing the same version
                // is allowed.
                if(_forceDevice.DeviceInfo.PlatformTable[0].FirmwareVersion > _firmwarePackage.Manifest.FirmwareVersion)
                    throw new FirmwareUpdateException( $"Curent device firmware version {_forceDevice.DeviceInfo.PlatformTable[0].FirmwareVersion} is greater than update version {_firmwarePackage.Manifest.FirmwareVersion}" );

                // The bootloader pass runs only when the device's bootloader is strictly older
                // than the package's.
                bool updateBootloader = (_forceDevice.DeviceInfo.PlatformTable[0].BootloaderVersion < _firmwarePackage.Manifest.BootloaderVersion);
                // Example: with a bootloader pass, that pass takes stage 0 and the main pass stage
                // 1 of 4; without one, the main pass takes stage 0 of 3.
                int totalProgressStages = updateBootloader ? 4 : 3;
                int progressStage = 0;

                if(updateBootloader)
                {
                    DfuUpdates bootloaderUpdates = ReadDfuUpdatesFromPackage(firmwareFileIndex, true);
                    await DfuUpdateAsync( bootloaderUpdates, (UpdateFirmwareState.UpdatingBootloader), new ChildProgress( progressStage++, 1, totalProgressStages, progress) );
                }

                DfuUpdates mainUpdates = ReadDfuUpdatesFromPackage(firmwareFileIndex, false);
                await DfuUpdateAsync( mainUpdates, UpdateFirmwareState.Updating, new ChildProgress(progressStage++, 3, totalProgressStages, progress));

                progress?.Report(100);
            }
            catch( Exception e ) when( !(e is OperationCanceledException) )
            {
                // The filter lets cancellation propagate unwrapped, while everything else,
                // including the FirmwareUpdateException above, is rewrapped with this prefix.
                throw new FirmwareUpdateException("Error updating device firmware - " + e.Message, e);
            }

            State = UpdateFirmwareState.Completed;
            return _forceDevice;
        }

        private DfuUpdates ReadDfuUpdatesFromPackage(int firmwareFileIndex, bool bootImage)
        {
            // Each firmware image is itself a zip archive holding an init packet (.dat) and an
            // image (.bin) for the boot and app parts.
            using (var stream = new MemoryStream(_firmwarePackage.FirmwareImages[firmwareFileIndex]))
            {
                using (ZipFile zf = ZipFile.Read(stream, new ReadOptions(){ Encoding = System.Text.Encoding.UTF8 } ))
                {
                    var updates = new System.Collections.Generic.List<FirmwareUpdate>();
                    // A missing entry leaves that property null through the ?. operator rather
                    // than throwing here.
                    if(bootImage)
                        updates.Add( new FirmwareUpdate{ InitPacket = zf.FindEntry( "boot.dat" )?.ExtractImage(), FirmwareImage = zf.FindEntry( "boot.bin" )?.ExtractImage() });
                    else
                        updates.Add( new FirmwareUpdate{ InitPacket = zf.FindEntry( "app.dat" )?.ExtractImage(), FirmwareImage = zf.FindEntry( "app.bin" )?.ExtractImage() });
                    return new DfuUpdates( updates );
                }
            }
        }

        /// <summary>
        /// Every call restarts into the bootloader, so a bootloader-plus-app update reboots the
        /// device twice.
        /// </summary>
        private async Task DfuUpdateAsync(DfuUpdates dfuUpdates, UpdateFirmwareState updateState, IProgress<int> progress)
        {
            State = UpdateFirmwareState.RebootingToBootloader;
            string serialPort = await EnterBootModeAsync();

            progress?.Report(5);

            _logger.Information( "Setting up DFU serial transport on {SerialPort}", serialPort );
            // The serial port connection to the device's bootloader.
            var transport = new DfuTransportSerial( serialPort, (short)16 );

            progress?.Report(10);
            State = updateState;

            DfuOperation dfu = new DfuOperation( dfuUpdates, transport, false );

            // After the transfer, progress jumps to the fixed 75 mark while the device reconnects.
            await dfu.Start(true, new ChildProgress( 1, 7, 10, progress ));

            progress?.Report(75);
            State = UpdateFirmwareState.Rebooting;

            // The device is closed and reopened after the transfer so it is initialised again for
            // the next pass or for the caller.
            await _forceDevice.CloseAsync();

            // Re-connect to device
            await _forceDevice.OpenAsync(20000);
            await _forceDevice.InitialiseAsync();
        }

        private async Task<string> EnterBootModeAsync()
        {
            // The id is read before restarting because it is what identifies the device once it
            // re-enumerates in bootloader mode.
            string forceDeviceId = _forceDevice.DeviceProperties.DeviceId;

            await _forceDevice.StartBootModeAsync(0);

            // poll for a maximum of 10 seconds for the device to reconnect to PC.
            for(int i = 0; i < 20; i++)
            {
                // 20 polls 500 ms apart give about 10 seconds before giving up with
                // FirmwareUpdateException.
                await Task.Delay(500);

                // find COM port for device
                string comPort = USB.FindComPortForConnectedDevice( forceDeviceId, BOOT_VID, BOOT_PID, 0u );
                if(!string.IsNullOrEmpty(comPort)) return comPort;
            }

            throw new FirmwareUpdateException( "Unable to find device connected in bootloader mode" );
        }
    }
}
