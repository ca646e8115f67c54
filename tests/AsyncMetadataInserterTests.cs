/*
 * Tests the facade's queued inserter. A queued insert runs its callbacks and logs one inserted
 * event, and a job beyond the queue's room is dropped with its drop callback run. A database error
 * is reported and the insert is retried. A duplicate ends quietly when flagged as expected and is
 * reported otherwise. Each test gets a freshly installed database, and exceptions raised through
 * _eventsManager are collected in _reported. Disposing the facade waits for queued work, so
 * assertions after a using block see the finished queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Threading;
using System.Transactions;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Backup.MetadataStore.Example;
using Enterprise.Backup.MetadataStore.Internal.AsynchronousMetadataInserter;
using Enterprise.Common;
using Enterprise.Common.DatabaseAccess;
using Xunit;

namespace Enterprise.Backup.MetadataStore.Tests
{
    /// <summary>
    /// Queued inserts through MetadataStoreFacade on the SQL Server stand-in.
    /// </summary>
    public sealed class AsyncMetadataInserterTests
    {
        private readonly IDatabaseConnectionFactory _connectionFactory = TestStore.CreateInstalledDatabase();
        private readonly MetadataStoreEventsManager _eventsManager = new MetadataStoreEventsManager();
        private readonly List<Exception> _reported = new List<Exception>();

        public AsyncMetadataInserterTests()
        {
            // Only tests that pass _eventsManager to TestStore.Open have their errors collected
            // here.
            _eventsManager.ExceptionHappened += exception => _reported.Add(exception);
        }

        [Fact]
        public void Insert_later_runs_the_callbacks_and_logs_the_insert()
        {
            var logger = new RecordingLogger();
            var completed = new ManualResetEventSlim();
            Metadata inserted = null;
            using (var facade = TestStore.Open(_connectionFactory, logger: logger))
            {
                // Arguments are a transaction scope factory, the metadata producer, a callback
                // that receives the inserted metadata, a completion callback and a drop callback.
                facade.AsyncMetadataInserter.InsertMetadata(() => new TransactionScope(), () => TestStore.Record("later"),
                    metadata => inserted = metadata, completed.Set, Actions.DoNothing);

                Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
            }

            // Exactly one event is logged, an inserted event, and the stored row has the id the
            // callback received.
            Assert.Equal(new[] { MetadataInserterEvents.ObjectMetadataInserted }, logger.Events);
            Assert.Equal(inserted.MetadataId, ReadAll(_connectionFactory).FoundMetadata.Single().MetadataId);
        }

        [Fact]
        public void Insert_later_drops_the_job_and_runs_its_callback_when_the_queue_is_full()
        {
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var dropped = new List<string>();
            // The 1 here leaves room for a single waiting job, as the outcome below shows.
            using (var facade = TestStore.Open(_connectionFactory, 1))
            {
                Action<string> insert = name => facade.AsyncMetadataInserter.InsertMetadata(() => new TransactionScope(),
                    () => { started.Set(); release.Wait(); return TestStore.Record(name); },
                    Actions.DoNothing, Actions.DoNothing, () => dropped.Add(name));
                // "running" blocks inside its producer after setting started, so once started is
                // set the worker is busy, "queued" fills the single slot and "dropped" is refused
                // at once.
                insert("running");
                started.Wait();
                insert("queued");
                insert("dropped");
                // Releasing before Dispose lets "running" and "queued" both commit, giving two
                // rows.
                release.Set();
            }

            Assert.Equal(new[] { "dropped" }, dropped);
            Assert.Equal(2, ReadAll(_connectionFactory).TotalMatchedObjects);
        }

        [Fact]
        public void Insert_later_reports_a_database_error_and_retries_after_the_delay()
        {
            var connectionFactory = ExampleDatabase.CreateFreshDatabase();
            // The first attempt fails because the store is not installed yet. The error handler
            // installs it, so the retry after the delay succeeds and exactly one SqlException is
            // reported.
            _eventsManager.ExceptionHappened += exception => ExampleDatabase.InstallMetadataStore(connectionFactory);
            var completed = new ManualResetEventSlim();
            using (var facade = TestStore.Open(connectionFactory, eventsManager: _eventsManager))
            {
                facade.AsyncMetadataInserter.InsertMetadata(TestStore.Record("retried"), completed.Set);

                // The longer wait allows for the delay before the retry.
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
            }

            Assert.IsType<SqlException>(Assert.Single(_reported));
            Assert.Equal(1, ReadAll(connectionFactory).TotalMatchedObjects);
        }

        [Fact]
        public void Insert_later_of_a_duplicate_ends_quietly_when_expected_and_is_reported_otherwise()
        {
            using (var facade = TestStore.Open(_connectionFactory, eventsManager: _eventsManager))
            {
                facade.SyncMetadataInserter.TryInsertMetadata(TestStore.Record("twice"));
                // Passing true marks a duplicate as expected, so this attempt ends without a
                // report; the next one, without the flag, is reported as the single SqlException.
                facade.AsyncMetadataInserter.InsertMetadata(TestStore.Record("twice"), Actions.DoNothing, true);
                facade.AsyncMetadataInserter.InsertMetadata(TestStore.Record("twice"), Actions.DoNothing);
            }

            Assert.IsType<SqlException>(Assert.Single(_reported));
        }

        /// <summary>
        /// Read once the queue has finished.
        /// </summary>
        private static MetadataProvidingResult ReadAll(IDatabaseConnectionFactory connectionFactory)
        {
            // A separate facade is opened and disposed for the read, so it sees what the test's
            // facade committed.
            using (var facade = TestStore.Open(connectionFactory))
            {
                return facade.MetadataProvider.GetMetadata(new MetadataProvidingCriteria(0, 10, 1));
            }
        }
    }
}
