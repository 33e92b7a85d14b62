// Stand-in for SQL Server Compact (System.Data.SqlServerCe) that hands the work to SQLite
// (Mono.Data.Sqlite over the system's libsqlite3). LINQ to SQL picks its SQL Server Compact mode
// from this type's full name, so the name stays System.Data.SqlServerCe.SqlCeConnection.
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string connectionString = "";
        private SqliteConnection inner;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }

        public override string Database => "";

        public override string DataSource => FilePath(connectionString);

        public override string ServerVersion => Inner.ServerVersion;

        public override ConnectionState State => inner?.State ?? ConnectionState.Closed;

        internal SqliteConnection Inner => inner ?? throw new InvalidOperationException("The connection is not open");

        // Only Data Source matters here; Password, Max Database Size, Persist Security Info and the
        // other SQL Server Compact keys have no SQLite counterpart and are left unused.
        internal static string FilePath(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            if (!builder.TryGetValue("Data Source", out value))
            {
                builder.TryGetValue("DataSource", out value);
            }
            var path = Convert.ToString(value) ?? "";
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        // Guids are kept as text so that the Guid literals in the project's SQL compare equal to
        // the parameters; foreign keys are enforced, as SQL Server Compact does.
        internal static SqliteConnection OpenFile(string path, bool create)
        {
            var builder = new SqliteConnectionStringBuilder { DataSource = path, BinaryGUID = false, FailIfMissing = !create };
            var con = new SqliteConnection(builder.ToString());
            con.Open();
            using (var command = con.CreateCommand())
            {
                command.CommandText = "PRAGMA foreign_keys = ON";
                command.ExecuteNonQuery();
            }
            return con;
        }

        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open");
            inner?.Dispose();
            var path = DataSource;
            if (!File.Exists(path))
            {
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]");
            }
            try
            {
                inner = OpenFile(path, false);
            }
            catch (SqliteException ex)
            {
                inner = null;
                throw new SqlCeException(ex.Message, ex);
            }
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (inner == null) return;
            inner.Dispose();
            inner = null;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // SQLite offers only serializable transactions; a deferred (ReadCommitted) one is the
            // nearest to SQL Server Compact's default.
            var level = isolationLevel == IsolationLevel.Serializable ? IsolationLevel.Serializable : IsolationLevel.ReadCommitted;
            return new SqlCeTransaction(this, Inner.BeginTransaction(level), isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
