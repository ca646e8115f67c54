using System;
using System.IO;
using Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.DatabaseInstallation;
using Enterprise.Common.DatabaseAccess;
using Enterprise.Common.Helpers;
using SqlServerStandIn;

namespace Enterprise.Backup.MetadataStore.Example
{
    /// <summary>
    /// The example's database: a new file in the temp folder, served by the SQL Server stand-in.
    /// </summary>
    public static class ExampleDatabase
    {
        private const string MetadataTableCreationScriptResourceName =
            "Enterprise.Backup.MetadataStore.Example.Schemas.MetadataTableCreationScript.sql";

        /// <summary>
        /// A connection factory over a new, empty database file.
        /// </summary>
        public static IDatabaseConnectionFactory CreateFreshDatabase()
        {
            var databasePath = Path.Combine(Path.GetTempPath(), "metadata-store-" + Guid.NewGuid().ToString("N") + ".db");
            return new DatabaseConnectionFactory(SqlServerStandInFactory.Instance, "Data Source=" + databasePath);
        }

        /// <summary>
        /// Creates the store's table types and the example's metadata table.
        /// </summary>
        public static void InstallMetadataStore(IDatabaseConnectionFactory connectionFactory)
        {
            using (var executer = connectionFactory.CreateDatabaseExecuter())
            {
                new DatabaseInstallExecuter(new TableTypesDefinitions().TableTypesCreationScript).Install(executer);
                new DatabaseInstallExecuter(EmbeddedResourcesHelper.GetEmbeddedStringResource(
                    typeof (ExampleDatabase).Assembly, MetadataTableCreationScriptResourceName)).Install(executer);
            }
        }
    }
}
