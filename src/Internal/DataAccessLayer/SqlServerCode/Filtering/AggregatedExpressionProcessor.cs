/*
 * Combines the SQL of an AND or OR expression's children: each child is rendered through the
 * processor given to the constructor, and the parenthesised results are joined with the matching
 * keyword. That processor therefore has to handle every child type, including
 * EverythingMatchExpression.
 */
using System;
using System.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class AggregatedExpressionProcessor : IFilteringExpressionProcessor
	{
		public AggregatedExpressionProcessor( IFilteringExpressionProcessor filteringExpressionProcessor )
		{
			_filteringExpressionProcessor = filteringExpressionProcessor;
		}

		public bool CanHandle( MetadataFilteringExpression expression )
		{
			return expression is AggregatedExpression;
		}

		public SqlExpressionDescription GenerateSqlFilter( MetadataFilteringExpression expression, SqlGenerationContext context )
		{
			var aggregatedExpression = (AggregatedExpression)expression;
			// An empty child list, whether AND or OR, becomes match-all.
			if( aggregatedExpression.AggregatedExpressions.Length == 0 )
				return _filteringExpressionProcessor.GenerateSqlFilter( new EverythingMatchExpression(), context );

			// This query is lazy and is enumerated once, by JoinToString below. C# evaluates
			// arguments left to right, so the children are rendered, and register any parameters
			// in the shared context, before context.Parameters is read. Example: children "(a)"
			// and "(b)" under AND give "((a) AND (b))".
			var subExpressions = aggregatedExpression.AggregatedExpressions.Select( subExpression => _filteringExpressionProcessor.GenerateSqlFilter( subExpression, context ) );
			return new SqlExpressionDescription(
				"(" + subExpressions.Select( subExpression => subExpression.SqlExpression ).JoinToString( GetGroupingExpression( expression ) ) + ")", context.Parameters );
		}

		private static string GetGroupingExpression( MetadataFilteringExpression expression )
		{
			if( expression is AndAggregatedExpression )
				return " AND ";
			if( expression is OrAggregatedExpression )
				return " OR ";
			// Any other AggregatedExpression subtype that has children ends here; the lazy child
			// query has not run yet, so no child is rendered.
			throw new NotSupportedException();
		}

		private readonly IFilteringExpressionProcessor _filteringExpressionProcessor;
	}
}
