/*
 * A single-field filter given by two untyped bounds and a flag for inverting the region they
 * describe. ToString appends the bounds and the flag to the base field text. For example, it
 * produces FieldName: Size, RangeValueLeft: 1, RangeValueRight: 10, InvertRegion: False.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public sealed class RangePredicate : FieldPredicate
    {
        public RangePredicate(string fieldName, object rangeValueLeft, object rangeValueRight, bool invertRegion)
            : base(fieldName)
        {
            RangeValueLeft = rangeValueLeft;
            RangeValueRight = rangeValueRight;
            InvertRegion = invertRegion;
        }

        [DataMember]
        public object RangeValueLeft { get; private set; }
        [DataMember]
        public object RangeValueRight { get; private set; }
        [DataMember]
        public bool InvertRegion { get; private set; }

        public override string ToString()
        {
            return base.ToString() + string.Format(", {0}: {1}, {2}: {3}, ", "RangeValueLeft", RangeValueLeft, "RangeValueRight", RangeValueRight)
                   + string.Format("{0}: {1}", "InvertRegion", InvertRegion);
        }
    }
}
