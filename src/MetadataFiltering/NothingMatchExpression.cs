namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    ///<summary>This expression filters everything</summary>
    public class NothingMatchExpression : MetadataFilteringExpression
    {
    }
}
