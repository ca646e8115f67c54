using System;
using System.Transactions;

namespace Enterprise.Common.DatabaseAccess
{
    public static class DatabaseUtilities
    {
        /// <summary>
        /// Runs the function in a required transaction scope at the isolation level, completed once
        /// the function has returned.
        /// </summary>
        public static T ExecuteInTransactionScope<T>(IsolationLevel isolationLevel, Func<T> function)
        {
            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required,
                new TransactionOptions { IsolationLevel = isolationLevel }))
            {
                var result = function();
                transactionScope.Complete();
                return result;
            }
        }
    }
}
