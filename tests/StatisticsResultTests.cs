/*
 * Checks that StatisticsCalculationResult finds a result by field value, meaning an equal name and
 * function, and converts the stored long to the type requested.
 */
using Xunit;

namespace Enterprise.Backup.MetadataStore.Tests
{
    public sealed class StatisticsResultTests
    {
        [Fact]
        public void GetFieldResult_finds_the_field_by_value_and_converts_its_result()
        {
            var result = new StatisticsCalculationResult(new[]
            {
                new StatisticsCalculationResultField(new StatisticsCalculationField("Size", StatisticsFunctions.Max), 9L),
                new StatisticsCalculationResultField(new StatisticsCalculationField("Size", StatisticsFunctions.Count), 5L),
            });

            // A new field instance for Size and Count must match the second entry, not the Max
            // one. The stored 5L then converts to 5u.
            Assert.Equal(5u, result.GetFieldResult<uint>(new StatisticsCalculationField("Size", StatisticsFunctions.Count)));
        }
    }
}
