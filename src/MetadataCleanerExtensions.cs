/*
 * Lets callers delete a record by id alone, passing a do-nothing action for the full overload's
 * callback.
 */
using Enterprise.Common;

namespace Enterprise.Backup.MetadataStore
{
    public static class MetadataCleanerExtensions
    {
        public static void DeleteMetadata(this IMetadataCleaner metadataCleaner, long metadataId)
        {
            metadataCleaner.DeleteMetadata(metadataId, Actions.DoNothing);
        }
    }
}
