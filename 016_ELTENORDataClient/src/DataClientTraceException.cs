using System;


namespace ELTENOR.DataClient
{
    /// <summary>
    /// Defines the <see cref="DataClientTraceException" />
    /// </summary>
    public class DataClientTraceException : DataClientException
    {
        /// <summary>
        /// Gets the IsStackTrace is get only.
        /// </summary>
        public override bool IsStackTrace => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataClientTraceException"/> class.
        /// </summary>
        /// <param name="message"> The message<see cref="string"/> </param>
        public DataClientTraceException(string message): base (message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataClientTraceException"/> class.
        /// </summary>
        /// <param name="message"> The message<see cref="string"/> </param>
        /// <param name="innerException"> The innerException<see cref="Exception"/> </param>
        public DataClientTraceException(string message, System.Exception innerException): base(message, innerException) { }
    }
}
