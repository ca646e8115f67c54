/*
 * Loads the two schema definitions from embedded resources, once, in the constructor. The subclass
 * chooses the assembly and the resource names. The database schema resource is deserialized into a
 * DatabaseSchemaDescription through the supplied serializer provider. The payload schema is kept
 * as raw text. The properties then return these loaded values.
 */
using System.Reflection;
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;
using Enterprise.Common.Helpers;
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Backup.MetadataStore
{
    public abstract class MetadataStoreSchemaDefinitionsBase : IMetadataStoreSchemaDefinitions
    {
        protected MetadataStoreSchemaDefinitionsBase(Assembly assemblyWithEmbeddedDefinitionResources,
            string databaseSchemaDefinitionResourceName, string payloadSchemaDefinitionResourceName,
            IXmlSerializerProvider xmlSerializerProvider)
        {
            DatabaseSchemaDefinition = EmbeddedResourcesHelper.GetEmbeddedObjectResource<DatabaseSchemaDescription>(
                assemblyWithEmbeddedDefinitionResources, databaseSchemaDefinitionResourceName,
                xmlSerializerProvider);

            // Uses the same assembly as the load above; only the resource name differs.
            PayloadSchemaDefinition = EmbeddedResourcesHelper.GetEmbeddedStringResource(
                assemblyWithEmbeddedDefinitionResources, payloadSchemaDefinitionResourceName);
        }

        public DatabaseSchemaDescription DatabaseSchemaDefinition { get; private set; }

        public string PayloadSchemaDefinition { get; private set; }
    }
}
