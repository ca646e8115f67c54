/*
 * Declares the asynchronous insert contract: the caller supplies a transaction-scope factory, a
 * metadata factory run inside that scope, and callbacks for the insert, the commit and a dropped
 * insert.
 */
using System;
using System.Transactions;

namespace Enterprise.Backup.MetadataStore
{
    public interface IAsyncMetadataInserter
    {
        void InsertMetadata(
            Func<TransactionScope> createTransactionScope,
            Func<Metadata> createMetadataInTransactionScope,
            Action<Metadata> onMetadataInserted,
            Action onTransactionCompleted,
            Action onMetadataDropped,
            bool isUniqueConstraintViolationExpected = false);
    }
}
