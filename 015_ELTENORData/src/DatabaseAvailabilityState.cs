using System.Data.SqlServerCe;

using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    /// <summary>
    /// Status of a database while it is checked or changed. Opened and Closed both mean checking
    /// finished, and Failed means it did not.
    /// </summary>
    public enum DatabaseAvailabilityState
    {
        None,       // Nothing happening with the database
        Checking,   // Checking the database
        Creating,   // Creating
        Repairing,  // Copy recreate, deleted, set as copy
        Shrinking,  // Small fixes complete, may need shrink
        Copying,    // Copying a database
        Upgrading,  // Database is undergoing and upgrade 
        Opened,     // Database is checked and may be opened
        Closed,     // Database is checked but cannot be opened (ie. access issue)
        Failed      // Failed to check the database
    }
}
