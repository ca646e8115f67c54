using System;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// A unit of background work, with the callback to run when an executer drops it instead.
    /// </summary>
    public sealed class Job
    {
        private readonly Action _work;
        private readonly Action _onDropped;

        public Job(Action work, Action onDropped)
        {
            _work = work;
            _onDropped = onDropped;
        }

        public void Execute()
        {
            _work();
        }

        public void Drop()
        {
            _onDropped();
        }
    }
}
