using System;
using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    /// <summary>
    /// A client failure that is logged with its stack trace (an internal fault rather than a
    /// message for the user).
    /// </summary>
    public class ClientTraceException : ClientException
    {
        public override bool IsStackTrace => true;

        public ClientTraceException(string message) : base(message) { }

        public ClientTraceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
