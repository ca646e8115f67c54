/*
 * Helpers that create a database with the metadata store installed and open a MetadataStoreFacade
 * on it using the example's schema definitions. They also turn BackupRecord objects into Metadata
 * XML and back. Tests call CreateInstalledDatabase, then Open. Record and Read share one
 * serializer, so a record written by one reads back through the other.
 */
using System;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Backup.MetadataStore.Example;
using Enterprise.Backup.MetadataStore.Internal.AsynchronousMetadataInserter;
using Enterprise.Common.DatabaseAccess;
using Enterprise.Common.Logging;
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Backup.MetadataStore.Tests
{
    /// <summary>
    /// Opens the store as the example does, on a fresh stand-in database.
    /// </summary>
    internal static class TestStore
    {
        /// <summary>
        /// Created once and shared by Record and Read.
        /// </summary>
        public static readonly IXmlSerializer RecordSerializer = new DotNetXmlSerializerProvider().GetXmlSerializer(typeof (BackupRecord));

        public static IDatabaseConnectionFactory CreateInstalledDatabase()
        {
            var connectionFactory = ExampleDatabase.CreateFreshDatabase();
            // The store must be installed before Open is called on this factory.
            ExampleDatabase.InstallMetadataStore(connectionFactory);
            return connectionFactory;
        }

        /// <summary>
        /// Each optional argument falls back to a default: a queue length of 100, a new events
        /// manager, a console logger and the schema-aware evaluator. Tests can pass a
        /// RecordingLogger to capture inserter events.
        /// </summary>
        public static MetadataStoreFacade Open(IDatabaseConnectionFactory connectionFactory, uint maxMetadataQueueLength = 100,
            MetadataStoreEventsManager eventsManager = null, IComponentLogger<MetadataInserterEvents> logger = null,
            bool useSchemaAwareEvaluator = true)
        {
            return new MetadataStoreFacade(connectionFactory, maxMetadataQueueLength, new BackupSchemaDefinitions(new DotNetXmlSerializerProvider()),
                eventsManager ?? new MetadataStoreEventsManager(), logger ?? new ConsoleComponentLogger<MetadataInserterEvents>(),
                useSchemaAwareEvaluator: useSchemaAwareEvaluator);
        }

        public static Metadata Record(string name, long size = 100, Guid objectGuid = default(Guid))
        {
            return new Metadata { Xml = RecordSerializer.Serialize(new BackupRecord
            {
                Name = name, Size = size, Created = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), ObjectGuid = objectGuid
            }) };
        }

        public static BackupRecord Read(Metadata metadata)
        {
            // The cast throws if the XML deserializes to anything other than a BackupRecord.
            return (BackupRecord) RecordSerializer.Deserialize(metadata.Xml);
        }
    }
}
