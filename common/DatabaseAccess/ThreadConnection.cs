using System.Data.Common;

namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// Opens one connection and binds it to the calling thread for the factory, so every executer
    /// that factory makes on this thread shares it until this is disposed.
    /// </summary>
    public sealed class ThreadConnection : IThreadConnection
    {
        private readonly DatabaseConnectionFactory _databaseConnectionFactory;
        private readonly DbConnection _connection;

        public ThreadConnection(IDatabaseConnectionFactory databaseConnectionFactory)
        {
            _databaseConnectionFactory = (DatabaseConnectionFactory) databaseConnectionFactory;
            _connection = _databaseConnectionFactory.OpenConnection();
            _databaseConnectionFactory.CurrentThreadConnection = _connection;
        }

        public void Dispose()
        {
            _databaseConnectionFactory.CurrentThreadConnection = null;
            _connection.Dispose();
        }
    }
}
