/*
 * Dispatches a filter expression to the first processor in its list that reports it can handle it.
 * List order therefore decides which processor wins when several accept the same expression.
 */
using System.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class FirstHandlingFilteringExpressionProcessor : IFilteringExpressionProcessor
	{
		public IFilteringExpressionProcessor[] Processors { set { _processors = value; } }

		#region IFilteringExpressionProcessor Members

		public bool CanHandle( MetadataFilteringExpression expression )
		{
			return _processors.Any( processor => processor.CanHandle( expression ) );
		}

		public SqlExpressionDescription GenerateSqlFilter( MetadataFilteringExpression expression, SqlGenerationContext context )
		{
			// When no processor accepts the expression, including with the default empty list,
			// LINQ's First throws InvalidOperationException.
			var firstHandlingProcessor = _processors.First( processor => processor.CanHandle( expression ) );
			return firstHandlingProcessor.GenerateSqlFilter( expression, context );
		}

		#endregion

		private IFilteringExpressionProcessor[] _processors = new IFilteringExpressionProcessor[0];
	}
}
