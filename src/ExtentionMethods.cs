/*
 * Reads one typed value out of a statistics result. It finds the entry whose requested field
 * equals the given one and converts that entry's untyped result.
 */
using System;
using System.Linq;

namespace Enterprise.Backup.MetadataStore
{
    public static class ExtentionMethods
    {
        public static T GetFieldResult<T>(this StatisticsCalculationResult statisticsCalculationResult,
            StatisticsCalculationField field)
        {
            // Convert.ChangeType needs a convertible result: a count of 5 stored as a long becomes
            // uint 5, while a negative value converted to uint throws an overflow error.
            return (T) Convert.ChangeType(statisticsCalculationResult.FindResultField(field).Result, typeof (T));
        }

        private static StatisticsCalculationResultField FindResultField(
            this StatisticsCalculationResult statisticsCalculationResult, StatisticsCalculationField field)
        {
            // Single throws when no entry or more than one entry matches, so each field is
            // expected exactly once; matching uses the value equality of
            // StatisticsCalculationField.
            return statisticsCalculationResult
                .StatisticsCalculationResultFields
                .Single(it => it.StatisticsCalculationField.Equals(field));
        }
    }
}
