/*
 * Reads the SQL script for creating table types from this assembly's embedded resources when
 * constructed.
 */
using System.Reflection;
using Enterprise.Common.Helpers;

namespace Enterprise.Backup.MetadataStore
{
    public sealed class TableTypesDefinitions
    {
        private const string ResourceNamePrefix = "Enterprise.Backup.MetadataStore.Setup.";
        private const string TableTypesCreationScriptResourceName = "TableTypesCreationScript.sql";

        public TableTypesDefinitions()
        {
            // The full resource name is the prefix and the file name joined,
            // Enterprise.Backup.MetadataStore.Setup.TableTypesCreationScript.sql, looked up in the
            // executing assembly.
            TableTypesCreationScript = EmbeddedResourcesHelper.GetEmbeddedStringResource(
                Assembly.GetExecutingAssembly(), ResourceNamePrefix + TableTypesCreationScriptResourceName);
        }

        public string TableTypesCreationScript { get; private set; }
    }
}
