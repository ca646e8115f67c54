using Enterprise.Common.DatabaseAccess;
using System.Collections.Generic;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
    /// <summary>
    /// Collects the parameters for one generated filter query, so the same context must be shared
    /// by every fragment of that query to keep parameter names unique.
    /// </summary>
    internal sealed class SqlGenerationContext
    {
        private const string ParameterNamePrefix = "@p_";

        public SqlGenerationContext(string metadataTablePrefix)
        {
            this.MetadataTablePrefix = metadataTablePrefix;
            this.Parameters = new List<SqlParameterData>();
        }

        public string MetadataTablePrefix { get; private set; }

        public IList<SqlParameterData> Parameters { get; private set; }

        /// <summary>
        /// Добавляет параметр с указанным значением и возвращает его имя.
        /// </summary>
        public string CreateParameter(object value)
        {
            // Names come from the current list count, so the name must be generated before the
            // add: the first parameter is "@p_0", the second "@p_1".
            string parameterName = GenerateParameterName();
            this.Parameters.Add(new SqlParameterData(parameterName, value));
            return parameterName;
        }

        /// <summary>
        /// Добавляет параметр табличного типа с указанным значением и возвращает его имя.
        /// </summary>
        public string CreateTableTypeParameter(object value, string typeName)
        {
            string parameterName = GenerateParameterName();
            this.Parameters.Add(new SqlTableTypeParameterData(parameterName, value, typeName));
            return parameterName;
        }

        /// <summary>
        /// Генерирует имя для параметра.
        /// </summary>
        private string GenerateParameterName()
        {
            // Names are unique only within this context; two separate contexts both start at
            // "@p_0", so fragments built with different contexts must not be merged into one
            // command.
            return SqlGenerationContext.ParameterNamePrefix + this.Parameters.Count;
        }
    }
}
