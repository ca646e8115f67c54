using System.Runtime.Serialization;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    ///<summary>Use this filtering criteria when only given discrete values of fields are acceptable</summary>
    [DataContract]
    public sealed class EnumerationPredicate : FieldPredicate
    {
        /// <summary>
        /// Matches when the field equals one of the given values.
        /// </summary>
        public EnumerationPredicate(string fieldName, object[] possibleValues)
            : base(fieldName)
        {
            Values = possibleValues;
        }

        [DataMember]
        public object[] Values { get; private set; }

        /// <summary>
        /// The field name is omitted from this text.
        /// </summary>
        public override string ToString()
        {
            return "Values: " + Values.JoinToString();
        }
    }
}
