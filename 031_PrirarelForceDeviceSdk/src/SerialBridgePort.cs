namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Serial bridge port selection
    /// </summary>
    public enum SerialBridgePort : byte
    {
        /// <summary>
        /// RS485 port
        /// </summary>
        RS485 = 0,

        /// <summary>
        /// BL652 bluetooth chip port
        /// </summary>
        BL652 = 1,

        /// <summary>
        /// USB VSP port
        /// </summary>
        USBVSP = 2,
    }
}
