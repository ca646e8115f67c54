/*
 * Event identifiers that the asynchronous inserter logs after a committed insert.
 */
namespace Enterprise.Backup.MetadataStore.Internal.AsynchronousMetadataInserter
{
    public enum MetadataInserterEvents
    {
        ObjectMetadataInserted
    }
}
