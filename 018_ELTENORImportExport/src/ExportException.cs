using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Signals that a recording or file could not be exported.
    /// </summary>
    public class ExportException : Exception
    {
        public ExportException(string message) : base(message) { }
        /// <summary>
        /// Keeps the underlying failure available as InnerException.
        /// </summary>
        public ExportException(string message, Exception innerException) : base(message, innerException) { }
    }
}
