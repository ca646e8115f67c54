/*
 * Names one field and a direction for ordering query results; query criteria hold an array of
 * these. EnumerateMetadata uses a single ascending rule on the id, and its keyset paging depends
 * on that order.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public class MetadataSortingRule
    {
        public MetadataSortingRule(string fieldName, ListSortDirection sortDirection)
        {
            FieldName = fieldName;
            SortDirection = sortDirection;
        }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public ListSortDirection SortDirection { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "FieldName", FieldName, "SortDirection", SortDirection);
        }
    }
}
