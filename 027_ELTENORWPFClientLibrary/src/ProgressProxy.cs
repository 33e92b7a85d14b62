/*
 * Stores the latest progress value and status text it receives and raises Updated so listeners can
 * read both from its properties.
 */
using System;

using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public class ProgressProxy : IProgress, IProgressDestination
    {
        #region IProgress Members
        public void UpdateProgress(double progress, string status)
        {
            Progress = progress;
            Status = status;
            Updated?.Invoke(this, EventArgs.Empty);
        }
        public double Progress { get; private set; }
        public string Status { get; private set; }

        public event EventHandler Updated;

        #endregion
    }
}
