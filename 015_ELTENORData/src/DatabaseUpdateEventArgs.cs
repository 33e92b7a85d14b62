/*
 * Carries a list of database updates and a separate previous update to event handlers, with the
 * newest entry of the list exposed as LastUpdate.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.Data
{
    public class DatabaseUpdateEventArgs : EventArgs
    {
        public List<DatabaseUpdate> Updates { get; }
        public DatabaseUpdate PreviousUpdate { get; }
        /// <summary>
        /// Returns the final element of Updates, or null when the list is empty.
        /// </summary>
        public DatabaseUpdate LastUpdate
        {
            get
            {
                if (Updates.Count > 0)
                {
                    return Updates[Updates.Count - 1];
                }

                return null;
            }
        }

        public DatabaseUpdateEventArgs(List<DatabaseUpdate> updates, DatabaseUpdate previousUpdate)
        {
            Updates = updates;
            PreviousUpdate = previousUpdate;
        }
    }
}
