using System;
using System.Collections.Generic;
using System.Data;

namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// Runs commands over one database connection, released on Dispose.
    /// </summary>
    public interface IDatabaseExecuter : IDisposable
    {
        /// <summary>
        /// Returns the number of rows affected.
        /// </summary>
        int ExecuteNonQuery(string sql, params SqlParameterData[] parameters);

        /// <summary>
        /// Returns the first column of the first row, converted to T.
        /// </summary>
        T ExecuteScalar<T>(string sql, params SqlParameterData[] parameters);

        /// <summary>
        /// Maps every row; all rows are read before the method returns.
        /// </summary>
        IEnumerable<T> ExecuteReader<T>(string sql, SqlParameterData[] parameters,
            Func<IDataRecord, T> readRecord, CommandBehavior commandBehavior);

        /// <summary>
        /// Runs a script whose batches are split at lines holding only GO.
        /// </summary>
        void ExecuteDdlScript(string script);
    }
}
