#pragma warning disable CA1032 // Implement standard exception constructors (MessageFormat is here...)

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: LorreTraException
    */

    public class LorreTraException : System.Exception
    {
        #region Constructors

        /// <summary>
        /// The message is built with string.Format, so a format that does not match args throws
        /// FormatException here.
        /// </summary>
        public LorreTraException(string format, params object[] args)
        : base(string.Format(format, args))
        {
        }

        public LorreTraException(System.Exception innerException, string format, params object[] args)
        : base(string.Format(format, args), innerException)
        {
        }

        #endregion
    }

    #endregion
}

#pragma warning restore CA1032 // Implement standard exception constructors
