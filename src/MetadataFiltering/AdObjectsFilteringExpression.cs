/*
 * A filter expression that pairs a field name with an array of GUIDs. Both values are set once in
 * the constructor; the private setters leave them writable only inside the class and by the data
 * contract serializer.
 */
using System;
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public sealed class AdObjectsFilteringExpression : MetadataFilteringExpression
    {
        public AdObjectsFilteringExpression(string fieldName, Guid[] adObjectsGuids)
        {
            FieldName = fieldName;
            AdObjectsGuids = adObjectsGuids;
        }

        [DataMember]
        public string FieldName { get; private set; }
        [DataMember]
        public Guid[] AdObjectsGuids { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "FieldName", FieldName, "AdObjectsGuids", AdObjectsGuids);
        }
    }
}
