using System.Data.Common;
using System.Threading;
using System.Transactions;

namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// Makes executers over an ADO.NET provider, e.g. SqlClientFactory.Instance for SQL Server.
    /// </summary>
    public sealed class DatabaseConnectionFactory : IDatabaseConnectionFactory
    {
        private readonly DbProviderFactory _providerFactory;
        private readonly string _connectionString;
        private readonly ThreadLocal<DbConnection> _currentThreadConnection = new ThreadLocal<DbConnection>();

        public DatabaseConnectionFactory(DbProviderFactory providerFactory, string connectionString)
        {
            _providerFactory = providerFactory;
            _connectionString = connectionString;
        }

        /// <summary>
        /// The thread connection of this factory on the calling thread, or null.
        /// </summary>
        internal DbConnection CurrentThreadConnection
        {
            get { return _currentThreadConnection.Value; }
            set { _currentThreadConnection.Value = value; }
        }

        /// <summary>
        /// The executer uses the thread connection where one is open, else a connection of its own,
        /// which joins the ambient transaction if there is one.
        /// </summary>
        public IDatabaseExecuter CreateDatabaseExecuter()
        {
            return new DatabaseExecuter(this);
        }

        public ITransactionScopedDatabaseExecuter CreateTransactionScopedDatabaseExecuter(IsolationLevel isolationLevel)
        {
            return new TransactionScopedDatabaseExecuter(this, isolationLevel);
        }

        internal DbConnection OpenConnection()
        {
            var connection = _providerFactory.CreateConnection();
            connection.ConnectionString = _connectionString;
            connection.Open();
            return connection;
        }
    }
}
