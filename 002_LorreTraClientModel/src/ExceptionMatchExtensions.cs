using System;
using ELTENOR.Library;

namespace LorreTra.ClientModel
{
    /// <summary>
    /// True when the exception or any exception inside it (inner exceptions, and all of an
    /// AggregateException's) matches; a null exception never matches.
    /// </summary>
    internal static class ExceptionMatchExtensions
    {
        internal static bool ContainsMatch(this Exception ex, Func<Exception, bool> match)
        {
            return (ex.SearchInnerException(match) != null);
        }
    }
}
