/*
 * Groups any number of filter expressions for combination as a disjunction; the params constructor
 * accepts them as a list or as an array.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public class OrAggregatedExpression : AggregatedExpression
    {
        public OrAggregatedExpression(params MetadataFilteringExpression[] aggregatedExpressions)
            : base(aggregatedExpressions)
        {
        }
    }
}
