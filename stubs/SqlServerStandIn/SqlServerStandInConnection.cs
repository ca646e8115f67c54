// Stand-in for SQL Server: a SQLite connection that joins the ambient TransactionScope as SQL
// Server connections do.
using System;
using System.Collections.Generic;
using System.Transactions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Opened inside a TransactionScope, the connection starts a deferred SQLite transaction that
    /// the scope commits or rolls back; a Close before the scope ends is carried out at its end.
    /// The file is switched to WAL journaling, so readers go on beside an open write. A connection
    /// opened in a transaction where one with the same connection string is already enlisted opens
    /// no SQLite connection: its commands run on that one, in its SQLite transaction, as the
    /// connections of one SQL Server transaction share its work.
    /// </summary>
    public sealed class SqlServerStandInConnection : SqliteConnection, IEnlistmentNotification
    {
        private static readonly Dictionary<Tuple<string, string>, SqlServerStandInConnection> EnlistedConnections =
            new Dictionary<Tuple<string, string>, SqlServerStandInConnection>();

        private SqliteTransaction _scopeTransaction;
        private bool _isClosePending;
        private Tuple<string, string> _enlistmentKey;
        private SqlServerStandInConnection _enlistedConnection;

        public override void Open()
        {
            var ambientTransaction = System.Transactions.Transaction.Current;
            if (ambientTransaction == null)
            {
                OpenFile();
                return;
            }

            lock (EnlistedConnections)
            {
                var key = Tuple.Create(ambientTransaction.TransactionInformation.LocalIdentifier, ConnectionString);
                if (EnlistedConnections.TryGetValue(key, out _enlistedConnection))
                {
                    return;
                }

                OpenFile();
                _scopeTransaction = BeginTransaction(true);
                ambientTransaction.EnlistVolatile(this, EnlistmentOptions.None);
                _enlistmentKey = key;
                EnlistedConnections.Add(key, this);
            }
        }

        public override void Close()
        {
            if (_enlistedConnection != null)
            {
                _enlistedConnection = null;
                return;
            }

            if (_scopeTransaction != null)
            {
                _isClosePending = true;
                return;
            }

            base.Close();
        }

        public override SqliteCommand CreateCommand()
        {
            if (_enlistedConnection != null)
            {
                return _enlistedConnection.CreateCommand();
            }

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

        private void OpenFile()
        {
            base.Open();
            using (var command = new SqliteCommand("PRAGMA journal_mode=WAL", this))
            {
                command.ExecuteNonQuery();
            }
        }

        private void EndScopeTransaction()
        {
            lock (EnlistedConnections)
            {
                EnlistedConnections.Remove(_enlistmentKey);
            }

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
