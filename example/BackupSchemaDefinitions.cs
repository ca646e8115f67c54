using Enterprise.Common.XmlSerialization;

namespace Enterprise.Backup.MetadataStore.Example
{
    /// <summary>
    /// The backup records' database schema and payload schema, embedded in this assembly.
    /// </summary>
    public sealed class BackupSchemaDefinitions : MetadataStoreSchemaDefinitionsBase
    {
        private const string ResourceNamePrefix = "Enterprise.Backup.MetadataStore.Example.Schemas.";

        public BackupSchemaDefinitions(IXmlSerializerProvider xmlSerializerProvider)
            : base(typeof (BackupSchemaDefinitions).Assembly, ResourceNamePrefix + "DatabaseSchema.xml",
                ResourceNamePrefix + "BackupPayload.xsd", xmlSerializerProvider)
        {
        }
    }
}
