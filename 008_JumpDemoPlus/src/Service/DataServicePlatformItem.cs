using ELTENOR.Platform;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Platform Item
    /// </summary>
    public class DataServicePlatformItem
    {
        /// <summary>
        /// The platform index
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// The platform name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Is it a valid platform
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// The platform power status
        /// </summary>
        public PlatformPowerStatus PowerStatus { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServicePlatformItem(int platformIdx, string name, bool isValid, PlatformPowerStatus powerStatus)
        {
            // Invalid platforms are still carried as items with IsValid false rather than being
            // left out, so index and name stay available for display.
            PlatformIdx = platformIdx;
            Name = name;
            IsValid = isValid;
            PowerStatus = powerStatus;
        }

        #region Overrides

        /// <inheritdoc />
        public override string ToString()
        {
            // The text is "index = name", with " (Invalid)" appended only for platforms not marked
            // valid, for example "0 = Left (Invalid)".
            return string.Format("{0} = {1}{2}", PlatformIdx, Name, IsValid ? "" : " (Invalid)");
        }

        #endregion
    }
}
