/*
 * Runs SQL against one connection: commands without results, scalar reads, readers mapped into a
 * list, and scripts split into batches. The constructor picks the connection once. It reuses the
 * factory's connection for the current thread when there is one, and otherwise opens its own. Only
 * an owned connection is closed by Dispose. Every public call builds its command through
 * CreateCommand, so all of them map SqlParameterData to provider parameters the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// Runs commands over the factory's thread connection when one is open on this thread, else
    /// over a connection of its own that Dispose closes.
    /// </summary>
    internal sealed class DatabaseExecuter : IDatabaseExecuter
    {
        private readonly DbConnection _connection;
        private readonly bool _ownsConnection;

        public DatabaseExecuter(DatabaseConnectionFactory databaseConnectionFactory)
        {
            _connection = databaseConnectionFactory.CurrentThreadConnection;
            // Remember where the connection came from: a borrowed thread connection belongs to
            // whoever opened it and must stay open after this instance is disposed.
            _ownsConnection = _connection == null;
            if (_ownsConnection)
            {
                _connection = databaseConnectionFactory.OpenConnection();
            }
        }

        public int ExecuteNonQuery(string sql, params SqlParameterData[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        public T ExecuteScalar<T>(string sql, params SqlParameterData[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            {
                // The raw scalar goes through Convert.ChangeType, so for example a SQL int result
                // can be read as long.
                return (T) Convert.ChangeType(command.ExecuteScalar(), typeof (T));
            }
        }

        public IEnumerable<T> ExecuteReader<T>(string sql, SqlParameterData[] parameters,
            Func<IDataRecord, T> readRecord, CommandBehavior commandBehavior)
        {
            // Rows are copied into a list before the reader and command are disposed, so the
            // returned sequence is still usable after this method returns.
            var records = new List<T>();
            using (var command = CreateCommand(sql, parameters))
            using (var reader = command.ExecuteReader(commandBehavior))
            {
                while (reader.Read())
                {
                    records.Add(readRecord(reader));
                }
            }

            return records;
        }

        public void ExecuteDdlScript(string script)
        {
            // Splits on lines that hold only GO, in any case and with surrounding whitespace; for
            // example "A\nGO\nB" gives the batches "A\n" and "\nB". Batches that are only
            // whitespace are skipped.
            var batches = Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (var batch in batches.Where(batch => batch.Trim().Length > 0))
            {
                ExecuteNonQuery(batch);
            }
        }

        public void Dispose()
        {
            // A borrowed thread connection is left open for its owner.
            if (_ownsConnection)
            {
                _connection.Dispose();
            }
        }

        /// <summary>
        /// A table-type value on a SqlParameter goes as Structured with its type name.
        /// </summary>
        private DbCommand CreateCommand(string sql, SqlParameterData[] parameters)
        {
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameterData in parameters)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = parameterData.Name;
                // A null value is sent as DBNull.Value, so the parameter carries SQL NULL instead
                // of being left without a value.
                parameter.Value = parameterData.Value ?? DBNull.Value;

                var tableTypeParameterData = parameterData as SqlTableTypeParameterData;
                var sqlParameter = parameter as SqlParameter;
                // A parameter becomes Structured with its type name only when the data is
                // table-type data and the provider parameter is a SqlParameter; otherwise its
                // value goes as is.
                if (tableTypeParameterData != null && sqlParameter != null)
                {
                    sqlParameter.SqlDbType = SqlDbType.Structured;
                    sqlParameter.TypeName = tableTypeParameterData.TypeName;
                }

                command.Parameters.Add(parameter);
            }

            // The caller owns the returned command and disposes it; each public method wraps it in
            // using.
            return command;
        }
    }
}
