/*
 * Flattens a PlateDetails into display strings: plate type name, serial number, and hardware,
 * firmware and Bluetooth firmware versions formatted with ToVersionString.
 */
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
    public class LorreTraPlateItem
    {
        public string PlateType { get; set; }
        public string SerialNumber { get; set; }
        public string HWVersion { get; set; }
        public string FWVersion { get; set; }
        public string FWVersionBluetooth { get; set; }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public LorreTraPlateItem()
        {
            
        }

        /// <summary>
        /// Copies each value once; later changes to plateDetails are not reflected.
        /// </summary>
        public LorreTraPlateItem(PlateDetails plateDetails)
        {
            PlateType = plateDetails.PlateType.ToString();
            SerialNumber = plateDetails.SerialNumber;
            HWVersion = plateDetails.HWVersion.ToVersionString();
            FWVersion = plateDetails.FWVersion.ToVersionString();
            FWVersionBluetooth = plateDetails.FWVersionBluetooth.ToVersionString();
        }
    }
}
