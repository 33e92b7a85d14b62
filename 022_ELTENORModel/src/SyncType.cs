namespace ELTENOR.Model
{
    /// <summary>
    /// Every member has an explicit value, so declaration order does not matter. ChangeCore is 7
    /// although it is listed second, and the values 0 to 7 are all used once. Keep and Uploaded
    /// both clear the sync state but remain distinct values.
    /// </summary>
    public enum SyncType
    {
        /// <summary>
        /// Keep - Keep without performing any operation - Clear Sync Flag and Value
        /// </summary>
        Keep = 0,       // Clear the Sync Bits from Flag and Make Value Null
        /// <summary>
        /// Change - Update existing packet without changing update date - flag + 1
        /// </summary>
        Change = 1,     // Change existing Packet without updating date.(Flag+1)
        /// <summary>
        /// ChangeCore - Update core without updating date - flag + 1
        /// </summary>
        ChangeCore = 7, // Change existing Packet Core Data Only without updating date.(Flag+1)
        /// <summary>
        /// Upload - Update and validate - flag + 1
        /// </summary>
        Upload = 2,      // Change Existing Packet and Update date.(Flag+1)
        /// <summary>
        /// Download - Update and validate - flag + 1
        /// </summary>
        Download = 3,    // Same as Upload but for Download Only. (Flag+1)
        /// <summary>
        /// Uploaded - Keep - Clear Sync Flag and Value
        /// </summary>
        Uploaded = 4,   // Made Keep.  Clear the Sync Bits from Flag and Make Value Null
        /// <summary>
        /// Creating - Create new packet
        /// </summary>
        Creating = 5,   // Create new packet or Directory
        /// <summary>
        /// Import - Create or modify packet - flag + 1
        /// </summary>
        Import = 6      // Create or Modify packet
    }
}
