using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Signals that no recording data was found for a recording (CSV recording files).
    /// </summary>
    public class RecordingFinderException : Exception
    {
        public RecordingFinderException(string message) : base(message) { }
        /// <summary>
        /// Keeps the underlying failure available as InnerException.
        /// </summary>
        public RecordingFinderException(string message, Exception innerException) : base(message, innerException) { }
    }
}
