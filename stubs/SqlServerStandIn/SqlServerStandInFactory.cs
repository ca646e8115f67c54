// Stand-in for SQL Server, which these machines lack: an ADO.NET provider whose connections are
// SQLite connections over the file that the connection string names ("Data Source=path").
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>
    /// Provider factory to hand to DatabaseConnectionFactory in place of SqlClientFactory.Instance.
    /// </summary>
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        private SqlServerStandInFactory()
        {
        }

        public override DbConnection CreateConnection()
        {
            return new SqlServerStandInConnection();
        }
    }
}
