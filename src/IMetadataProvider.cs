/*
 * Declares the WCF service contract for reading metadata: lookup by id, retrieval by criteria, and
 * statistics calculation.
 */
using System.ServiceModel;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore
{
    [ServiceContract]
    public interface IMetadataProvider
    {
        [OperationContract]
        Metadata GetMetadataById(long metadataId);
        
        /// <summary>
        /// ServiceKnownType lets the data contract serializer accept these five
        /// filtering-expression subclasses inside the request; a subclass left off the list cannot
        /// be deserialized across the service boundary.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(EverythingMatchExpression))]
        [ServiceKnownType(typeof(BinaryPredicate))]
        [ServiceKnownType(typeof(OrAggregatedExpression))]
        [ServiceKnownType(typeof(AndAggregatedExpression))]
        [ServiceKnownType(typeof(EnumerationPredicate))]
        MetadataProvidingResult GetMetadata(MetadataProvidingCriteria metadataProvidingCriteria);

        /// <summary>
        /// Statistics requests carry the same expression types, so this list has to stay in step
        /// with the one above.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(EverythingMatchExpression))]
        [ServiceKnownType(typeof(BinaryPredicate))]
        [ServiceKnownType(typeof(OrAggregatedExpression))]
        [ServiceKnownType(typeof(AndAggregatedExpression))]
        [ServiceKnownType(typeof(EnumerationPredicate))]
        StatisticsCalculationResult[] CalculateStatistics(StatisticsCalculationParameters parameters);
    }
}
