/*
 * Names one statistic to compute: a field and a function such as a count. It has value equality
 * over those two parts. That lets a result entry, which comes back from the provider as a separate
 * object, be matched to the field that was asked for. Only the two private fields are data
 * members; the properties just read them.
 */
using System.Runtime.Serialization;
using Enterprise.Common;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public sealed class StatisticsCalculationField
    {
        [DataMember] private readonly string _fieldName;
        [DataMember] private readonly StatisticsFunctions _statisticsFunction;

        public StatisticsCalculationField(string fieldName, StatisticsFunctions statisticsFunction)
        {
            _fieldName = fieldName;
            _statisticsFunction = statisticsFunction;
        }

        public StatisticsFunctions StatisticsFunction
        {
            get { return _statisticsFunction; }
        }

        public string FieldName
        {
            get { return _fieldName; }
        }

        /// <summary>
        /// Null is unequal. Names and functions are compared with static Equals, so two null names
        /// count as equal.
        /// </summary>
        public bool Equals([NullIsOk] StatisticsCalculationField other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(other._fieldName, _fieldName) && Equals(other._statisticsFunction, _statisticsFunction);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is StatisticsCalculationField && Equals((StatisticsCalculationField) obj);
        }

        public override int GetHashCode()
        {
            // The name's hash is multiplied by 397 before the XOR with the function's hash, so
            // equal fields always hash alike; a null name contributes 0, which leaves only the
            // function's hash.
            return ((_fieldName != null ? _fieldName.GetHashCode() : 0)*397) ^
                   _statisticsFunction.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "StatisticsFunction", StatisticsFunction, "FieldName", FieldName);
        }
    }
}
