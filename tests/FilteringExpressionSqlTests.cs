/*
 * Tests how filtering expressions become SQL text and parameters. The processor chain comes by
 * reflection from a private static factory on MetadataStoreCoreContainer and is shared by all
 * tests. Each Generate call uses a new SqlGenerationContext with alias "m", so parameter numbering
 * restarts at @p_0. The tests cover comparison operators, escaped LIKE patterns, constant
 * expressions, IN lists, ranges, bracket-quoted column names, table-type GUID sets, data contract
 * round trips and nested AND/OR.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering;
using Enterprise.Backup.MetadataStore.Internal.DependencyInjection;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.DatabaseAccess;
using Xunit;

namespace Enterprise.Backup.MetadataStore.Tests
{
    /// <summary>
    /// Filter expressions to SQL through the processor chain that MetadataStoreCoreContainer builds.
    /// </summary>
    public sealed class FilteringExpressionSqlTests
    {
        /// <summary>
        /// Invokes the non-public static factory with no arguments; if it is renamed or its
        /// signature changes, this initializer throws and every test in the class fails.
        /// </summary>
        private static readonly IFilteringExpressionProcessor Processor = (IFilteringExpressionProcessor) typeof (MetadataStoreCoreContainer)
            .GetMethod("CreateFilteringExpressionProcessor", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        [Theory]
        [InlineData(BinaryPredicateTypes.IsEqualTo, "=")]
        [InlineData(BinaryPredicateTypes.IsNotEqualTo, "<>")]
        [InlineData(BinaryPredicateTypes.IsGreater, ">")]
        [InlineData(BinaryPredicateTypes.IsGreaterOrEqual, ">=")]
        [InlineData(BinaryPredicateTypes.IsLess, "<")]
        [InlineData(BinaryPredicateTypes.IsLessOrEqual, "<=")]
        public void Comparisons_send_the_value_as_a_parameter(BinaryPredicateTypes predicateType, string sqlOperator)
        {
            var filter = Generate(new BinaryPredicate("Size", predicateType, 5));

            // The value is never written into the SQL text; it always travels as @p_0.
            Assert.Equal("(m.[Size] " + sqlOperator + " @p_0)", filter.SqlExpression);
            Assert.Equal(5, filter.ExpressionParameters.Single().Value);
        }

        [Theory]
        [InlineData(BinaryPredicateTypes.Includes, "LIKE", "%a\\%b\\_c\\[d\\]e\\\\f%")]
        [InlineData(BinaryPredicateTypes.DoesNotInclude, "NOT LIKE", "%a\\%b\\_c\\[d\\]e\\\\f%")]
        [InlineData(BinaryPredicateTypes.BeginsFromLine, "LIKE", "a\\%b\\_c\\[d\\]e\\\\f%")]
        [InlineData(BinaryPredicateTypes.EndsWithLine, "LIKE", "%a\\%b\\_c\\[d\\]e\\\\f")]
        public void Text_predicates_escape_the_pattern_characters(BinaryPredicateTypes predicateType, string sqlOperator, string pattern)
        {
            // The input holds every character LIKE treats specially here: %, _, [ and ], plus the
            // backslash used as the escape character.
            var filter = Generate(new BinaryPredicate("Name", predicateType, "a%b_c[d]e\\f"));

            Assert.Equal("(m.[Name] " + sqlOperator + " @p_0 ESCAPE '\\')", filter.SqlExpression);
            // Each of % _ [ ] and \ gets a backslash in front. The % wildcards are then added
            // around the value for includes, after it for begins-with and before it for ends-with;
            // for example "a%b" with begins-with gives "a\%b%".
            Assert.Equal(pattern, filter.ExpressionParameters.Single().Value);
        }

        [Fact]
        public void Constant_enumeration_and_range_filters()
        {
            Assert.Equal("(1=1)", Generate(new EverythingMatchExpression()).SqlExpression);
            Assert.Equal("(1!=1)", Generate(new NothingMatchExpression()).SqlExpression);
            Assert.Equal("(m.[Size] IN (@p_0,@p_1))", Generate(new EnumerationPredicate("Size", new object[] { 1, 2 })).SqlExpression);
            // An empty enumeration becomes the never-true (1!=1) instead of an empty IN list.
            Assert.Equal("(1!=1)", Generate(new EnumerationPredicate("Size", new object[0])).SqlExpression);
            Assert.Equal("(m.[Size] BETWEEN @p_0 AND @p_1)", Generate(new RangePredicate("Size", 1, 9, false)).SqlExpression);
            Assert.Equal("(m.[Size] NOT BETWEEN @p_0 AND @p_1)", Generate(new RangePredicate("Size", 1, 9, true)).SqlExpression);
            // A column name inside brackets has its closing bracket doubled, so "a]b" becomes
            // [a]]b].
            Assert.Equal("(m.[a]]b] = @p_0)", Generate(new BinaryPredicate("a]b", BinaryPredicateTypes.IsEqualTo, 1)).SqlExpression);
        }

        [Fact]
        public void Object_guid_set_goes_as_a_table_type_parameter()
        {
            var guid = Guid.NewGuid();

            var filter = Generate(new AdObjectsFilteringExpression("ObjectGuid", new[] { guid }));

            // The whole GUID set goes as one table-valued parameter, and the SQL selects from it.
            Assert.Equal("(m.[ObjectGuid] IN (SELECT ObjectGUID FROM @p_0))", filter.SqlExpression);
            var parameter = (SqlTableTypeParameterData) filter.ExpressionParameters.Single();
            Assert.Equal("dbo.AdObjectsTableType", parameter.TypeName);
            // The GUID is stored in the ObjectGUID column as its string form.
            Assert.Equal(guid.ToString(), ((DataTable) parameter.Value).Rows[0]["ObjectGUID"]);
        }

        [Fact]
        public void Filters_keep_their_values_through_data_contract_serialization()
        {
            var guid = Guid.NewGuid();
            var filter = new AndAggregatedExpression(new AdObjectsFilteringExpression("ObjectGuid", new[] { guid }),
                new RangePredicate("Size", 1, 9, true), new OrAggregatedExpression(new NothingMatchExpression(), new EverythingMatchExpression()));
            // FilteringCriteria is read back through its base type, so every concrete expression
            // type in the tree is listed as a known type.
            var serializer = new DataContractSerializer(typeof (MetadataProvidingCriteria), new[]
            {
                typeof (AndAggregatedExpression), typeof (OrAggregatedExpression), typeof (AdObjectsFilteringExpression),
                typeof (RangePredicate), typeof (NothingMatchExpression), typeof (EverythingMatchExpression)
            });
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new MetadataProvidingCriteria(0, 10, 1) { FilteringCriteria = filter });
            stream.Position = 0;

            var received = Generate(((MetadataProvidingCriteria) serializer.ReadObject(stream)).FilteringCriteria);

            Assert.Equal(Generate(filter).SqlExpression, received.SqlExpression);
            // Parameter values in SQL order: the GUID table's first cell, then the range bounds 1
            // and 9; the constant expressions add no parameters.
            Assert.Equal(new object[] { guid.ToString(), 1, 9 },
                received.ExpressionParameters.Select(parameter => parameter.Value is DataTable ? ((DataTable) parameter.Value).Rows[0][0] : parameter.Value));
        }

        [Fact]
        public void Aggregates_nest_with_unique_parameter_names_and_an_empty_one_matches_everything()
        {
            var filter = Generate(new OrAggregatedExpression(
                new BinaryPredicate("Size", BinaryPredicateTypes.IsLess, 1),
                new BinaryPredicate("Size", BinaryPredicateTypes.IsGreater, 9).And(new BinaryPredicate("Name", BinaryPredicateTypes.IsEqualTo, "x"))));

            // Numbering continues across nested expressions (@p_0, @p_1, @p_2), so parameters from
            // sibling branches never share a name.
            Assert.Equal("((m.[Size] < @p_0) OR ((m.[Size] > @p_1) AND (m.[Name] = @p_2)))", filter.SqlExpression);
            Assert.Equal(new object[] { 1, 9, "x" }, filter.ExpressionParameters.Select(parameter => parameter.Value));
            // An AND with no members becomes the always-true (1=1).
            Assert.Equal("(1=1)", Generate(new AndAggregatedExpression()).SqlExpression);
        }

        private static SqlExpressionDescription Generate(MetadataFilteringExpression expression)
        {
            // A new context per call restarts parameter numbering; "m" is the alias put before
            // each column.
            return Processor.GenerateSqlFilter(expression, new SqlGenerationContext("m"));
        }
    }
}
