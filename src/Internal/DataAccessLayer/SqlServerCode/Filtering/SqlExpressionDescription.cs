/*
 * Immutable pair made of a SQL filter fragment and the parameter values it refers to, returned by
 * a filtering-expression processor; the parameter names used in the fragment must match those in
 * ExpressionParameters for the query to bind.
 */
using Enterprise.Common.DatabaseAccess;
using System.Collections.Generic;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
    internal class SqlExpressionDescription
    {
        public SqlExpressionDescription(
            string sqlExpression,
            IEnumerable<SqlParameterData> expressionParameters)
        {
            this.SqlExpression = sqlExpression;
            this.ExpressionParameters = expressionParameters;
        }

        public string SqlExpression { get; private set; }

        public IEnumerable<SqlParameterData> ExpressionParameters { get; private set; }
    }
}
