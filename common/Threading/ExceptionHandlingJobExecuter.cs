using System;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// Hands a job's non-critical exception to the strategy, so the inner executer's worker goes
    /// on with the next job.
    /// </summary>
    public sealed class ExceptionHandlingJobExecuter : IJobExecuter, IDisposable
    {
        private readonly IJobExecuter _jobExecuter;
        private readonly BackgroundTaskJobExceptionHandlingStrategy _exceptionHandlingStrategy;

        public ExceptionHandlingJobExecuter(IJobExecuter jobExecuter,
            BackgroundTaskJobExceptionHandlingStrategy exceptionHandlingStrategy)
        {
            _jobExecuter = jobExecuter;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
        }

        public void Add(Job job)
        {
            _jobExecuter.Add(new Job(
                () => ExceptionHandling.CriticalExceptionSafeHandle(job.Execute, _exceptionHandlingStrategy.HandleException),
                job.Drop));
        }

        /// <summary>
        /// Disposes the inner executer.
        /// </summary>
        public void Dispose()
        {
            _jobExecuter.DisposeIfDisposable();
        }
    }
}
