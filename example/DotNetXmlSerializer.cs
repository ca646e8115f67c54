/*
 * Turns objects of the type given at construction into XML text and back. One XmlSerializer is
 * built once and reused for every call.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Backup.MetadataStore.Example
{
    /// <summary>
    /// IXmlSerializer over System.Xml.Serialization for one type.
    /// </summary>
    public sealed class DotNetXmlSerializer : IXmlSerializer
    {
        private readonly XmlSerializer _xmlSerializer;

        public DotNetXmlSerializer(Type type)
        {
            // XmlSerializer checks the type when it is built, so a type it cannot handle fails
            // here rather than on the first Serialize.
            _xmlSerializer = new XmlSerializer(type);
        }

        public string Serialize(object value)
        {
            using (var writer = new StringWriter())
            {
                _xmlSerializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public object Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return _xmlSerializer.Deserialize(reader);
            }
        }
    }
}
