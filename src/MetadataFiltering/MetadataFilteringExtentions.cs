/*
 * Joins two filters into a two-element AND. Chaining a.And(b).And(c) nests the first pair inside a
 * second AND instead of flattening the result to three children.
 */
namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    public static class MetadataFilteringExtentions
    {
        public static AndAggregatedExpression And(this MetadataFilteringExpression firstExpression,
            MetadataFilteringExpression secondExpression)
        {
            return new AndAggregatedExpression(new[] {firstExpression, secondExpression});
        }
    }
}
