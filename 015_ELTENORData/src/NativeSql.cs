/*
 * Builds and changes the database schema with raw SQL text, against either a SQL Server or a SQL
 * Server Compact database chosen from the connection string. Each schema step passes one statement
 * to ExecuteNativeSqlNonQuery, which opens a fresh connection through NewDbConnection, runs it and
 * disposes the connection, so no state is shared between calls. CheckIfTableExists uses the same
 * connection choice to query INFORMATION_SCHEMA. The version methods depend on tables made
 * earlier, so CreateVersion2Tables must run before UpdateToVersion3.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace ELTENOR.Data
{
    static class NativeSql
    {
        // Create DatabaseVersion table
        internal static void CreateDatabaseVersionTable(string connection)
        {
            // A single-column table whose Version primary key lets each version number appear only
            // once.
            var commandText = "CREATE TABLE DatabaseVersion" + Environment.NewLine +
                              "(" + Environment.NewLine +
                              "  Version INT PRIMARY KEY" + Environment.NewLine +
                              ");";

            ExecuteNativeSqlNonQuery(connection, commandText);
        }

        // Update to version 3
        internal static void UpdateToVersion3(string connection)
        {
            // GroupTests must already exist from CreateVersion2Tables; these two columns are
            // dropped without copying their values, and the table created below holds the same two
            // fields once per trial type.
            var commandText = "ALTER TABLE GroupTests DROP COLUMN TrialTypeId;";
            // Each statement runs on its own connection with no enclosing transaction, so if a
            // later one throws, the statements before it stay applied.
            ExecuteNativeSqlNonQuery(connection, commandText);

            commandText = "ALTER TABLE GroupTests DROP COLUMN NumberTrials;";
            ExecuteNativeSqlNonQuery(connection, commandText);

            // GroupTestTrialTypes (added version 3)
            commandText = "CREATE TABLE GroupTestTrialTypes" + Environment.NewLine +
                          "(" + Environment.NewLine +
                          "Id UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "GroupTestId UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "TrialTypeId NVARCHAR(10) NOT NULL," + Environment.NewLine +
                          "NumberTrials INT NOT NULL," + Environment.NewLine +
                          "CONSTRAINT PK_GroupTestTrialTypes PRIMARY KEY(Id)," + Environment.NewLine +
                          "CONSTRAINT FK_GroupTestTrialTypesGroupTest FOREIGN KEY(GroupTestId) REFERENCES GroupTests(Id)" + Environment.NewLine +
                          ");";
            // Created after the drops; its foreign key needs GroupTests(Id) to exist.
            ExecuteNativeSqlNonQuery(connection, commandText);
        }
        // Create Version 2 Tables
        internal static void CreateVersion2Tables(string connection)
        {
            // InjuryNames (added version 2)
            var commandText = "CREATE TABLE InjuryNames" + Environment.NewLine +
                              "(" + Environment.NewLine +
                              "Id UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                              "Name NVARCHAR(300) NOT NULL," + Environment.NewLine +
                              "CONSTRAINT PK_InjuryNames PRIMARY KEY(Id)" + Environment.NewLine +
                              ");";
            // Created first because AthleteInjuries below references InjuryNames(Id).
            ExecuteNativeSqlNonQuery(connection, commandText);

            // AthleteInjuries (added version 2)
            commandText = "CREATE TABLE AthleteInjuries" + Environment.NewLine +
                          "(" + Environment.NewLine +
                          "Id UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "AthleteId UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "InjuryNameId UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "DateOfOccurence DATETIME," + Environment.NewLine +

                          "DateOfRecovery DATETIME," + Environment.NewLine +
                          "CONSTRAINT PK_AthleteInjuries PRIMARY KEY(Id)," + Environment.NewLine +
                          "CONSTRAINT FK_AthleteInjuriesAthlete FOREIGN KEY(AthleteId) REFERENCES Athletes(Id)," + Environment.NewLine +
                          "CONSTRAINT FK_AthleteInjuriesInjuryName FOREIGN KEY(InjuryNameId) REFERENCES InjuryNames(Id)" + Environment.NewLine +
                          ");";
            // Needs the Athletes table to exist already, as well as InjuryNames from the step
            // above.
            ExecuteNativeSqlNonQuery(connection, commandText);

            // GroupTests (added version 2)
            commandText = "CREATE TABLE GroupTests" + Environment.NewLine +
                          "(" + Environment.NewLine +
                          "Id UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "Name NVARCHAR(60) NOT NULL," + Environment.NewLine +
                          "TrialTypeId NVARCHAR(10) NOT NULL," + Environment.NewLine +
                          "NumberTrials INT NOT NULL," + Environment.NewLine +
                          "CONSTRAINT PK_GroupTests PRIMARY KEY(Id)" + Environment.NewLine +
                          ");";
            // GroupTests must come before GroupTestAthletes, GroupTestInstances and the Jumps
            // constraint, which all reference it directly or through GroupTestInstances.
            ExecuteNativeSqlNonQuery(connection, commandText);

            commandText = "CREATE TABLE GroupTestAthletes" + Environment.NewLine +
                          "(" + Environment.NewLine +
                          "Id UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "AthleteId UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "GroupTestId UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "CONSTRAINT PK_GroupTestAthletes PRIMARY KEY(Id)," + Environment.NewLine +
                          "CONSTRAINT FK_GroupTestAthletesAthlete FOREIGN KEY(AthleteId) REFERENCES Athletes(Id)," + Environment.NewLine +
                          "CONSTRAINT FK_GroupTestAthletesGroupTest FOREIGN KEY(GroupTestId) REFERENCES GroupTests(Id)" + Environment.NewLine +
                          ");";
            ExecuteNativeSqlNonQuery(connection, commandText);

            // GroupTestId is nullable here, so an instance can exist without a group test.
            commandText = "CREATE TABLE GroupTestInstances" + Environment.NewLine +
                          "(" + Environment.NewLine +
                          "Id UNIQUEIDENTIFIER NOT NULL," + Environment.NewLine +
                          "Name NVARCHAR(120) NOT NULL," + Environment.NewLine +
                          "GroupTestId UNIQUEIDENTIFIER," + Environment.NewLine +
                          "CONSTRAINT PK_GroupTestInstances PRIMARY KEY(Id)," + Environment.NewLine +
                          "CONSTRAINT FK_GroupTestInstancesGroupTest FOREIGN KEY(GroupTestId) REFERENCES GroupTests(Id)" + Environment.NewLine +
                          ");";
            ExecuteNativeSqlNonQuery(connection, commandText);

            // The column is added as nullable, so existing Jumps rows stay valid with no value;
            // the foreign key is added in a separate statement once the column exists.
            commandText = "ALTER TABLE Jumps ADD GroupTestInstanceId UNIQUEIDENTIFIER;";
            ExecuteNativeSqlNonQuery(connection, commandText);

            commandText = "ALTER TABLE Jumps ADD CONSTRAINT FK_TrialGroupTestInstance FOREIGN KEY(GroupTestInstanceId) REFERENCES GroupTestInstances(Id);";
            ExecuteNativeSqlNonQuery(connection, commandText);
        }
        // Execute Native Sql With Non Query
        internal static void ExecuteNativeSqlNonQuery(string connectionString, string commandText)
        {
            // The using block disposes the connection whether the statement finishes or throws;
            // the row count from ExecuteNonQuery is discarded.
            using (DbConnection connection = NewDbConnection(connectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = commandText;
                command.ExecuteNonQuery();
            }
        }
        // Check If Table Exists
        internal static bool CheckIfTableExists(string connectionString, string tableName)
        {
            using (DbConnection connection = NewDbConnection(connectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // The name is sent as a parameter rather than joined into the text; a null name
                // becomes DBNull, which matches no row, so the method returns false.
                command.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.Tables WHERE TABLE_NAME = @tableName";
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@tableName";
                parameter.Value = (object)tableName ?? DBNull.Value;
                command.Parameters.Add(parameter);
                // COUNT(*) comes back boxed and is unboxed as int; any count above zero means the
                // table exists.
                if ((int)command.ExecuteScalar() > 0)
                {
                    return true;
                }
                return false;
            }
        }
        // New Db Connection
        internal static DbConnection NewDbConnection(string connectionString)
        {
            // Example: "Server=host;Database=db" selects SqlConnection, while "Data
            // Source=file.sdf" selects SqlCeConnection. The check is case-sensitive, so a string
            // starting with lowercase "server" also gets a SQL CE connection.
            if (connectionString.StartsWith("Server"))
            {
                return new SqlConnection(connectionString);
            }
            else
            {
                return new SqlCeConnection(connectionString);
            }
        }
    }
}
