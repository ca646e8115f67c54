// Stand-in for SQL Server: runs the T-SQL that the metadata store sends on SQLite, after the few
// rewrites below, and raises SQLite's errors as SqlException, as SQL Server's errors come.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// ExecuteNonQuery and ExecuteScalar also come through ExecuteReader(CommandBehavior).
    /// </summary>
    public sealed class SqlServerStandInCommand : SqliteCommand
    {
        private const int UniqueConstraintErrorNumber = 2627;
        private const int OtherErrorNumber = 50000;

        private static readonly Tuple<Regex, string>[] Rewrites =
        {
            Tuple.Create(new Regex(@"\[dbo\]\."), ""),
            Tuple.Create(new Regex(@"(\w+)=CONVERT\(xml, CONVERT\(nvarchar\(max\), ([\w.]+)\)\)"), "$2 AS $1"),
            Tuple.Create(new Regex(@"@@IDENTITY"), "last_insert_rowid()"),
            Tuple.Create(new Regex(@"\bint IDENTITY\(1,1\)", RegexOptions.IgnoreCase), "INTEGER"),
            Tuple.Create(new Regex(@"nvarchar\(max\)", RegexOptions.IgnoreCase), "nvarchar"),
            Tuple.Create(new Regex(@"CREATE TYPE (\S+) AS TABLE", RegexOptions.IgnoreCase), "CREATE TABLE $1"),
        };

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            try
            {
                CommandText = Rewrites.Aggregate(CommandText, (text, rewrite) => rewrite.Item1.Replace(text, rewrite.Item2));
                foreach (var parameter in Parameters.Cast<SqliteParameter>().Where(parameter => parameter.Value is DataTable).ToArray())
                {
                    ReplaceWithTemporaryTable(parameter);
                }

                return base.ExecuteReader(behavior);
            }
            catch (SqliteException exception)
            {
                throw CreateSqlException(exception);
            }
        }

        /// <summary>
        /// A table-valued parameter becomes a temporary table shaped after the installed type that
        /// the DataTable names, filled with its rows, and the command reads that table instead.
        /// </summary>
        private void ReplaceWithTemporaryTable(SqliteParameter parameter)
        {
            var dataTable = (DataTable) parameter.Value;
            var typeName = dataTable.TableName.Replace("dbo.", "");
            var temporaryTableName = "tvp_" + parameter.ParameterName.TrimStart('@');
            RunOnConnection("DROP TABLE IF EXISTS temp." + temporaryTableName
                + "; CREATE TEMP TABLE " + temporaryTableName + " AS SELECT * FROM " + typeName + " WHERE 0");

            var valueNames = dataTable.Columns.Cast<DataColumn>().Select(column => "@v" + column.Ordinal).ToArray();
            foreach (DataRow row in dataTable.Rows)
            {
                RunOnConnection("INSERT INTO temp." + temporaryTableName + " VALUES (" + string.Join(", ", valueNames) + ")", row.ItemArray);
            }

            CommandText = Regex.Replace(CommandText, Regex.Escape(parameter.ParameterName) + @"\b", "temp." + temporaryTableName);
            Parameters.Remove(parameter);
        }

        private void RunOnConnection(string sql, params object[] values)
        {
            using (var command = new SqliteCommand(sql, Connection, Transaction))
            {
                for (var index = 0; index < values.Length; index++)
                {
                    command.Parameters.AddWithValue("@v" + index, values[index]);
                }

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// SqlException has no public constructor, so it is built through the package's non-public
        /// factory. A UNIQUE or PRIMARY KEY violation gets SQL Server's number 2627.
        /// </summary>
        private static SqlException CreateSqlException(SqliteException exception)
        {
            var isUniqueViolation = exception.SqliteExtendedErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT_UNIQUE
                || exception.SqliteExtendedErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT_PRIMARYKEY;
            var error = (SqlError) Activator.CreateInstance(typeof (SqlError), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { isUniqueViolation ? UniqueConstraintErrorNumber : OtherErrorNumber, (byte) 0, (byte) 16,
                    "SqlServerStandIn", exception.Message, "", 0, null }, null);
            var errors = (SqlErrorCollection) Activator.CreateInstance(typeof (SqlErrorCollection), true);
            typeof (SqlErrorCollection).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(errors, new object[] { error });
            var createException = typeof (SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static,
                null, new[] { typeof (SqlErrorCollection), typeof (string), typeof (Guid), typeof (Exception) }, null);
            return (SqlException) createException.Invoke(null, new object[] { errors, "", Guid.Empty, exception });
        }
    }
}
