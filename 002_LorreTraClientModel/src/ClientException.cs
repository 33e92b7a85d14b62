using System;
using ELTENOR.Library;

namespace LorreTra.ClientModel
{
    /// <summary>
    /// Base of the client's own failures. These carry a message meant for the user, so by default
    /// no stack trace goes with them; subclasses may ask for one.
    /// </summary>
    public class ClientException : Exception, IExceptionStackTrace
    {
        public virtual bool IsStackTrace => false;

        public ClientException(string message) : base(message) { }

        public ClientException(string message, Exception innerException) : base(message, innerException) { }
    }
}
