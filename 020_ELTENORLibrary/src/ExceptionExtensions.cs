using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Library
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception and its inner exceptions (all of an AggregateException's), outermost first.
        /// </summary>
        private static IEnumerable<Exception> Chain(Exception ex)
        {
            if (ex == null)
                yield break;
            yield return ex;
            var inners = ex is AggregateException aggregate ? aggregate.InnerExceptions : (IEnumerable<Exception>)new[] { ex.InnerException };
            foreach (var inner in inners)
                foreach (var e in Chain(inner))
                    yield return e;
        }

        public static Exception InnermostException(this Exception ex)
        {
            while (ex?.InnerException != null)
                ex = ex.InnerException;
            return ex;
        }

        public static string InnermostMessage(this Exception ex) => ex.InnermostException()?.Message;

        /// <summary>
        /// First exception in the chain (itself included) that matches, or null.
        /// </summary>
        public static Exception SearchInnerException(this Exception ex, Func<Exception, bool> predicate)
        {
            return Chain(ex).FirstOrDefault(predicate);
        }

        /// <summary>
        /// Messages of the exception and its inner exceptions joined by separator.
        /// </summary>
        /// <param name="isDistinct">Leave out messages already given</param>
        /// <param name="isSkipAggregate">Leave out the summary messages of AggregateExceptions</param>
        public static string CompositeMessage(this Exception ex, string separator = "\r\n", bool isDistinct = false, bool isSkipAggregate = false)
        {
            var messages = Chain(ex).Where(e => !(isSkipAggregate && e is AggregateException)).Select(e => e.Message);
            if (isDistinct)
                messages = messages.Distinct();
            return string.Join(separator, messages);
        }

        /// <summary>
        /// Type and message of the exception and each inner exception, one a line.
        /// </summary>
        public static string DetailedMessage(this Exception ex)
        {
            return string.Join("\r\n", Chain(ex).Select(e => e.GetType().Name + ": " + e.Message));
        }

        /// <summary>
        /// Every exception in the chain with its stack trace, unless the exception says it gives none.
        /// </summary>
        public static string FullMessage(this Exception ex)
        {
            if (ex == null)
                return null;
            if (ex is IExceptionStackTrace trace && !trace.IsStackTrace)
                return ex.DetailedMessage();
            return ex.ToString();
        }
    }
}
