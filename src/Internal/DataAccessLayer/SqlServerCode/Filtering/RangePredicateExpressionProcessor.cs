/*
 * Renders a range test with BETWEEN, or NOT BETWEEN when InvertRegion is set, binding both bounds
 * as parameters with the left one first.
 */
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class RangePredicateExpressionProcessor : FieldPredicateExpressionProcessor<RangePredicate>
	{
		protected override SqlExpressionDescription GenerateSqlFilter( RangePredicate predicate, SqlGenerationContext context )
		{
			var firstParameter = context.CreateParameter( predicate.RangeValueLeft );
			var secondParameter = context.CreateParameter( predicate.RangeValueRight );
			var betweenOperator = predicate.InvertRegion ? "NOT BETWEEN" : "BETWEEN";
			var fieldReference = GetFieldReference( predicate, context );
			// BETWEEN includes both bounds, so left 10 and right 20 match 10 through 20; with left
			// greater than right, BETWEEN matches no row.
			return new SqlExpressionDescription(
				"(" + fieldReference + " " + betweenOperator + " " + firstParameter + " AND " + secondParameter + ")", context.Parameters );
		}
	}
}
