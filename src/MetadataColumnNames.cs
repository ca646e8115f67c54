/*
 * Column name constants for the metadata id and the installation id.
 */
namespace Enterprise.Backup.MetadataStore
{
    public static class MetadataColumnNames
    {
        public const string MetadataId = "MetadataId";
        public const string InstallationId = "InstallationId";
    }
}
