using System;

namespace LorreTra.ClientModel
{
    /// <summary>
    /// Raised for a dropped connection; it reports itself as dropped, so it is still recognised
    /// when thrown without the exception that caused it.
    /// </summary>
    public class ClientDroppedException : ClientException, IExceptionDropped
    {
        public bool IsDropped => true;

        public ClientDroppedException(string message) : base(message) { }

        public ClientDroppedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
