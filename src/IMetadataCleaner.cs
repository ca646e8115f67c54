using System;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore
{
    public interface IMetadataCleaner
    {
        /// <summary>
        /// Deletes the metadata.
        /// </summary>
        /// <param name="metadataId">The metadata id.</param>
        void DeleteMetadata(long metadataId, Action onMetadataDeleting);

        /// <summary>
        /// Deletes the metadata by filter.
        /// </summary>
        /// <param name="metadataFilteringExpression">The metadata filtering expression.</param>
        void DeleteFilteredMetadata(MetadataFilteringExpression metadataFilteringExpression);
    }
}
