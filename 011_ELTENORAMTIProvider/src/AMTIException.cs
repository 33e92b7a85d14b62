using System;

namespace ELTENOR.AMTIProvider
{
    /// <summary>
    /// Raised for AMTI provider and driver failures; the message is formatted with args when any
    /// are given.
    /// </summary>
    public class AMTIException : Exception
    {
        public AMTIException(string message, params object[] args)
            : base(FormatMessage(message, args))
        {
        }

        public AMTIException(Exception innerException, string message, params object[] args)
            : base(FormatMessage(message, args), innerException)
        {
        }

        static string FormatMessage(string message, object[] args)
        {
            return args == null || args.Length == 0 ? message : String.Format(message, args);
        }
    }
}
