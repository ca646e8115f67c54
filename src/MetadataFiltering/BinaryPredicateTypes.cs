/*
 * Comparison kinds a binary filter predicate can apply between a field and a value, covering
 * equality, substring and ordering tests.
 */
namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    /// <summary>
    /// Represents binary predicate types.
    /// </summary>
    public enum BinaryPredicateTypes
    {
        IsEqualTo,
        IsNotEqualTo,
        Includes,
        DoesNotInclude,
        BeginsFromLine,
        EndsWithLine,
        IsGreater,
        IsGreaterOrEqual,
        IsLess,
        IsLessOrEqual
    }
}
