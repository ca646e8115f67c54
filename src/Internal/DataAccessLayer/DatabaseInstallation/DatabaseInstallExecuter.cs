using Enterprise.Common.DatabaseAccess;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.DatabaseInstallation
{
    /// <summary>
    /// Bootstrapper is responsible for setting up MetadataStore database state.
    /// </summary>
    public sealed class DatabaseInstallExecuter
    {
        private readonly string _setupScript;

        public DatabaseInstallExecuter(string setupScript)
        {
            _setupScript = setupScript;
        }

        /// <summary>
        /// Runs the whole setup script through the given executer as a single DDL call.
        /// </summary>
        public void Install(IDatabaseExecuter connection)
        {
            connection.ExecuteDdlScript(_setupScript);
        }
    }
}
