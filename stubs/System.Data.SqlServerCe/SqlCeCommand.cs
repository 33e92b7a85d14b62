// Stand-in for SQL Server Compact (System.Data.SqlServerCe) that hands the work to SQLite: runs the
// command text, turned into SQLite's forms by SqlCeText, on the SQLite connection underneath.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;

        public override string CommandText { get; set; } = "";

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        /// <summary>
        /// CommandType is stored but never read, so every command runs as SQL text in this stub,
        /// unlike SQL Server Compact, which opens the named table for CommandType.TableDirect.
        /// </summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlCeConnection) value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (SqlCeTransaction) value; }
        }

        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        /// <summary>
        /// Prepare does nothing in this stub, unlike SQL Server Compact's SqlCeCommand, which
        /// builds a prepared version of the command on the data source.
        /// </summary>
        public override void Prepare()
        {
        }

        public override int ExecuteNonQuery()
        {
            return Run(() =>
            {
                var rows = -1;
                foreach (var statement in SqlCeText.Translate(CommandText))
                {
                    if (SqlCeText.Alter(statement, inner)) continue;
                    inner.CommandText = statement;
                    rows = inner.ExecuteNonQuery();
                    // Only the project's own SQL comes without parameters; LINQ to SQL always
                    // passes its values as parameters.
                    if (inner.Parameters.Count == 0) SqlCeText.FixDates(statement, inner);
                }
                return rows;
            });
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Run(() =>
            {
                var statements = SqlCeText.Translate(CommandText);
                for (var i = 0; i < statements.Count - 1; i++)
                {
                    inner.CommandText = statements[i];
                    inner.ExecuteNonQuery();
                }
                inner.CommandText = statements[statements.Count - 1];
                return new SqlCeDataReader(inner.ExecuteReader(behavior));
            });
        }

        // SQL Server Compact gives COUNT(*) and other untyped integers as Int32, SQLite as Int64.
        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                if (!reader.Read()) return null;
                var value = reader.GetValue(0);
                if (value is long number && reader.GetDataTypeName(0) == "" && number >= int.MinValue && number <= int.MaxValue)
                {
                    return (int) number;
                }
                return value;
            }
        }

        private T Run<T>(Func<T> work)
        {
            if (connection == null) throw new InvalidOperationException("The command has no connection");
            inner.Connection = connection.Inner;
            inner.Transaction = transaction?.Inner;
            try
            {
                return work();
            }
            catch (SqliteException ex)
            {
                throw new SqlCeException(ex.Message, ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
