/*
 * Offers a short form of asynchronous insertion that needs only the record and a completion
 * callback. It fills in the full call with a transaction scope factory, a closure returning the
 * given record, and do-nothing actions for the two remaining callbacks.
 */
using System;
using System.Transactions;
using Enterprise.Common;

namespace Enterprise.Backup.MetadataStore
{
    public static class AsyncMetadataInserterExtensions
    {
        public static void InsertMetadata(this IAsyncMetadataInserter asyncMetadataInserter, Metadata metadata,
            Action onTransactionCompleted, bool isUniqueConstraintViolationExpected = false)
        {
            // Each call to this factory opens a Required scope, which joins an ambient transaction
            // if one exists, reads uncommitted data and allows up to one day before timing out.
            asyncMetadataInserter.InsertMetadata(
                () => new TransactionScope(TransactionScopeOption.Required,
                    new TransactionOptions
                    {
                        IsolationLevel = IsolationLevel.ReadUncommitted,
                        Timeout = TimeSpan.FromDays(1)
                    }),
                () => metadata,
                Actions.DoNothing,
                onTransactionCompleted,
                Actions.DoNothing,
                isUniqueConstraintViolationExpected);
        }
    }
}
