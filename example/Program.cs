/*
 * Runs the metadata store from start to finish. It creates and installs a database, then inserts
 * backup records serialized to XML, some at once and one through the queue. A second store
 * instance then queries with a filter, a sort and a page, and sums the sizes. It updates a record
 * by editing its XML and again from an object, then deletes by id and by filter. The two using
 * blocks are in that order because the queued insert is only visible once the first facade has
 * been disposed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Backup.MetadataStore.Internal.AsynchronousMetadataInserter;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.DatabaseAccess;

namespace Enterprise.Backup.MetadataStore.Example
{
    /// <summary>
    /// Stores a few backup records, reads, counts, updates and deletes them, and prints what comes
    /// back.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var connectionFactory = ExampleDatabase.CreateFreshDatabase();
            ExampleDatabase.InstallMetadataStore(connectionFactory);

            var xmlSerializerProvider = new DotNetXmlSerializerProvider();
            var recordSerializer = xmlSerializerProvider.GetXmlSerializer(typeof (BackupRecord));
            var eventsManager = new MetadataStoreEventsManager();
            // Errors the store reports through the events manager are printed instead of being
            // lost.
            eventsManager.ExceptionHappened += exception => Console.WriteLine("Store error: " + exception.Message);

            var created = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);
            using (var facade = OpenStore(connectionFactory, xmlSerializerProvider, eventsManager))
            {
                foreach (var size in new long[] { 100, 250, 400 })
                {
                    // Sizes 100, 250 and 400 give creation offsets of 1, 2 and 4 days through
                    // integer division (250 / 100 is 2).
                    var metadata = new Metadata { Xml = recordSerializer.Serialize(CreateRecord("nightly-" + size, size, created.AddDays(size / 100))) };
                    // The synchronous insert fills in MetadataId on the passed object, which the
                    // next line prints.
                    facade.SyncMetadataInserter.TryInsertMetadata(metadata);
                    Console.WriteLine("Inserted now: id " + metadata.MetadataId);
                }

                // The record is queued; the callback prints once the queued insert has completed.
                facade.AsyncMetadataInserter.InsertMetadata(
                    new Metadata { Xml = recordSerializer.Serialize(CreateRecord("weekly-full", 5000, created)) },
                    () => Console.WriteLine("Queued insert completed: weekly-full"));
            }

            // Disposing the store above let the queued insert commit.
            using (var facade = OpenStore(connectionFactory, xmlSerializerProvider, eventsManager))
            {
                // Page 0 holding two records: sizes over 200 are 250, 400 and 5000, so there are
                // three matches, and in descending order the first page is 5000 then 400.
                var result = facade.MetadataProvider.GetMetadata(new MetadataProvidingCriteria(0, 2, 1)
                {
                    FilteringCriteria = new BinaryPredicate("Size", BinaryPredicateTypes.IsGreater, 200),
                    SortingRule = new[] { new MetadataSortingRule("Size", ListSortDirection.Descending) }
                });
                Console.WriteLine("Records over 200 bytes: " + result.TotalMatchedObjects + ", first page:");
                foreach (var metadata in result.FoundMetadata)
                {
                    Console.WriteLine("  " + Describe(metadata, recordSerializer));
                }

                var sizeSum = new StatisticsCalculationField("Size", StatisticsFunctions.Sum);
                // With no grouping the statistics come back as one row, hence Single(); the sum
                // here is 100 + 250 + 400 + 5000 = 5750.
                var statistics = facade.MetadataProvider.CalculateStatistics(new StatisticsCalculationParameters(new[] { sizeSum }));
                Console.WriteLine("Records: " + facade.MetadataProvider.GetAllMetadataCount()
                    + ", total size: " + statistics.Single().GetFieldResult<long>(sizeSum));

                // Enumeration goes in id order, so First is the earliest insert, the nightly-100
                // record.
                var firstId = facade.MetadataProvider.EnumerateMetadata(new EverythingMatchExpression()).First().MetadataId;
                // The callback edits the loaded metadata's XML, and the updater stores that
                // change.
                facade.MetadataUpdater.UpdateMetadata(firstId, metadata =>
                    metadata.Xml = recordSerializer.Serialize(CreateRecord("nightly-renamed", 150, created)));
                Console.WriteLine("Updated: " + Describe(facade.MetadataProvider.GetMetadataById(firstId), recordSerializer));

                // The typed updater serializes the object with recordSerializer and puts that XML
                // in place of the stored XML.
                new XmlSerializerBasedMetadataUpdater<BackupRecord>(facade.MetadataUpdater, recordSerializer)
                    .UpdateMetadata(firstId, CreateRecord("nightly-typed", 175, created));
                Console.WriteLine("Updated from an object: " + Describe(facade.MetadataProvider.GetMetadataById(firstId), recordSerializer));

                facade.MetadataCleaner.DeleteMetadata(firstId);
                // Removes weekly-full by Name prefix; of the four records, two remain after both
                // deletes, and the deleted id is reported as not found.
                facade.MetadataCleaner.DeleteFilteredMetadata(new BinaryPredicate("Name", BinaryPredicateTypes.BeginsFromLine, "weekly"));
                Console.WriteLine("After deleting id " + firstId + " and the weekly records: "
                    + facade.MetadataProvider.GetAllMetadataCount() + " records, id " + firstId + " found: "
                    + (facade.MetadataProvider.GetMetadataById(firstId) != null));
            }
        }

        private static MetadataStoreFacade OpenStore(IDatabaseConnectionFactory connectionFactory,
            DotNetXmlSerializerProvider xmlSerializerProvider, MetadataStoreEventsManager eventsManager)
        {
            // Each call builds a new facade with new schema definitions and a console logger for
            // inserter events.
            return new MetadataStoreFacade(connectionFactory, 100, new BackupSchemaDefinitions(xmlSerializerProvider),
                eventsManager, new ConsoleComponentLogger<MetadataInserterEvents>());
        }

        private static BackupRecord CreateRecord(string name, long size, DateTime created)
        {
            return new BackupRecord { Name = name, Size = size, Created = created, ObjectGuid = Guid.NewGuid() };
        }

        private static string Describe(Metadata metadata, Common.XmlSerialization.IXmlSerializer recordSerializer)
        {
            // Reads the stored XML back into a BackupRecord; the "u" format prints the creation
            // time in universal sortable form.
            var record = (BackupRecord) recordSerializer.Deserialize(metadata.Xml);
            return string.Format("id {0}: {1}, {2} bytes, created {3:u}", metadata.MetadataId, record.Name, record.Size, record.Created);
        }
    }
}
