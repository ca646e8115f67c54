/*
 * Requests statistics: the fields to compute, a filter that picks the records, and the fields to
 * group by. The shorter constructors chain to the full one, defaulting to a filter that matches
 * everything and to no grouping. GetMetadataCount uses the two-argument form and expects at most
 * one result row back.
 */
using System.Runtime.Serialization;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public sealed class StatisticsCalculationParameters
    {
        public StatisticsCalculationParameters(StatisticsCalculationField[] statisticsCalculationFields)
            : this(statisticsCalculationFields, new EverythingMatchExpression())
        {
        }

        public StatisticsCalculationParameters(StatisticsCalculationField[] statisticsCalculationFields, MetadataFilteringExpression metadataFilteringExpression)
            : this(statisticsCalculationFields, metadataFilteringExpression, new string[0])
        {
        }

        public StatisticsCalculationParameters(StatisticsCalculationField[] statisticsCalculationFields, MetadataFilteringExpression metadataFilteringExpression, string[] groupByFields)
        {
            MetadataFilteringExpression = metadataFilteringExpression;
            StatisticsCalculationFields = statisticsCalculationFields;
            GroupByFields = groupByFields;
        }

        [DataMember]
        public MetadataFilteringExpression MetadataFilteringExpression { get; set; }

        [DataMember]
        public StatisticsCalculationField[] StatisticsCalculationFields { get; set; }

        [DataMember]
        public string[] GroupByFields { get; set; }
    }
}
