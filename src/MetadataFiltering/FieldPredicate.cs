/*
 * Base for filters that apply to one named field; the name is fixed at construction.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public abstract class FieldPredicate : MetadataFilteringExpression
    {
        /// <summary>
        /// The wildcard name; GetMetadataCount pairs it with Count to count records regardless of
        /// field.
        /// </summary>
        public const string AnyField = "*";

        protected FieldPredicate(string fieldName)
        {
            FieldName = fieldName;
        }

        [DataMember]
        public string FieldName { get; private set; }

        public override string ToString()
        {
            return "FieldName: " + FieldName;
        }
    }
}
