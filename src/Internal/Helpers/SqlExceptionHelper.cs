/*
 * Tells whether a SQL Server error came from a duplicate value in a unique index or a unique
 * constraint, judged by its error number.
 */
using System.Data.SqlClient;

namespace Enterprise.Backup.MetadataStore.Internal.Helpers
{
    public static class SqlExceptionHelper
    {
        public static bool IsUniqueElementException(this SqlException exception)
        {
            return IsUniqueIndexException(exception) || IsUniqueConstraintException(exception);
        }

        private static bool IsUniqueIndexException(SqlException exception)
        {
            // 2601 is the SQL Server number for a duplicate key row in a unique index.
            return exception.Number == 2601;
        }

        private static bool IsUniqueConstraintException(SqlException exception)
        {
            // 2627 is the SQL Server number for a violated unique or primary key constraint.
            return exception.Number == 2627;
        }
    }
}
