/*
 * Renders a set-membership test: the field must equal one of the predicate's values, each bound as
 * its own context parameter and listed inside IN.
 */
using System.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class EnumerationPredicateExpressionProcessor : FieldPredicateExpressionProcessor<EnumerationPredicate>
	{
		protected override SqlExpressionDescription GenerateSqlFilter( EnumerationPredicate predicate, SqlGenerationContext context )
		{
			// An empty Values list matches nothing; SQL Server rejects "IN ()".
			if( predicate.Values.Length == 0 )
			{
				return new SqlExpressionDescription( "(1!=1)", context.Parameters );
			}

			// Each value gets its own parameter.
			var enumerableValues =
				predicate.Values.Select( parameterValue => context.CreateParameter( parameterValue ) ).JoinToString( "," );
				
			// Example: values 1, 2, 3 give "(<prefix>.[Field] IN (<p1>,<p2>,<p3>))"; parameters
			// are created in the order of Values.
			return new SqlExpressionDescription( "(" + GetFieldReference( predicate, context ) + " IN (" + enumerableValues + "))",
			                                     context.Parameters );
		}
	}
}
