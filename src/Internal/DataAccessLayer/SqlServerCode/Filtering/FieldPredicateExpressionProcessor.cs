/*
 * Base for processors of one predicate type. The type test in CanHandle selects them, the public
 * method casts and forwards to the typed overload, and GetFieldReference builds the column
 * reference they share.
 */
using MetadataFieldPredicate=Enterprise.Backup.MetadataStore.MetadataFiltering.FieldPredicate;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal abstract class FieldPredicateExpressionProcessor<TPredicate> : IFilteringExpressionProcessor where TPredicate : MetadataFieldPredicate
	{
		public bool CanHandle( MetadataFilteringExpression expression )
		{
			// Subtypes of TPredicate also pass.
			return expression is TPredicate;
		}

		public SqlExpressionDescription GenerateSqlFilter( MetadataFilteringExpression expression, SqlGenerationContext context )
		{
			return GenerateSqlFilter( (TPredicate)expression, context );
		}

		protected abstract SqlExpressionDescription GenerateSqlFilter( TPredicate predicate, SqlGenerationContext context );

		protected string GetFieldReference( MetadataFieldPredicate predicate, SqlGenerationContext context )
		{
			// Example: prefix "metadata" and FieldName "a]b" give "metadata.[a]]b]".
			return context.MetadataTablePrefix + ".[" + predicate.FieldName.Replace( "]", "]]" ) + "]";
		}
	}
}
