namespace Enterprise.Common.Threading
{
    /// <summary>
    /// What an executer does with its queued jobs when it is disposed.
    /// </summary>
    public enum JobExecuterCleanupBehaviour
    {
        WaitForJobsCompletion
    }
}
