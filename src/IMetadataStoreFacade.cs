using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;

namespace Enterprise.Backup.MetadataStore
{
    /// <summary>
    /// Gives a single access point to each metadata store service.
    /// </summary>
    public interface IMetadataStoreFacade
    {
        IAsyncMetadataInserter AsyncMetadataInserter { get; }

        /// <summary>
        /// Inserts on the caller's thread, whereas AsyncMetadataInserter queues a job and returns
        /// straight away.
        /// </summary>
        IMetadataInserter SyncMetadataInserter { get; }

        IMetadataProvider MetadataProvider { get; }

        IMetadataCleaner MetadataCleaner { get; }

        IMetadataUpdater MetadataUpdater { get; }
    }

    /// <summary>
    /// Contains payload and database schema definitions.
    /// </summary>
    public interface IMetadataStoreSchemaDefinitions
    {
        /// <summary>
        /// Gets the payload schema definiton.
        /// </summary>
        string PayloadSchemaDefinition { get; }

        /// <summary>
        /// Gets the payload-to-database mapping definiton.
        /// </summary>
        DatabaseSchemaDescription DatabaseSchemaDefinition { get; }
    }
}
