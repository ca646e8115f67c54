/*
 * Carries one stored metadata record, an integer id plus its XML text, as a data contract. A new
 * instance starts with id -1 and an empty XML string, and the copy constructor takes both values
 * from another instance.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public class Metadata
    {
        public Metadata()
        {
            MetadataId = -1;
            Xml = string.Empty;
        }

        public Metadata(Metadata metadata)
        {
            MetadataId = metadata.MetadataId;
            Xml = metadata.Xml;
        }

        [DataMember]
        public int MetadataId { get; set; }

        [DataMember]
        public string Xml { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "MetadataId", MetadataId, "Xml", Xml);
        }
    }
}
