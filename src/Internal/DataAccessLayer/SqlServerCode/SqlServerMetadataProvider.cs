/*
 * Reads metadata rows from a SQL Server table: by id, as a sorted page with a total count, or as
 * aggregate statistics. Each query turns the filter expression into a WHERE clause through the
 * injected processor and binds the parameters that come with it. Each query also opens its own
 * database executer, so the count and the page run as separate statements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.DatabaseAccess;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode
{
	internal sealed class SqlServerMetadataProvider : IMetadataProvider
	{
		public SqlServerMetadataProvider( IDatabaseConnectionFactory databaseConnectionFactory,
		                                  IFilteringExpressionProcessor filteringExpressionProcessor,
		                                  string metadataTableName )
		{
			_databaseConnectionFactory = databaseConnectionFactory;
			_filteringExpressionProcessor = filteringExpressionProcessor;
			_unqualifiedMetadataTableName = metadataTableName;
		}

		public Metadata GetMetadataById( long metadataId )
		{
			using( var databaseExecuter = _databaseConnectionFactory.CreateDatabaseExecuter() )
			{
				// SingleOrDefault gives null when no row has the id.
				return databaseExecuter.ExecuteReader(
					"SELECT metadata.MetadataId, " + RawXmlColumnReference +
					" FROM " + MetadataTableName + " metadata" +
					" WHERE metadata.MetadataId=@p_MetadataId",
					new [] { new SqlParameterData("@p_MetadataId", metadataId), },
					ExtractMetadata, CommandBehavior.Default ).SingleOrDefault();
			}
		}

		public StatisticsCalculationResult[] CalculateStatistics( StatisticsCalculationParameters parameters )
		{
			using( var databaseExecuter = _databaseConnectionFactory.CreateDatabaseExecuter() )
			{
				// The alias "metadata" here must match the FROM alias below, since the generated
				// filter and the select list both refer to it.
				var sqlExpressionDescription = _filteringExpressionProcessor.GenerateSqlFilter( parameters.MetadataFilteringExpression, new SqlGenerationContext("metadata") );
				var statisticsFieldNames = GetStatisticsFieldNames( parameters );
				var groupingExpression = GetGroupingExpressionIfSpecified( parameters );

				// Example: Sum of Size grouped by Owner gives "SELECT Sum(metadata.[Size]) FROM
				// [dbo].[T] metadata WHERE (1=1) GROUP BY [Owner]"; the grouping columns carry no
				// alias.
				var sqlString = "SELECT " + statisticsFieldNames +
				                " FROM " + MetadataTableName + " metadata" +
				                " WHERE " + sqlExpressionDescription.SqlExpression + " " + groupingExpression;

				// Result fields are matched to StatisticsCalculationFields by position, which
				// works because GetStatisticsFieldNames keeps that order in the select list.
				var statisticsCalculationResults = databaseExecuter.ExecuteReader( sqlString, sqlExpressionDescription.ExpressionParameters.ToArray(),
				                                                              ( reader => new StatisticsCalculationResult( parameters.StatisticsCalculationFields.Select(
				                                                              	(
				                                                              		field,
				                                                              		index ) => new StatisticsCalculationResultField( field, ExtractStatisticsField( reader, index ) ) ).ToArray() ) ),
				                                                              	CommandBehavior.Default );

				// ToArray runs inside the using block, so every row is read before the executer is
				// disposed.
				return statisticsCalculationResults.ToArray();
			}
		}

		public MetadataProvidingResult GetMetadata( MetadataProvidingCriteria metadataProvidingCriteria )
		{
			// Built before any connection opens, so a filter the processor cannot handle throws
			// without touching the database.
			var selectMetadataSqlExpression = CreateSelectMetadataSqlExpression( metadataProvidingCriteria );

			using( var databaseExecuter = _databaseConnectionFactory.CreateDatabaseExecuter() )
			{
				// GetTotalResultCount opens a second executer of its own, and the count and the
				// page are separate queries.
				var totalResultCount = GetTotalResultCount( metadataProvidingCriteria.FilteringCriteria );
				var metadatas =
					databaseExecuter.ExecuteReader( selectMetadataSqlExpression.SqlExpression, selectMetadataSqlExpression.ExpressionParameters.ToArray(), ExtractMetadata, CommandBehavior.Default );

				return new MetadataProvidingResult( totalResultCount, metadatas.ToArray() );
			}
		}

		private string MetadataTableName
		{
			get { return "[dbo].[" + _unqualifiedMetadataTableName + "]"; }
		}

		private static string GetGroupingExpressionIfSpecified( StatisticsCalculationParameters parameters )
		{
			// Empty GroupByFields gives no clause at all; otherwise each name is bracket-quoted,
			// e.g. "GROUP BY [Owner],[Size]".
			return parameters.GroupByFields.Length == 0 ? string.Empty : "GROUP BY " + parameters.GroupByFields.Select( field => QuoteIdentifier( field ) ).JoinToString( "," );
		}

		private static Metadata ExtractMetadata( IDataRecord reader )
		{
			// Columns are read by name; RawXml is the alias given by RawXmlColumnReference.
			return new Metadata
			       	{
			       		MetadataId = Convert.ToInt32( reader[MetadataColumnNames.MetadataId] ),
			       		Xml = Convert.ToString( reader["RawXml"] ),
			       	};
		}

		private SqlExpressionDescription CreateSelectMetadataSqlExpression( MetadataProvidingCriteria metadataProvidingCriteria )
		{
			if( !_filteringExpressionProcessor.CanHandle( metadataProvidingCriteria.FilteringCriteria ) )
				throw new ApplicationException( "Invalid filtering expression" );

			// The same rules are rendered twice: against metadataInternal to number the filtered
			// rows, and against metadata to order the returned page by the same columns.
			var defaultableSortingRule = GetDefaultableSortingRule( metadataProvidingCriteria );
			var sortingRuleList = GenerateSortingRuleList( defaultableSortingRule, "metadataInternal" );
			var rowNumberBasedSortingRuleList = GenerateSortingRuleList( defaultableSortingRule, "metadata" );

			// The filter runs in the inner query, so it uses the metadataInternal alias.
			var sqlExpressionDescription = _filteringExpressionProcessor.GenerateSqlFilter( metadataProvidingCriteria.FilteringCriteria, new SqlGenerationContext( "metadataInternal" ) );

			// ROW_NUMBER gives each filtered row a 1-based position in sort order. The join keeps
			// only the positions between @p_rowFirst and @p_rowLast and returns those rows with
			// their RawXml; the row bounds come first in the parameter list, followed by the
			// filter's parameters.
			return new SqlExpressionDescription(
				string.Format(
					"SELECT metadata.MetadataId, " + RawXmlColumnReference +
					" FROM " + MetadataTableName + " metadata" +
					" JOIN (" +
					"SELECT metadataInternal.MetadataId," +
					" ROW_NUMBER() OVER(ORDER BY " + sortingRuleList + ") AS ROWNUM" +
					" FROM " + MetadataTableName + " metadataInternal" +
					" WHERE " + sqlExpressionDescription.SqlExpression + ") AS internal ON metadata.MetadataId = internal.MetadataId" +
					" WHERE internal.ROWNUM BETWEEN @p_rowFirst AND @p_rowLast" +
					" ORDER BY " + rowNumberBasedSortingRuleList + ";" ),
				new SqlParameterData[]
					{
						new SqlParameterData( "@p_rowFirst", GetFirstRowIndex( metadataProvidingCriteria ) ), new SqlParameterData( "@p_rowLast", GetLastRowIndex( metadataProvidingCriteria ) )
					}.Concat( sqlExpressionDescription.ExpressionParameters ) );
		}

		private static IEnumerable<MetadataSortingRule> GetDefaultableSortingRule( MetadataProvidingCriteria metadataProvidingCriteria )
		{
			// Without a sorting rule, the page is ordered by MetadataId ascending, since
			// ROW_NUMBER requires an ORDER BY.
			return
				metadataProvidingCriteria.SortingRule.Any()
					? metadataProvidingCriteria.SortingRule
					: new[] {new MetadataSortingRule( MetadataColumnNames.MetadataId, ListSortDirection.Ascending ),};
		}

		private static string GenerateSortingRuleList( IEnumerable<MetadataSortingRule> sortingRule, string prefix )
		{
			return sortingRule.Select( rule => GenerateSortingRule( rule, prefix ) ).JoinToString( ", " );
		}

		private static string GenerateSortingRule( MetadataSortingRule rule, string prefix )
		{
			// Example: prefix "metadata" and rule Size descending give "metadata.[Size] DESC".
			return ( prefix + "." + QuoteIdentifier( rule.FieldName ) + " " + FormatSortDirection( rule.SortDirection ) );
		}

		private static string FormatSortDirection( ListSortDirection direction )
		{
			return direction == ListSortDirection.Ascending ? "ASC" : "DESC";
		}

		private static int GetLastRowIndex( MetadataProvidingCriteria metadataProvidingCriteria )
		{
			// PageNum counts from zero. Example: PageNum 2, PagesCount 1 and PageSize 10 give rows
			// 21 to 30, and PagesCount 3 would give 21 to 50. PagesCount 0 makes the last index
			// 20, below the first, so no rows come back.
			return ( metadataProvidingCriteria.PageNum + metadataProvidingCriteria.PagesCount ) * metadataProvidingCriteria.PageSize;
		}

		private static int GetFirstRowIndex( MetadataProvidingCriteria metadataProvidingCriteria )
		{
			return metadataProvidingCriteria.PageNum * metadataProvidingCriteria.PageSize + 1;
		}

		private static string GetFieldReference( string tableAlias, string fieldName )
		{
			// The AnyField marker is returned unchanged, without alias or quoting; tableAlias must
			// carry its trailing dot, as in "metadata.[Size]".
			return fieldName == MetadataFiltering.FieldPredicate.AnyField ? fieldName : tableAlias + QuoteIdentifier( fieldName );
		}

		private static string QuoteIdentifier( string name )
		{
			return "[" + name.Replace( "]", "]]" ) + "]";
		}

		private static object ExtractStatisticsField( IDataRecord reader, int index )
		{
			var value = reader[index];
			// NULL, which an aggregate over no rows gives, becomes the boxed int 0.
			if( value is DBNull )
				return 0;
			// The kind is set to UTC without shifting the clock value.
			if( value is DateTime )
				return DateTime.SpecifyKind( (DateTime)value, DateTimeKind.Utc );
			return value;
		}

		private int GetTotalResultCount( Backup.MetadataStore.MetadataFiltering.MetadataFilteringExpression filteringExpression )
		{
			using( var databaseExecuter = _databaseConnectionFactory.CreateDatabaseExecuter() )
			{
				// A fresh context, so this count binds its own parameters, regenerated from the
				// filter.
				var sqlExpressionDescription = _filteringExpressionProcessor.GenerateSqlFilter( filteringExpression, new SqlGenerationContext("metadata") );

				var sqlString = "SELECT COUNT(*)" +
				                " FROM " + MetadataTableName + " metadata" +
				                " WHERE " + sqlExpressionDescription.SqlExpression;

				return databaseExecuter.ExecuteScalar<int>(
					sqlString, sqlExpressionDescription.ExpressionParameters.ToArray() );
			}
		}

		private static string GetStatisticsFieldNames( StatisticsCalculationParameters parameters )
		{
			return parameters.StatisticsCalculationFields.Select( MakeStatisticsFunctionCall ).JoinToString( "," );
		}

		private static string MakeStatisticsFunctionCall( StatisticsCalculationField field )
		{
			var fieldPath = GetFieldReference( "metadata.", field.FieldName );
			switch( field.StatisticsFunction )
			{
				case StatisticsFunctions.None:
					return fieldPath;
				case StatisticsFunctions.Count:
				case StatisticsFunctions.Sum:
				case StatisticsFunctions.Min:
				case StatisticsFunctions.Max:
					// The enum member's name becomes the SQL function name, e.g. Sum gives
					// "Sum(metadata.[Size])"; SQL Server ignores the case of function names.
					return field.StatisticsFunction + "(" + fieldPath + ")";
				case StatisticsFunctions.CountDistinct:
					return "count (distinct " + fieldPath + ")";
				default:
					throw new InvalidEnumValueException( field.StatisticsFunction );
			}
		}

		private readonly string _unqualifiedMetadataTableName;
		/// <summary>
		/// Converts RawXml through nvarchar(max) to xml and names the result RawXml for
		/// ExtractMetadata; it relies on the FROM alias metadata.
		/// </summary>
		private const string RawXmlColumnReference = "RawXml=CONVERT(xml, CONVERT(nvarchar(max), metadata.RawXml))";
		private readonly IDatabaseConnectionFactory _databaseConnectionFactory;
		private readonly IFilteringExpressionProcessor _filteringExpressionProcessor;
	}
}
