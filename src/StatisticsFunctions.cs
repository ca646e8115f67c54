/*
 * Aggregate functions for statistics, with None as the first, default value.
 */
namespace Enterprise.Backup.MetadataStore
{
    public enum StatisticsFunctions
    {
        None,
        Count,
        CountDistinct,
        Sum,
        Min,
        Max
    }
}
