using System;
using System.Collections.Generic;
using System.Data;
using System.Transactions;
using IsolationLevel = System.Transactions.IsolationLevel;

namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// Holds a required transaction scope and, inside it, a thread connection that its own
    /// commands and every other executer of the factory on this thread share.
    /// </summary>
    internal sealed class TransactionScopedDatabaseExecuter : ITransactionScopedDatabaseExecuter
    {
        private readonly TransactionScope _transactionScope;
        private readonly ThreadConnection _threadConnection;
        private readonly DatabaseExecuter _databaseExecuter;

        public TransactionScopedDatabaseExecuter(DatabaseConnectionFactory databaseConnectionFactory, IsolationLevel isolationLevel)
        {
            _transactionScope = new TransactionScope(TransactionScopeOption.Required,
                new TransactionOptions { IsolationLevel = isolationLevel });
            _threadConnection = new ThreadConnection(databaseConnectionFactory);
            _databaseExecuter = new DatabaseExecuter(databaseConnectionFactory);
        }

        public int ExecuteNonQuery(string sql, params SqlParameterData[] parameters)
        {
            return _databaseExecuter.ExecuteNonQuery(sql, parameters);
        }

        public T ExecuteScalar<T>(string sql, params SqlParameterData[] parameters)
        {
            return _databaseExecuter.ExecuteScalar<T>(sql, parameters);
        }

        public IEnumerable<T> ExecuteReader<T>(string sql, SqlParameterData[] parameters,
            Func<IDataRecord, T> readRecord, CommandBehavior commandBehavior)
        {
            return _databaseExecuter.ExecuteReader(sql, parameters, readRecord, commandBehavior);
        }

        public void ExecuteDdlScript(string script)
        {
            _databaseExecuter.ExecuteDdlScript(script);
        }

        public void Complete()
        {
            _transactionScope.Complete();
        }

        /// <summary>
        /// The connection is released before the scope ends, which commits or rolls back.
        /// </summary>
        public void Dispose()
        {
            _threadConnection.Dispose();
            _transactionScope.Dispose();
        }
    }
}
