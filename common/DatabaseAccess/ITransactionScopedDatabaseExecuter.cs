namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// An executer whose commands run in its own transaction scope; disposing it without Complete
    /// rolls the work back.
    /// </summary>
    public interface ITransactionScopedDatabaseExecuter : IDatabaseExecuter
    {
        void Complete();
    }
}
