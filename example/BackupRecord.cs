using System;
using System.Xml.Serialization;

namespace Enterprise.Backup.MetadataStore.Example
{
    /// <summary>
    /// The payload of one backup record, serialized to the XML that Schemas/BackupPayload.xsd
    /// describes.
    /// </summary>
    [XmlRoot("Backup")]
    public sealed class BackupRecord
    {
        public string Name { get; set; }

        public long Size { get; set; }

        /// <summary>
        /// Must be UTC or local: a time without a zone fails the store's payload check.
        /// </summary>
        public DateTime Created { get; set; }

        public Guid ObjectGuid { get; set; }
    }
}
