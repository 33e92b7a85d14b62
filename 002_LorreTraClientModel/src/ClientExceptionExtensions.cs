/*
 * Classifies exceptions for the client. Is* methods test the exception itself, and Contains*
 * methods apply the same test through ContainsMatch. The Find* methods use SearchInnerException to
 * pull a value from the first matching exception. The classes cover cancellation, sync,
 * dependency, dropped, timeout, system failure and server status codes.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Net;

namespace LorreTra.ClientModel
{
    public static class ClientExceptionExtensions
    {
        public static bool IsCancel(
            this Exception ex)
        {
            // OperationCanceledException also covers its subclass TaskCanceledException, so task
            // cancellations count as cancels.
            return ((ex is ClientCancelException) || (ex is OperationCanceledException));
        }
        public static bool ContainsIsCancel(
            this Exception ex)
        {
            return ex.ContainsMatch(e => e.IsCancel());
        }
        public static bool IsSync(
            this Exception ex)
        {
            return (ex is ClientSyncException);
        }
        public static bool ContainsIsSync(
            this Exception ex)
        {
            return ex.ContainsMatch(e => e.IsSync());
        }
        public static bool IsDepends(
            this Exception ex)
        {
            return (ex is ClientDependsException);
        }
        public static bool ContainsIsDepends(
            this Exception ex)
        {
            return ex.ContainsMatch(e => e.IsDepends());
        }
        public static EntityId FindDependsOwnerId(
            this Exception ex)
        {
            // Returns null when no ClientDependsException is found.
            return ((ex.SearchInnerException(e => e is ClientDependsException)) as ClientDependsException)?.OwnerId;
        }
        public static bool ContainsIsDropped(
            this Exception ex)
        {
            // Exceptions that do not implement IExceptionDropped count as not dropped.
            return ex.ContainsMatch(e => (e as IExceptionDropped)?.IsDropped ?? false);
        }
        public static bool ContainsIsTimeout(
            this Exception ex)
        {
            return ex.ContainsMatch(e => (e as IExceptionTimeout)?.IsTimeout ?? false);
        }

        public static bool IsSystemDropped(
            this Exception ex)
        {
            // A null exception gives false. Otherwise true for out-of-memory, stack overflow,
            // unauthorized access, thread abort and thread interrupt exceptions.
            return ((ex != null) && ((ex is OutOfMemoryException) || (ex is StackOverflowException)
                || (ex is UnauthorizedAccessException) || (ex is System.Threading.ThreadAbortException) || (ex is System.Threading.ThreadInterruptedException)));
        }
        public static bool ContainsSystemDroppedException(
            this Exception ex)
        {
            return ex.ContainsMatch(e => e.IsSystemDropped());
        }

        public static bool ContainsIsDroppedOrSystemDropped(
            this Exception ex)
        {
            return (ex.ContainsIsDropped() || ex.ContainsSystemDroppedException());
        }

        public static bool IsSystemSyncException(
            this Exception ex)
        {
            // A narrower set than IsSystemDropped: only out-of-memory and stack overflow.
            return ((ex != null) && ((ex is OutOfMemoryException) || (ex is StackOverflowException)));
        }
        public static bool ContainsSystemSyncException(
            this Exception ex)
        {
            return ex.ContainsMatch(e => e.IsSystemSyncException());
        }

        public static HttpStatusCode? GetServerResponse(this Exception ex)
        {
            return ((ex as IExceptionResponse)?.ServerResponse);
        }
        public static bool IsServerResponse(
            this Exception ex, HttpStatusCode code)
        {
            var result = ex.GetServerResponse();
            // An exception without a server response never matches any code.
            return (result.HasValue ? (result.Value == code) : false);
        }
        public static HttpStatusCode? FindServerResponse(this Exception ex)
        {
            // Only the first exception implementing IExceptionResponse is used, so
            // ContainsServerResponse compares that one code alone.
            return (((ex.SearchInnerException(e => e is IExceptionResponse)) as IExceptionResponse)?.ServerResponse);
        }
        public static bool ContainsServerResponse(
            this Exception ex, HttpStatusCode code)
        {
            var result = ex.FindServerResponse();
            return (result.HasValue ? (result.Value == code) : false);
        }
        public static bool ContainsIsStackTrace(
                this Exception ex)
        {
            // Each exception that does not implement IExceptionStackTrace counts as a match. Only
            // exceptions implementing the interface can report false.
            return ex.ContainsMatch(e => (e as IExceptionStackTrace)?.IsStackTrace ?? true);
        }
    }
}
