// Stand-in for SQL Server: a SQLite connection that joins the ambient TransactionScope as SQL
// Server connections do.
using System.Transactions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Opened inside a TransactionScope, the connection starts a deferred SQLite transaction that
    /// the scope commits or rolls back; a Close before the scope ends is carried out at its end.
    /// The file is switched to WAL journaling, so readers go on beside an open write.
    /// </summary>
    public sealed class SqlServerStandInConnection : SqliteConnection, IEnlistmentNotification
    {
        private SqliteTransaction _scopeTransaction;
        private bool _isClosePending;

        public override void Open()
        {
            base.Open();
            using (var command = new SqliteCommand("PRAGMA journal_mode=WAL", this))
            {
                command.ExecuteNonQuery();
            }

            var ambientTransaction = System.Transactions.Transaction.Current;
            if (ambientTransaction != null)
            {
                _scopeTransaction = BeginTransaction(true);
                ambientTransaction.EnlistVolatile(this, EnlistmentOptions.None);
            }
        }

        public override void Close()
        {
            if (_scopeTransaction != null)
            {
                _isClosePending = true;
                return;
            }

            base.Close();
        }

        public override SqliteCommand CreateCommand()
        {
            return new SqlServerStandInCommand { Connection = this, Transaction = _scopeTransaction, CommandTimeout = DefaultTimeout };
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            preparingEnlistment.Prepared();
        }

        public void Commit(Enlistment enlistment)
        {
            _scopeTransaction.Commit();
            EndScopeTransaction();
            enlistment.Done();
        }

        public void Rollback(Enlistment enlistment)
        {
            _scopeTransaction.Rollback();
            EndScopeTransaction();
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            Rollback(enlistment);
        }

        private void EndScopeTransaction()
        {
            _scopeTransaction.Dispose();
            _scopeTransaction = null;
            if (_isClosePending)
            {
                _isClosePending = false;
                base.Close();
            }
        }
    }
}
