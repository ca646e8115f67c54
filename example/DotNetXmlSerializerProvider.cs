/*
 * Hands out a new DotNetXmlSerializer for each requested type; nothing is cached between calls.
 */
using System;
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Backup.MetadataStore.Example
{
    public sealed class DotNetXmlSerializerProvider : IXmlSerializerProvider
    {
        public IXmlSerializer GetXmlSerializer(Type type)
        {
            return new DotNetXmlSerializer(type);
        }
    }
}
