/*
 * Contract for one kind of filter expression: CanHandle selects the processor, then
 * GenerateSqlFilter turns that expression into SQL text and parameters using the shared generation
 * context.
 */
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
    internal interface IFilteringExpressionProcessor
    {
        bool CanHandle(MetadataFilteringExpression expression);

        SqlExpressionDescription GenerateSqlFilter(MetadataFilteringExpression expression, SqlGenerationContext context);
    }
}
