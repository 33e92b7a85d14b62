namespace ELTENOR.Platform
{
    /// <summary>
    /// How a platform is connected to the computer.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// Not known or not given by the provider.
        /// </summary>
        None = 0,

        /// <summary>
        /// USB (or serial over USB).
        /// </summary>
        USB,

        /// <summary>
        /// Bluetooth low energy.
        /// </summary>
        BTLE,

        /// <summary>
        /// Same as <see cref="BTLE"/>.
        /// </summary>
        Bluetooth = BTLE,
    }
}
