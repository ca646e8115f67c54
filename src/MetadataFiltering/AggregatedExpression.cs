/*
 * Base for filter expressions built from other expressions, holding them in one serialized array.
 * The subclasses add no state, so the way the children are combined is carried only by the
 * concrete type.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public abstract class AggregatedExpression : MetadataFilteringExpression
    {
        protected AggregatedExpression(MetadataFilteringExpression[] aggregatedExpressions)
        {
            AggregatedExpressions = aggregatedExpressions;
        }

        [DataMember]
        public MetadataFilteringExpression[] AggregatedExpressions { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}", "AggregatedExpressions", AggregatedExpressions);
        }
    }
}
