using System;

namespace Enterprise.Common.XmlSerialization
{
    public interface IXmlSerializerProvider
    {
        /// <summary>
        /// Gives the serializer for objects of the type.
        /// </summary>
        IXmlSerializer GetXmlSerializer(Type type);
    }
}
