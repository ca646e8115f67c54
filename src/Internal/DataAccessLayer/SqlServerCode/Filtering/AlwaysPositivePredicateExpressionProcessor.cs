/*
 * Renders EverythingMatchExpression as the always-true "(1=1)", ignoring the expression and adding
 * no parameters; this is the match-all that AggregatedExpressionProcessor requests for an empty
 * child list.
 */
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class AlwaysPositivePredicateExpressionProcessor : IFilteringExpressionProcessor
	{
		public bool CanHandle( MetadataFilteringExpression expression )
		{
			return expression is EverythingMatchExpression;
		}

		public SqlExpressionDescription GenerateSqlFilter( MetadataFilteringExpression expression, SqlGenerationContext context )
		{
			return new SqlExpressionDescription( "(1=1)", context.Parameters );
		}
	}
}
