/*
 * Renders NothingMatchExpression as the always-false "(1!=1)", ignoring the expression and adding
 * no parameters; the parentheses let it sit inside AND/OR joins like any other predicate.
 */
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class AlwaysNegativePredicateExpressionProcessor : IFilteringExpressionProcessor
	{
		public bool CanHandle( MetadataFilteringExpression expression )
		{
			return expression is NothingMatchExpression;
		}

		public SqlExpressionDescription GenerateSqlFilter( MetadataFilteringExpression expression, SqlGenerationContext context )
		{
			return new SqlExpressionDescription( "(1!=1)", context.Parameters );
		}
	}
}
