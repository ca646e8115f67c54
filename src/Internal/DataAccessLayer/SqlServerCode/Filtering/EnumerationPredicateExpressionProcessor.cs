using System.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class EnumerationPredicateExpressionProcessor : FieldPredicateExpressionProcessor<EnumerationPredicate>
	{
		protected override SqlExpressionDescription GenerateSqlFilter( EnumerationPredicate predicate, SqlGenerationContext context )
		{
			// Each value gets its own parameter. An empty Values list produces "IN ()", which SQL
			// Server rejects.
			var enumerableValues =
				predicate.Values.Select( parameterValue => context.CreateParameter( parameterValue ) ).JoinToString( "," );
				
			return new SqlExpressionDescription( "(" + GetFieldReference( predicate, context ) + " IN (" + enumerableValues + "))",
			                                     context.Parameters );
		}
	}
}
