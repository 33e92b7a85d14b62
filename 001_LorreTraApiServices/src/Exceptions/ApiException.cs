using System;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices.Exceptions
{
    /// <summary>
    /// A failure of the API services, with a message meant for the user (no stack trace).
    /// </summary>
    public class ApiException : ClientException
    {
        public ApiException(string message) : base(message) { }

        public ApiException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// A failure that should not happen (bad input or output), reported with its stack trace.
    /// </summary>
    public class ApiTraceException : ApiException
    {
        public override bool IsStackTrace => true;

        public ApiTraceException(string message) : base(message) { }

        public ApiTraceException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The connection or the login was lost.
    /// </summary>
    public class ApiDroppedException : ApiException, IExceptionDropped
    {
        public bool IsDropped => true;

        public ApiDroppedException(string message) : base(message) { }

        public ApiDroppedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// A dropped connection or login that should not happen, reported with its stack trace.
    /// </summary>
    public class ApiTraceDroppedException : ApiDroppedException
    {
        public override bool IsStackTrace => true;

        public ApiTraceDroppedException(string message) : base(message) { }

        public ApiTraceDroppedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// A request that could not be sent or got no answer: counts as a dropped connection.
    /// </summary>
    public class ApiRequestException : ApiAttemptException, IExceptionDropped
    {
        public virtual bool IsDropped => true;

        public ApiRequestException(string message, int attempt) : base(message, attempt) { }
    }

    /// <summary>
    /// A request that was cancelled or timed out.
    /// </summary>
    public class ApiRequestTimeoutException : ApiRequestException, IExceptionTimeout
    {
        public bool IsTimeout => true;

        public ApiRequestTimeoutException(string message, int attempt) : base(message, attempt) { }
    }

    /// <summary>
    /// The body of a request could not be built, so nothing was sent: not a dropped connection.
    /// </summary>
    public class ApiRequestContentException : ApiRequestException
    {
        public override bool IsDropped => false;

        public ApiRequestContentException(string message, int attempt) : base(message, attempt) { }
    }
}
