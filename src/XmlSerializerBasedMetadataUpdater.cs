/*
 * Offers typed updates over the plain XML updater. The object is serialized to an XML string,
 * placed in a Metadata with the given id and forwarded. Both collaborators are supplied by the
 * caller and used on every call.
 */
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Backup.MetadataStore
{
    public sealed class XmlSerializerBasedMetadataUpdater<TMetadata> : IMetadataUpdaterT<TMetadata>
    {
        private readonly IMetadataUpdater _metadataUpdater;
        private readonly IXmlSerializer _xmlSerializer;

        public XmlSerializerBasedMetadataUpdater(IMetadataUpdater metadataUpdater, IXmlSerializer xmlSerializer)
        {
            _metadataUpdater = metadataUpdater;
            _xmlSerializer = xmlSerializer;
        }

        public void UpdateMetadata(int metadataId, TMetadata metadata)
        {
            _metadataUpdater.UpdateMetadata(
                new Metadata
                {
                    MetadataId = metadataId,
                    Xml = _xmlSerializer.Serialize(metadata)
                });
        }
    }
}
