/*
 * Holds one entry of the database schema description. Every property is read from an XML attribute
 * rather than a child element, and nothing here checks the values.
 */
using System.Xml.Serialization;

namespace Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema
{
    public sealed class IndexedField
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string XPathSelectQuery { get; set; }

        [XmlAttribute]
        public string DatabaseFieldType { get; set; }

        [XmlAttribute]
        public int MaxLength { get; set; }

        [XmlAttribute]
        public bool IsUnique { get; set; }

        [XmlAttribute]
        public bool WithoutIndex { get; set; }
    }
}
