/*
 * A single-field filter that compares the field with one untyped parameter using the chosen
 * predicate type. EnumerateMetadata builds one with IsGreater on the metadata id, so each request
 * skips past the last row it has already returned.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public sealed class BinaryPredicate : FieldPredicate
    {
        public BinaryPredicate(string fieldName, BinaryPredicateTypes predicateType, object parameter)
            : base(fieldName)
        {
            PredicateType = predicateType;
            Parameter = parameter;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "PredicateType", PredicateType, "Parameter", Parameter);
        }

        [DataMember]
        public BinaryPredicateTypes PredicateType { get; private set; }

        [DataMember]
        public object Parameter { get; private set; }
    }
}
