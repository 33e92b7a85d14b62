namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Power State request from force frame device
    /// </summary>
    public enum PowerState : byte
    {
        /// <summary>
        /// physical device must have charge going to it to be able to arbitrate a MP wake request.
        /// All non essential logic is shut down and device needs to be woken by a host command, new
        /// physical connction, or device plate button.
        /// </summary>
        WakeFromStandby = 0x00,


        /// <summary>
        /// Essential power memory is retained while charge is available and a wake request can be honoured;
        /// preserve the libre mode
        /// </summary>
        GoToStandby = 0x01,


        /// <summary>
        /// Essential power memory is not being actively refreshed and a wake request cannot be honoured.
        /// </summary>
        PowerOff = 0x02,


        /// <summary>
        /// reduced charge mode with a host wake.
        /// Device is eligable for power off state after a time of low power.
        /// </summary>
        PowerLow = 0x03,

        /// <summary>
        /// full power mode
        /// </summary>
        PowerFull = 0x04,
    }
}
