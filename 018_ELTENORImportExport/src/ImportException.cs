using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Signals that a file or archive could not be imported.
    /// </summary>
    public class ImportException : Exception
    {
        public ImportException(string message) : base(message) { }
        /// <summary>
        /// Keeps the underlying failure available as InnerException.
        /// </summary>
        public ImportException(string message, Exception innerException) : base(message, innerException) { }
    }
}
