/*
 * Root of the database schema description, holding the array of indexed field entries.
 */
namespace Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema
{
    public sealed class DatabaseSchemaDescription
    {
        public IndexedField[] IndexedFields { get; set; }
    }
}
