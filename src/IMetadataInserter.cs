/*
 * Declares a synchronous insert that builds metadata through the factory and reports the outcome
 * as a bool.
 */
using System;
using System.Transactions;

namespace Enterprise.Backup.MetadataStore
{
    public interface IMetadataInserter
    {
        bool TryInsertMetadata(Func<Metadata> createMetadataInTransactionScope, Action<Metadata> onMetadataInserted, bool isUniqueConstraintViolationExpected = false);
    }
}
