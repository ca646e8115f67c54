using System;
using System.Threading;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// Runs each job on the thread pool.
    /// </summary>
    public sealed class ThreadPooledJobExecuter : IJobExecuter, IDisposable
    {
        public void Add(Job job)
        {
            ThreadPool.QueueUserWorkItem(_ => job.Execute());
        }

        /// <summary>
        /// Holds nothing to release; jobs already on the pool run to their end.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
