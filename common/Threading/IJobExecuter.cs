namespace Enterprise.Common.Threading
{
    public interface IJobExecuter
    {
        /// <summary>
        /// Takes the job to be run, or drops it.
        /// </summary>
        void Add(Job job);
    }
}
