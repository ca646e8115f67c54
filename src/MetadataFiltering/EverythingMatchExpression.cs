namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    /// <summary>This expression does not filter any objects</summary>
    public sealed class EverythingMatchExpression : MetadataFilteringExpression
    {
    }
}
