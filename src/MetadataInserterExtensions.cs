/*
 * Tries a synchronous insert of an already built record by wrapping it in a closure and passing a
 * do-nothing action. The boolean result and the unique-violation flag pass straight through.
 */
namespace Enterprise.Backup.MetadataStore
{
    public static class MetadataInserterExtensions
    {
        public static bool TryInsertMetadata(this IMetadataInserter metadataInserter, Metadata metadata,
            bool isUniqueConstraintViolationExpected = false)
        {
            return metadataInserter.TryInsertMetadata(() => metadata, Common.Actions.DoNothing,
                                                      isUniqueConstraintViolationExpected);
        }
    }
}
