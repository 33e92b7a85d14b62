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
        /// Only the three LorreTra kinds have a start command; any other type throws
        /// LorreTraException.
        /// </summary>
        public static DeviceCommand DeviceTypeToStartCommand(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.LorreTra: return DeviceCommand.StartMeasExt;
                case DeviceType.MelvoZoLite: return DeviceCommand.StartMeasExt;
                case DeviceType.MelvoZoMini: return DeviceCommand.StartMeasExt;
                default: throw new LorreTraException("Unsupported device type: {0}", deviceType);
            }
        }

        #endregion
    }

    #endregion
}
