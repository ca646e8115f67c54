/*
 * Holds the computed values for one result row, as an array of entries each tied to the field it
 * answers. GetFieldResult picks one entry from this array by field equality.
 */
using System.Runtime.Serialization;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public class StatisticsCalculationResult
    {
        public StatisticsCalculationResult(StatisticsCalculationResultField[] statisticsCalculationResultFields)
        {
            StatisticsCalculationResultFields = statisticsCalculationResultFields;
        }

        [DataMember]
        public StatisticsCalculationResultField[] StatisticsCalculationResultFields { get; set; }

        public override string ToString()
        {
            return "StatisticsCalculationResultFields: " + StatisticsCalculationResultFields.JoinToString();
        }
    }
}
