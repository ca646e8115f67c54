/*
 * Pairs a requested statistic with its computed value, which is kept untyped as object. Callers
 * convert the value, as GetFieldResult does with Convert.ChangeType, and match it to the request
 * by the field's value equality.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public class StatisticsCalculationResultField
    {
        public StatisticsCalculationResultField(StatisticsCalculationField statisticsCalculationField, object result)
        {
            StatisticsCalculationField = statisticsCalculationField;
            Result = result;
        }

        [DataMember]
        public StatisticsCalculationField StatisticsCalculationField { get; set; }

        [DataMember]
        public object Result { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "StatisticsCalculationField", StatisticsCalculationField, "Result", Result);
        }
    }
}
