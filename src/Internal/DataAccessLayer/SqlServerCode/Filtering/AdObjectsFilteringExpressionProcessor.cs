/*
 * Turns an AdObjectsFilteringExpression into a SQL membership test. The selected object GUIDs are
 * packed into a one-column DataTable and handed to the generation context as a table-valued
 * parameter. The field is then tested with IN against a SELECT from that parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class AdObjectsFilteringExpressionProcessor : IFilteringExpressionProcessor
	{
		public bool CanHandle( MetadataFilteringExpression expression )
		{
			return expression is AdObjectsFilteringExpression;
		}

		public SqlExpressionDescription GenerateSqlFilter( MetadataFilteringExpression expression, SqlGenerationContext context )
		{
			var adObjectsFilteringExpression = (AdObjectsFilteringExpression)expression;
			return new SqlExpressionDescription(
				string.Format( "({0}.{1} IN (SELECT {2} FROM {3}))",
				               context.MetadataTablePrefix,
				               "[" + adObjectsFilteringExpression.FieldName.Replace( "]", "]]" ) + "]",
				               ObjectGuidColumnName,
				               context.CreateTableTypeParameter(
				               	CreateSelectedObjectsGuidsDataTable( adObjectsFilteringExpression.AdObjectsGuids ), AdObjectsTableType ) ), context.Parameters );
		}

		private static DataTable CreateSelectedObjectsGuidsDataTable( IEnumerable<Guid> adObjectsGuids )
		{
			var dataTable = new DataTable( AdObjectsTableType );
			// Added without a type, so ADO.NET makes it a string column; its name must match the
			// ObjectGUID column the generated subquery selects.
			dataTable.Columns.Add( ObjectGuidColumnName );
			adObjectsGuids.ForEach( objectGuid => dataTable.Rows.Add( objectGuid ) );
			return dataTable;
		}

		private const string AdObjectsTableType = "dbo.AdObjectsTableType";
		private const string ObjectGuidColumnName = "ObjectGUID";
	}
}
