/*
 * Entry point that builds the store's internal container once and hands out its inserters,
 * provider, cleaner and updater. The constructor passes its arguments on to the container in a
 * different order. Each property then returns whatever the container exposes. Disposing the facade
 * disposes the container and then a thread-pool job executer the facade holds.
 */
using System;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Backup.MetadataStore.Internal.DependencyInjection;
using Enterprise.Common.DatabaseAccess;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;

namespace Enterprise.Backup.MetadataStore
{
    public sealed class MetadataStoreFacade : IMetadataStoreFacade, IDisposable
    {
        /// <summary>
        /// Default table name, used when the caller supplies none.
        /// </summary>
        public const string BackupMetadataTableName = "Metadata";

        private readonly MetadataStoreCoreContainer _metadataStoreCoreContainer;
        private readonly IJobExecuter _databaseInstallerJobExecuter =
            new ThreadPooledJobExecuter();

        /// <summary>
        /// The table name defaults to the constant above, and schema-aware evaluation is on unless
        /// the caller turns it off; the queue length goes to the container unchanged.
        /// </summary>
        public MetadataStoreFacade(IDatabaseConnectionFactory sqlServerConnectionFactory,
            uint maxMetadataQueueLength, IMetadataStoreSchemaDefinitions metadataDefinitions,
            MetadataStoreEventsManager metadataStoreEventsManager, IComponentLogger<Internal.AsynchronousMetadataInserter.MetadataInserterEvents> logger,
            string metadataTableName = BackupMetadataTableName, bool useSchemaAwareEvaluator = true)
        {
            _metadataStoreCoreContainer = new MetadataStoreCoreContainer(metadataDefinitions, metadataStoreEventsManager,
                sqlServerConnectionFactory, logger, metadataTableName, maxMetadataQueueLength, useSchemaAwareEvaluator);
        }

        public IAsyncMetadataInserter AsyncMetadataInserter
        {
            get { return _metadataStoreCoreContainer.AsyncMetadataInserter; }
        }

        public IMetadataInserter SyncMetadataInserter
        {
            get { return _metadataStoreCoreContainer.SyncMetadataInserter; }
        }

        public IMetadataProvider MetadataProvider
        {
            get { return _metadataStoreCoreContainer.MetadataProvider; }
        }

        public IMetadataCleaner MetadataCleaner
        {
            get { return _metadataStoreCoreContainer.MetadataCleaner; }
        }

        public IMetadataUpdater MetadataUpdater
        {
            get { return _metadataStoreCoreContainer.MetadataUpdater; }
        }

        public void Dispose()
        {
            // The container is released first, then the executer; the cast is needed because the
            // field is typed as IJobExecuter.
            _metadataStoreCoreContainer.Dispose();
            ((IDisposable) _databaseInstallerJobExecuter).Dispose();
        }
    }
}
