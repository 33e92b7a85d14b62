/*
 * An API exception that also records which attempt failed; both constructors store the attempt
 * number unchanged in the read-only Attempt.
 */
using System;

namespace LorreTra.ApiServices.Exceptions
{
    public class ApiAttemptException : ApiException
    {
        public ApiAttemptException(string message, int attempt) : base(message)
        {
            Attempt = attempt;
        }

        public ApiAttemptException(string message, int attempt, Exception innerException) : base(message, innerException)
        {
            Attempt = attempt;
        }

        public int Attempt { get; }
    }
}
