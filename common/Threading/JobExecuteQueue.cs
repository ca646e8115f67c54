using System;
using System.Threading;
using Enterprise.Common.Collections;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// Runs the queued jobs in order on one background thread. A job the queue refuses is dropped.
    /// </summary>
    public sealed class JobExecuteQueue : IJobExecuter, IDisposable
    {
        private readonly BlockingQueue<Job> _queue;
        private readonly JobExecuterCleanupBehaviour _cleanupBehaviour;
        private readonly Thread _workerThread;

        public JobExecuteQueue(BlockingQueue<Job> queue, JobExecuterCleanupBehaviour cleanupBehaviour)
        {
            _queue = queue;
            _cleanupBehaviour = cleanupBehaviour;
            _workerThread = new Thread(RunJobs) { IsBackground = true, Name = "JobExecuteQueue" };
            _workerThread.Start();
        }

        public void Add(Job job)
        {
            if (!_queue.TryAdd(job))
            {
                job.Drop();
            }
        }

        /// <summary>
        /// Stops taking jobs; with WaitForJobsCompletion, waits until the queued ones have run.
        /// </summary>
        public void Dispose()
        {
            _queue.Complete();
            if (_cleanupBehaviour == JobExecuterCleanupBehaviour.WaitForJobsCompletion)
            {
                _workerThread.Join();
            }
        }

        private void RunJobs()
        {
            Job job;
            while (_queue.TryTake(out job))
            {
                job.Execute();
            }
        }
    }
}
