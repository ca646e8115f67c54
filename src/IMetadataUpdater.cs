using System;

namespace Enterprise.Backup.MetadataStore
{
    public interface IMetadataUpdater
    {
        /// <summary>
        /// Updates the metadata using <paramref name="updateMetadata"/> delegate.
        /// </summary>
        /// <param name="metadataId">The metadata id.</param>
        /// <param name="updateMetadata">The update metadata delegate.</param>
        void UpdateMetadata(int metadataId, Action<Metadata> updateMetadata);

        /// <summary>
        /// Updates the metadata with new content.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void UpdateMetadata(Metadata metadata);
    }

    /// <summary>
    /// Typed form of the updater that replaces the content of the record with the given id.
    /// </summary>
    public interface IMetadataUpdaterT<TMetadata>
    {
        /// <summary>
        /// Updates the metadata with new content.
        /// </summary>
        /// <param name="metadataId">The metadata id.</param>
        /// <param name="metadata">The metadata.</param>
        void UpdateMetadata(int metadataId, TMetadata metadata);
    }
}
