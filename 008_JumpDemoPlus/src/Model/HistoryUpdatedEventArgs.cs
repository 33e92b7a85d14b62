using System;
using System.Collections.Generic;

namespace JumpDemoPlus.Model
{
    /// <summary>
    /// Raised by the history cache when a result arrives: every chart handle registered for that
    /// result, and a copy of the result.
    /// </summary>
    public class HistoryUpdatedEventArgs : EventArgs
    {
        public ICollection<int> Handles { get; }

        public IHistoryResult Result { get; }

        public HistoryUpdatedEventArgs(ICollection<int> handles, IHistoryResult result)
        {
            Handles = handles;
            Result = result;
        }
    }
}
