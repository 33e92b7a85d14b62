using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: LorreTraExtensions
    */

    public static class LorreTraExtensions
    {
        #region Methods

        /// <summary>
        /// Only the three MelvoZo kinds have a start command; any other type throws
        /// LorreTraException.
        /// </summary>
        public static DeviceCommand DeviceTypeToStartCommand(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.MelvoZo: return DeviceCommand.StartFD;
                case DeviceType.MelvoZoLite: return DeviceCommand.StartFDL;
                case DeviceType.MelvoZoMini: return DeviceCommand.StartFDM;
                default: throw new LorreTraException("Unsupported device type: {0}", deviceType);
            }
        }

        #endregion
    }

    #endregion
}
