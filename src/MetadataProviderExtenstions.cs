/*
 * Adds paged enumeration and counting on top of a metadata provider. Enumeration uses keyset
 * paging: each request asks for up to 100 records sorted by ascending id and limited to ids above
 * the last one seen. As a result, a record is not fetched twice and no offset is carried between
 * requests. Counting requests a single Count statistic over the wildcard field and reads it back
 * as an unsigned number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore
{
    public static class MetadataProviderExtenstions
    {
        /// <summary>
        /// The number of records fetched per request, and also the threshold that ends enumeration
        /// early.
        /// </summary>
        private const int PageSize = 100;

        public static IEnumerable<Metadata> EnumerateMetadata(this IMetadataProvider metadataProvider,
            MetadataFilteringExpression metadataFilteringExpression)
        {
            // Starting at -1 lets the first request take every id above it.
            var lastRowMetadataId = -1;

            while (true)
            {
                // This runs lazily: each page is requested only when the consumer reads past the
                // previous page. It asks for page 0 of size 100, one page, sorted by id and
                // filtered as built below.
                var metadataSet = metadataProvider.GetMetadata(
                    new MetadataProvidingCriteria(0, PageSize, 1)
                    {
                        SortingRule = CreateMetadataIdAscendingSortingRule(),
                        FilteringCriteria = AppendGreaterThanPreviousMetadataIdCondition(metadataFilteringExpression, lastRowMetadataId)
                    });

                if (metadataSet.FoundMetadata.Length == 0)
                {
                    yield break;
                }

                // This is taken before yielding and relies on the ascending sort. For a page
                // holding ids 1 through 100, the next request asks for ids above 100.
                lastRowMetadataId = metadataSet.FoundMetadata.Last().MetadataId;

                foreach (var metadata in metadataSet.FoundMetadata)
                {
                    yield return metadata;
                }

                // When the provider reports fewer than 100 matches, this page held them all and no
                // further request is made. Otherwise another request follows, and enumeration ends
                // once a page comes back empty.
                if (metadataSet.TotalMatchedObjects < PageSize)
                {
                    yield break;
                }
            }
        }

        public static uint GetAllMetadataCount(this IMetadataProvider metadataProvider)
        {
            return metadataProvider.GetMetadataCount(new EverythingMatchExpression());
        }

        public static uint GetMetadataCount(this IMetadataProvider metadataProvider,
            MetadataFilteringExpression filteringExpression)
        {
            // Counts over the wildcard field, so the figure is the number of records the filter
            // matches.
            return metadataProvider.GetMetadataStatistics(new StatisticsCalculationField(FieldPredicate.AnyField, StatisticsFunctions.Count), filteringExpression);
        }

        private static uint GetMetadataStatistics(this IMetadataProvider metadataProvider, StatisticsCalculationField field,
            MetadataFilteringExpression filteringExpression)
        {
            var statisticsCalculationParameters = new StatisticsCalculationParameters(new[] { field }, filteringExpression);

            var statisticsCalculationResults = metadataProvider.CalculateStatistics(statisticsCalculationParameters);

            // No result rows gives 0, and more than one row makes Single throw.
            return statisticsCalculationResults.Any() ? statisticsCalculationResults.Single().GetFieldResult<uint>(field) : 0;
        }

        private static AndAggregatedExpression AppendGreaterThanPreviousMetadataIdCondition(
            MetadataFilteringExpression metadataFilteringExpression, int lastRowMetadataIdOnPreviousIteration)
        {
            // The caller's filter is kept whole and ANDed with the id condition.
            return new AndAggregatedExpression(new BinaryPredicate(
                                                   MetadataColumnNames.MetadataId, BinaryPredicateTypes.IsGreater, lastRowMetadataIdOnPreviousIteration),
                                               metadataFilteringExpression);
        }

        private static MetadataSortingRule[] CreateMetadataIdAscendingSortingRule()
        {
            return new[] {new MetadataSortingRule(MetadataColumnNames.MetadataId, ListSortDirection.Ascending)};
        }
    }
}
