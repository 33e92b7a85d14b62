using System;

namespace ELTENOR.Client
{
    /// <summary>
    /// None is zero; each other value selects which bulk mutex is taken.
    /// </summary>
    public enum ClientServiceBulkMutexType
    {
        None = 0,

        Location, // require location mutex
        Update, // runner update mutex
        Action // apply action mutex


    }
}
