using System.Transactions;

namespace Enterprise.Common.DatabaseAccess
{
    public interface IDatabaseConnectionFactory
    {
        IDatabaseExecuter CreateDatabaseExecuter();

        /// <summary>
        /// Opens a required transaction scope at the isolation level, with a thread connection
        /// inside it.
        /// </summary>
        ITransactionScopedDatabaseExecuter CreateTransactionScopedDatabaseExecuter(IsolationLevel isolationLevel);
    }
}
