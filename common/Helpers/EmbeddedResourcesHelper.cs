using System;
using System.IO;
using System.Reflection;
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Common.Helpers
{
    /// <summary>
    /// Reads resources embedded in an assembly, by their full manifest name.
    /// </summary>
    public static class EmbeddedResourcesHelper
    {
        /// <summary>
        /// A missing resource throws an InvalidOperationException naming it.
        /// </summary>
        public static string GetEmbeddedStringResource(Assembly assembly, string resourceName)
        {
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException(string.Format(
                        "Embedded resource '{0}' is not found in assembly {1}", resourceName, assembly.GetName().Name));
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Reads the resource as XML and deserializes it with the provider's serializer for T.
        /// </summary>
        public static T GetEmbeddedObjectResource<T>(Assembly assembly, string resourceName,
            IXmlSerializerProvider xmlSerializerProvider)
        {
            return (T) xmlSerializerProvider.GetXmlSerializer(typeof (T))
                .Deserialize(GetEmbeddedStringResource(assembly, resourceName));
        }
    }
}
