namespace Enterprise.Backup.MetadataStore
{
    /// <summary>
    /// Adds deletion by product on top of the regular cleaner.
    /// </summary>
    public interface IProductMetadataCleaner : IMetadataCleaner
    {
        /// <summary>
        /// Deletes the metadata by product.
        /// </summary>
        /// <param name="metadataId">The metadata id.</param>
        void DeleteMetadataByProduct(long metadataId);
    }
}
