/*
 * Describes one metadata query: which page to start at, how many records per page, how many pages,
 * and a filter and sort order. The constructor requires each count to be zero or above. It
 * defaults to a filter that matches everything and to no sorting. All values stay settable
 * afterwards, and only the constructor checks them.
 */
using System.Runtime.Serialization;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore
{
    [DataContract]
    public sealed class MetadataProvidingCriteria
    {
        public MetadataProvidingCriteria(int pageNum, int pageSize, int pagesCount)
        {
            Guard.CheckTrue(pageNum >= 0, "pageNum should be positive");
            Guard.CheckTrue(pageSize >= 0, "pageSize should be positive");
            Guard.CheckTrue(pagesCount >= 0, "pagesCount should be positive");

            PageNum = pageNum;
            PageSize = pageSize;
            PagesCount = pagesCount;
            FilteringCriteria = new EverythingMatchExpression();
            // Starts as an empty array, not null.
            SortingRule = new MetadataSortingRule[0];
        }

        [DataMember]
        public int PageNum { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int PagesCount { get; set; }

        [DataMember]
        public MetadataFilteringExpression FilteringCriteria { get; set; }

        [DataMember]
        public MetadataSortingRule[] SortingRule { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, ", "PageNum", PageNum, "PageSize", PageSize, "PagesCount", PagesCount)
                   + string.Format("{0}: {1}, {2}: {3}",
                                   "FilteringCriteria", FilteringCriteria, "SortingRule", SortingRule.JoinToString());
        }
    }
}
