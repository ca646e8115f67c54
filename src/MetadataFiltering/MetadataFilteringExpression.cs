/*
 * Member-less root type for all filter nodes, so a single serialized tree can mix them.
 */
using System.Runtime.Serialization;

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    [DataContract]
    public abstract class MetadataFilteringExpression
    {
    }
}
