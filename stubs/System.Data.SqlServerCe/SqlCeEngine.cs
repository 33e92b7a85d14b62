// Stand-in for SQL Server Compact (System.Data.SqlServerCe) that hands the work to SQLite: creates,
// checks and compacts the database file. LINQ to SQL calls CreateDatabase by reflection.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void CreateDatabase()
        {
            var path = SqlCeConnection.FilePath(connectionString);
            if (File.Exists(path))
            {
                throw new SqlCeException("File already exists. Try using a different database name. [ File name = " + path + " ]");
            }
            Run(path, true, "PRAGMA user_version = 1");
        }

        // Rows are never dropped: the indexes are rebuilt and the file must then pass SQLite's
        // integrity check, else the repair fails.
        public void Repair(string connectionString, RepairOption options)
        {
            var path = SqlCeConnection.FilePath(connectionString ?? this.connectionString);
            if (Run(path, false, "PRAGMA integrity_check") == "ok") return;
            Run(path, false, "REINDEX");
            var check = Run(path, false, "PRAGMA integrity_check");
            if (check != "ok") throw new SqlCeException("The database file could not be repaired: " + check);
        }

        public void Shrink()
        {
            Run(SqlCeConnection.FilePath(connectionString), false, "VACUUM");
        }

        private static string Run(string path, bool create, string sql)
        {
            if (!create && !File.Exists(path))
            {
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]");
            }
            try
            {
                using (var con = SqlCeConnection.OpenFile(path, create))
                using (var command = con.CreateCommand())
                {
                    command.CommandText = sql;
                    return Convert.ToString(command.ExecuteScalar());
                }
            }
            catch (SqliteException ex)
            {
                throw new SqlCeException(ex.Message, ex);
            }
        }

        public void Dispose()
        {
        }
    }
}
