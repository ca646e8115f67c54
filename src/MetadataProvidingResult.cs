/*
 * Carries one page of query results together with the provider's count of matches. The constructor
 * rejects a negative count but accepts the array as given. EnumerateMetadata reads the array's
 * length and last element, so it needs a non-null array there.
 */
using System.Runtime.Serialization;
using Enterprise.Common;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public sealed class MetadataProvidingResult
    {
        public MetadataProvidingResult(int totalMatchedObjects, Metadata[] foundMetadata)
        {
            Guard.CheckTrue(totalMatchedObjects >= 0, "totalMatchedObjects should be nonnegative");

            TotalMatchedObjects = totalMatchedObjects;
            FoundMetadata = foundMetadata;
        }

        [DataMember]
        public int TotalMatchedObjects { get; set; }

        [DataMember]
        public Metadata[] FoundMetadata { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "TotalMatchedObjects", TotalMatchedObjects, "FoundMetadata",
                                 FoundMetadata.JoinToString());
        }
    }
}
