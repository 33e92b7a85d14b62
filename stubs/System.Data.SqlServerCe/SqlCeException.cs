// Stand-in for SQL Server Compact (System.Data.SqlServerCe) that hands the work to SQLite: the
// error raised when SQLite refuses a command, so that callers catching SqlCeException see it.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        public SqlCeException(string message)
            : base(message)
        {
        }

        public SqlCeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
