/*
 * Tests the store through MetadataStoreFacade on a freshly installed database. It covers
 * synchronous inserts, reads by id, filtered and paged queries, enumeration across all pages,
 * statistics, deletes, updates, serializer-based updates and the transaction-scope decorated
 * facade. Each test instance opens one facade in the constructor and disposes it in Dispose. Some
 * tests open a second facade to show that work done by one is seen through the other. InsertSizes
 * names records r0, r1 and so on after their position.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Transactions;
using Enterprise.Backup.MetadataStore.Example;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.DatabaseAccess;
using Enterprise.Common.FileStorageRemoteInterfaces;
using Xunit;

namespace Enterprise.Backup.MetadataStore.Tests
{
    /// <summary>
    /// The store's jobs through MetadataStoreFacade on the SQL Server stand-in.
    /// </summary>
    public sealed class MetadataStoreFacadeTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// database and facade.
        /// </summary>
        private readonly IDatabaseConnectionFactory _connectionFactory = TestStore.CreateInstalledDatabase();
        private readonly MetadataStoreFacade _facade;

        public MetadataStoreFacadeTests()
        {
            _facade = TestStore.Open(_connectionFactory);
        }

        public void Dispose()
        {
            _facade.Dispose();
        }

        [Fact]
        public void Dispose_lets_queued_inserts_finish()
        {
            var facade = TestStore.Open(_connectionFactory);
            // The producer sleeps 300 ms, so the job is still queued or running when Dispose is
            // called.
            facade.AsyncMetadataInserter.InsertMetadata(() => new TransactionScope(),
                () => { Thread.Sleep(300); return TestStore.Record("queued"); }, Actions.DoNothing, Actions.DoNothing, Actions.DoNothing);
            facade.Dispose();

            // The other facade counts one record only if Dispose waited for the queued insert to
            // commit.
            Assert.Equal(1u, _facade.MetadataProvider.GetAllMetadataCount());
        }

        [Fact]
        public void Installed_table_type_serves_the_object_guid_set_filter()
        {
            var wanted = Guid.NewGuid();
            _facade.SyncMetadataInserter.TryInsertMetadata(TestStore.Record("wanted", objectGuid: wanted));
            _facade.SyncMetadataInserter.TryInsertMetadata(TestStore.Record("other", objectGuid: Guid.NewGuid()));

            // The set holds the wanted GUID and a random one that matches no record, so only
            // "wanted" comes back.
            var result = Query(new AdObjectsFilteringExpression("ObjectGuid", new[] { Guid.NewGuid(), wanted }));

            Assert.Equal("wanted", TestStore.Read(result.FoundMetadata.Single()).Name);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Insert_now_stores_the_indexed_values_sets_the_id_and_runs_the_callback(bool useSchemaAwareEvaluator)
        {
            // The name is longer than twenty characters, and the creation time carries a +02:00
            // offset.
            var metadata = new Metadata { Xml = "<Backup><Name>a-name-longer-than-twenty</Name><Size>7</Size>"
                + "<Created>2026-12-01T12:00:00+02:00</Created><ObjectGuid>" + Guid.NewGuid() + "</ObjectGuid></Backup>" };
            Metadata inserted = null;
            // Both evaluator modes must store the same indexed values.
            using (var facade = TestStore.Open(_connectionFactory, useSchemaAwareEvaluator: useSchemaAwareEvaluator))
            {
                Assert.True(facade.SyncMetadataInserter.TryInsertMetadata(() => metadata, value => inserted = value));
            }

            Assert.Same(metadata, inserted);
            Assert.Equal(metadata.Xml, _facade.MetadataProvider.GetMetadataById(metadata.MetadataId).Xml);
            // Matching shows how values are stored: the name is cut to its first 20 characters
            // ("a-name-longer-than-t"), 12:00 at +02:00 is 10:00 UTC, and size 7 is over 6.
            Assert.Equal(1u, _facade.MetadataProvider.GetMetadataCount(
                new BinaryPredicate("Name", BinaryPredicateTypes.IsEqualTo, "a-name-longer-than-t")
                    .And(new BinaryPredicate("Size", BinaryPredicateTypes.IsGreater, 6))
                    .And(new BinaryPredicate("Created", BinaryPredicateTypes.IsEqualTo, new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc)))));
        }

        [Fact]
        public void Insert_now_of_a_duplicate_gives_false_when_expected_and_throws_otherwise()
        {
            _facade.SyncMetadataInserter.TryInsertMetadata(TestStore.Record("twice"));

            // With true a duplicate returns false; without it the SqlException reaches the caller.
            Assert.False(_facade.SyncMetadataInserter.TryInsertMetadata(TestStore.Record("twice"), true));
            Assert.Throws<SqlException>(() => _facade.SyncMetadataInserter.TryInsertMetadata(TestStore.Record("twice")));
        }

        [Fact]
        public void Insert_now_of_a_date_without_time_zone_throws_and_stores_nothing()
        {
            // Removing the Z leaves a time with no zone, which the insert refuses before any row
            // is written.
            var metadata = new Metadata { Xml = TestStore.Record("no-zone").Xml.Replace("10:00:00Z", "10:00:00") };

            Assert.Throws<InvariantViolationException>(() => _facade.SyncMetadataInserter.TryInsertMetadata(metadata));
            Assert.Equal(0u, _facade.MetadataProvider.GetAllMetadataCount());
        }

        [Fact]
        public void Read_one_gives_the_record_or_null()
        {
            var metadata = TestStore.Record("one");
            _facade.SyncMetadataInserter.TryInsertMetadata(metadata);

            Assert.Equal("one", TestStore.Read(_facade.MetadataProvider.GetMetadataById(metadata.MetadataId)).Name);
            // The id one past the inserted record has no row, so the read gives null instead of
            // throwing.
            Assert.Null(_facade.MetadataProvider.GetMetadataById(metadata.MetadataId + 1));
        }

        [Fact]
        public void Query_filters_sorts_pages_and_counts_every_match()
        {
            // Sizes 100 to 500 are named r0 to r4. The range 200 to 500 includes both ends, and
            // excluding r2 (size 300) leaves 200, 400 and 500.
            InsertSizes(100, 200, 300, 400, 500);
            var filter = new RangePredicate("Size", 200, 500, false).And(new BinaryPredicate("Name", BinaryPredicateTypes.IsNotEqualTo, "r2"));
            var bySizeDescending = new[] { new MetadataSortingRule("Size", ListSortDirection.Descending) };

            var firstPage = Query(filter, 0, bySizeDescending);
            var secondPage = Query(filter, 1, bySizeDescending);

            // TotalMatchedObjects counts every match. With pages of two in descending order, page
            // 0 is 500 and 400 and page 1 is 200.
            Assert.Equal(3, firstPage.TotalMatchedObjects);
            Assert.Equal(new[] { 500L, 400L }, firstPage.FoundMetadata.Select(metadata => TestStore.Read(metadata).Size));
            Assert.Equal(new[] { 200L }, secondPage.FoundMetadata.Select(metadata => TestStore.Read(metadata).Size));
        }

        [Fact]
        public void Expressions_no_processor_handles_are_refused()
        {
            // An expression no processor knows is refused with ApplicationException, both for
            // queries and for filtered deletes.
            Assert.Throws<ApplicationException>(() => Query(new UnhandledExpression()));
            Assert.Throws<ApplicationException>(() => _facade.MetadataCleaner.DeleteFilteredMetadata(new UnhandledExpression()));
        }

        [Fact]
        public void Walk_all_pages_through_every_match_in_id_order()
        {
            // Sizes 0 to 204; the filter "at least 2" leaves 203 records, which enumeration must
            // walk without repeats or gaps.
            InsertSizes(Enumerable.Range(0, 205).Select(size => (long) size).ToArray());

            var ids = _facade.MetadataProvider.EnumerateMetadata(new BinaryPredicate("Size", BinaryPredicateTypes.IsGreaterOrEqual, 2))
                .Select(metadata => metadata.MetadataId).ToList();

            Assert.Equal(203, ids.Distinct().Count());
            // The ids come out in ascending order.
            Assert.Equal(ids.OrderBy(id => id), ids);
        }

        [Fact]
        public void Statistics_aggregate_the_matching_records()
        {
            InsertSizes(100, 100, 300);
            var fields = new[]
            {
                new StatisticsCalculationField("*", StatisticsFunctions.Count), new StatisticsCalculationField("Size", StatisticsFunctions.CountDistinct),
                new StatisticsCalculationField("Size", StatisticsFunctions.Sum), new StatisticsCalculationField("Size", StatisticsFunctions.Min),
                new StatisticsCalculationField("Size", StatisticsFunctions.Max),
            };

            var result = _facade.MetadataProvider.CalculateStatistics(new StatisticsCalculationParameters(fields)).Single();

            // For sizes 100, 100 and 300 the results are: count 3, distinct sizes 2, sum 500, min
            // 100, max 300.
            Assert.Equal(new[] { 3L, 2L, 500L, 100L, 300L }, fields.Select(field => result.GetFieldResult<long>(field)));
            Assert.Equal(3u, _facade.MetadataProvider.GetAllMetadataCount());
            Assert.Equal(2u, _facade.MetadataProvider.GetMetadataCount(new BinaryPredicate("Size", BinaryPredicateTypes.IsLess, 200)));
        }

        [Fact]
        public void Statistics_group_by_a_field_and_give_zero_for_an_empty_aggregate()
        {
            InsertSizes(100, 100, 300);
            // With StatisticsFunctions.None the field is read as a plain column, here the grouping
            // key.
            var size = new StatisticsCalculationField("Size", StatisticsFunctions.None);
            var count = new StatisticsCalculationField("*", StatisticsFunctions.Count);
            var sum = new StatisticsCalculationField("Size", StatisticsFunctions.Sum);

            var groups = _facade.MetadataProvider.CalculateStatistics(
                new StatisticsCalculationParameters(new[] { size, count }, new EverythingMatchExpression(), new[] { "Size" }));
            var empty = _facade.MetadataProvider.CalculateStatistics(new StatisticsCalculationParameters(new[] { sum }, new NothingMatchExpression()));

            // Grouping by Size gives 100 with count 2 and 300 with count 1; the results are sorted
            // here because the assertion does not depend on group order.
            Assert.Equal(new[] { "100:2", "300:1" },
                groups.Select(group => group.GetFieldResult<long>(size) + ":" + group.GetFieldResult<long>(count)).OrderBy(text => text));
            // A sum over no rows comes back as 0.
            Assert.Equal(0L, empty.Single().GetFieldResult<long>(sum));
        }

        [Fact]
        public void Delete_one_runs_the_callback_and_removes_only_that_record()
        {
            // The test treats the three ids as consecutive, starting at first.
            var first = InsertSizes(1, 2, 3);
            var callbackRan = false;

            _facade.MetadataCleaner.DeleteMetadata(first, () => callbackRan = true);
            _facade.MetadataCleaner.DeleteMetadata(first + 1);

            Assert.True(callbackRan);
            Assert.Equal(new[] { first + 2 }, _facade.MetadataProvider.EnumerateMetadata(new EverythingMatchExpression()).Select(metadata => metadata.MetadataId));
        }

        [Fact]
        public void Delete_by_filter_removes_the_matching_records()
        {
            InsertSizes(1, 2, 3);

            // Sizes 1 and 3 belong to r0 and r2, so only r1 is left.
            _facade.MetadataCleaner.DeleteFilteredMetadata(new EnumerationPredicate("Size", new object[] { 1, 3 }));

            Assert.Equal(new[] { "r1" }, _facade.MetadataProvider.EnumerateMetadata(new EverythingMatchExpression()).Select(metadata => TestStore.Read(metadata).Name));
        }

        [Fact]
        public void Update_by_id_changes_the_record_and_its_indexed_columns()
        {
            var id = InsertSizes(100);

            // Renaming inside the XML also rewrites the indexed Name column, which the filter
            // below finds.
            _facade.MetadataUpdater.UpdateMetadata(id, metadata => metadata.Xml = metadata.Xml.Replace("r0", "changed"));

            Assert.Equal("changed", TestStore.Read(_facade.MetadataProvider.GetMetadataById(id)).Name);
            Assert.Equal(1u, _facade.MetadataProvider.GetMetadataCount(new BinaryPredicate("Name", BinaryPredicateTypes.IsEqualTo, "changed")));

            // On update a time with no zone is accepted and matched as 12:00 UTC, as the next
            // assertion requires.
            _facade.MetadataUpdater.UpdateMetadata(id, metadata => metadata.Xml = metadata.Xml.Replace("10:00:00Z", "12:00:00"));

            Assert.Equal(1u, _facade.MetadataProvider.GetMetadataCount(
                new BinaryPredicate("Created", BinaryPredicateTypes.IsEqualTo, new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc))));
        }

        [Fact]
        public void Update_of_an_unknown_id_throws_MetadataNotFoundException()
        {
            // The database holds no records, so id 42 cannot exist.
            Assert.Throws<MetadataNotFoundException>(() => _facade.MetadataUpdater.UpdateMetadata(42, Actions.DoNothing));
        }

        [Fact]
        public void Serializer_based_update_replaces_the_record_with_the_object()
        {
            var id = InsertSizes(100);

            // The record "typed" with size 900 is serialized and read back to get a BackupRecord
            // object for the typed updater.
            new XmlSerializerBasedMetadataUpdater<BackupRecord>(_facade.MetadataUpdater, TestStore.RecordSerializer)
                .UpdateMetadata(id, TestStore.Read(TestStore.Record("typed", 900)));

            Assert.Equal("typed", TestStore.Read(_facade.MetadataProvider.GetMetadataById(id)).Name);
            Assert.Equal(1u, _facade.MetadataProvider.GetMetadataCount(new BinaryPredicate("Size", BinaryPredicateTypes.IsEqualTo, 900)));
        }

        [Fact]
        public void Transaction_scoped_facade_inserts_reads_and_deletes()
        {
            // The decorated facade runs each call inside a TransactionScope at ReadCommitted.
            var scopedFacade = new TransactionScopeDecoratedMetadataStoreFacade(_facade, IsolationLevel.ReadCommitted);
            var metadata = TestStore.Record("scoped");

            Assert.True(scopedFacade.SyncMetadataInserter.TryInsertMetadata(metadata));
            Assert.Equal(1, scopedFacade.MetadataProvider.GetMetadata(new MetadataProvidingCriteria(0, 10, 1)).TotalMatchedObjects);
            scopedFacade.MetadataCleaner.DeleteMetadata(metadata.MetadataId);

            Assert.Null(scopedFacade.MetadataProvider.GetMetadataById(metadata.MetadataId));
        }

        [Fact]
        public void Transaction_scoped_delete_commits_the_callback_store_work_with_it()
        {
            var first = InsertSizes(1, 2);
            var scopedFacade = new TransactionScopeDecoratedMetadataStoreFacade(_facade, IsolationLevel.ReadCommitted);

            // The callback renames r1 through the undecorated facade; afterwards r0 is gone and r1
            // reads "kept", so both changes were committed.
            scopedFacade.MetadataCleaner.DeleteMetadata(first,
                () => _facade.MetadataUpdater.UpdateMetadata(first + 1, metadata => metadata.Xml = metadata.Xml.Replace("r1", "kept")));

            Assert.Equal(new[] { "kept" }, _facade.MetadataProvider.EnumerateMetadata(new EverythingMatchExpression()).Select(metadata => TestStore.Read(metadata).Name));
        }

        [Fact]
        public void Transaction_scoped_work_in_a_scope_not_completed_is_rolled_back()
        {
            var scopedFacade = new TransactionScopeDecoratedMetadataStoreFacade(_facade, IsolationLevel.ReadCommitted);

            // The scope is never completed, so disposing it rolls back the insert that joined it.
            using (new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                scopedFacade.SyncMetadataInserter.TryInsertMetadata(TestStore.Record("rolled-back"));
            }

            Assert.Equal(0u, _facade.MetadataProvider.GetAllMetadataCount());
        }

        /// <summary>
        /// Inserts records named "r" + their index; returns the first one's id.
        /// </summary>
        private int InsertSizes(params long[] sizes)
        {
            // Each size is paired with its position, so the records are r0, r1 and so on.
            var records = sizes.Select((size, index) => TestStore.Record("r" + index, size)).ToArray();
            records.ForEach(record => _facade.SyncMetadataInserter.TryInsertMetadata(record));
            // TryInsertMetadata has set MetadataId on each record, so the first record's id is
            // known here.
            return records[0].MetadataId;
        }

        private MetadataProvidingResult Query(MetadataFilteringExpression filter, int pageNum = 0, MetadataSortingRule[] sortingRule = null)
        {
            // Pages hold two records; an empty rule array means no sorting rules when none are
            // given.
            return _facade.MetadataProvider.GetMetadata(new MetadataProvidingCriteria(pageNum, 2, 1)
            {
                FilteringCriteria = filter, SortingRule = sortingRule ?? new MetadataSortingRule[0]
            });
        }

        /// <summary>
        /// It has no members and no processor handles it, which the refusal test relies on.
        /// </summary>
        private sealed class UnhandledExpression : MetadataFilteringExpression
        {
        }
    }
}
