/*
 * Exception type for database errors, optionally wrapping the underlying exception.
 */
using System;


namespace ELTENOR.Data
{
    public class DatabaseException : Exception
    {
        public DatabaseException ( string message, Exception innerException = null ) : base ( message, innerException )
        {
        }
    }
}
