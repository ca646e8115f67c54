/*
 * Wraps another facade so that synchronous insertion, querying and cleaning each run inside a
 * transaction scope at a chosen isolation level. The asynchronous inserter and the updater are
 * returned unwrapped. Each property read builds a fresh decorator around the inner facade's
 * current instance, so nothing is cached. This class does not dispose the wrapped facade.
 */
using System.Transactions;
using Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.TransactionScopeDecorators;

namespace Enterprise.Backup.MetadataStore
{
    public sealed class TransactionScopeDecoratedMetadataStoreFacade : IMetadataStoreFacade
    {
        private readonly IMetadataStoreFacade _metadataStoreFacade;
        private readonly IsolationLevel _isolationLevel;

        public TransactionScopeDecoratedMetadataStoreFacade(IMetadataStoreFacade metadataStoreFacade,
            IsolationLevel isolationLevel)
        {
            _metadataStoreFacade = metadataStoreFacade;
            _isolationLevel = isolationLevel;
        }

        public IAsyncMetadataInserter AsyncMetadataInserter
        {
            get { return _metadataStoreFacade.AsyncMetadataInserter; }
        }

        public IMetadataInserter SyncMetadataInserter
        {
            get { return new TransactionScopeDecoratorForMetadataInserter(_metadataStoreFacade.SyncMetadataInserter, _isolationLevel); }
        }

        public IMetadataProvider MetadataProvider
        {
            get { return new TransactionScopeDecoratorForMetadataProvider(_metadataStoreFacade.MetadataProvider, _isolationLevel); }
        }

        public IMetadataCleaner MetadataCleaner
        {
            get { return new TransactionScopeDecoratorForMetadataCleaner(_metadataStoreFacade.MetadataCleaner, _isolationLevel); }
        }

        public IMetadataUpdater MetadataUpdater
        {
            get { return _metadataStoreFacade.MetadataUpdater; }
        }
    }
}
