/*
 * Tests the job executer stack. A LimitedQueue of the given capacity sits inside a BlockingQueue,
 * run by a JobExecuteQueue that waits for queued jobs on cleanup, all wrapped by an
 * exception-handling executer. Each job records its name in _events when it runs and "name
 * dropped" when refused. The tests check run order, dropping when the queue is full or disposed,
 * and that a throwing job does not stop later ones.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Enterprise.Common.Collections;
using Enterprise.Common.Threading;
using Xunit;

namespace Enterprise.Backup.MetadataStore.Tests
{
    /// <summary>
    /// The job queue as MetadataStoreCoreContainer builds it for the asynchronous inserter.
    /// </summary>
    public sealed class JobQueueTests
    {
        private readonly List<string> _events = new List<string>();

        [Fact]
        public void Jobs_run_in_order_and_dispose_waits_for_the_queued_ones()
        {
            var executer = CreateExecuter(10);
            for (var index = 0; index < 5; index++)
            {
                executer.Add(CreateJob("job" + index, () => Thread.Sleep(20)));
            }

            // Dispose blocks until all five queued jobs have run, so the list is complete when it
            // returns.
            executer.Dispose();

            Assert.Equal(new[] { "job0", "job1", "job2", "job3", "job4" }, _events);
        }

        [Fact]
        public void A_job_refused_by_a_full_or_disposed_queue_is_dropped()
        {
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var executer = CreateExecuter(1);

            executer.Add(CreateJob("running", () => { started.Set(); release.Wait(); }));
            started.Wait();
            executer.Add(CreateJob("queued", () => { }));
            executer.Add(CreateJob("refused", () => { }));
            release.Set();
            executer.Dispose();
            executer.Add(CreateJob("late", () => { }));

            // "refused dropped" comes first because refusal happens inside Add while "running" is
            // still blocked; "late" is refused because the executer is already disposed.
            Assert.Equal(new[] { "refused dropped", "running", "queued", "late dropped" }, _events);
        }

        [Fact]
        public void A_throwing_job_does_not_stop_the_worker()
        {
            var executer = CreateExecuter(10);

            executer.Add(CreateJob("failing", () => { throw new InvalidOperationException(); }));
            executer.Add(CreateJob("next", () => { }));
            executer.Dispose();

            // The failing job throws before it can record its name, and the next job still runs.
            Assert.Equal(new[] { "next" }, _events);
        }

        private static ExceptionHandlingJobExecuter CreateExecuter(int capacity)
        {
            return new ExceptionHandlingJobExecuter(new JobExecuteQueue(new BlockingQueue<Job>(new LimitedQueue<Job>(capacity)),
                JobExecuterCleanupBehaviour.WaitForJobsCompletion), new BackgroundTaskJobExceptionHandlingStrategy());
        }

        private Job CreateJob(string name, Action work)
        {
            // The first delegate runs the work and then records the name; the second runs only
            // when the job is dropped.
            return new Job(() => { work(); _events.Add(name); }, () => _events.Add(name + " dropped"));
        }
    }
}
