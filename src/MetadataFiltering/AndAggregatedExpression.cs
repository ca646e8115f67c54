/*
 * Groups any number of filter expressions for combination as a conjunction; params lets callers
 * list them directly.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public class AndAggregatedExpression : AggregatedExpression
    {
        public AndAggregatedExpression(params MetadataFilteringExpression[] aggregatedExpressions)
            : base(aggregatedExpressions)
        {
        }
    }
}
