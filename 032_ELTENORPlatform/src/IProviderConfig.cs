namespace ELTENOR.Platform
{
    /// <summary>
    /// Configuration of a platform provider, stored as the string that the provider's
    /// RegisterProvider reads back.
    /// </summary>
    public interface IProviderConfig
    {
        /// <summary>
        /// Gets the configuration as a string.
        /// </summary>
        string Serialize();
    }
}
