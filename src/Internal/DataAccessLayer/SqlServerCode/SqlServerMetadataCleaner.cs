/*
 * Deletes rows from a metadata table in the dbo schema, either one row chosen by its MetadataId or
 * every row matching a filtering expression. The injected processor turns that expression into a
 * SQL WHERE clause with parameters. Each delete opens its own database executer from the
 * connection factory and disposes it when the statement ends.
 */
using System;
using Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.DatabaseAccess;
using System.Linq;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode
{
	internal sealed class SqlServerMetadataCleaner : IMetadataCleaner
	{
		private readonly string _unqualifiedMetadataTableName;
		private readonly IDatabaseConnectionFactory _databaseConnectionFactory;
		private readonly IFilteringExpressionProcessor _filteringExpressionProcessor;

		public SqlServerMetadataCleaner(IDatabaseConnectionFactory databaseConnectionFactory,
			IFilteringExpressionProcessor filteringExpressionProcessor, string metadataTableName)
		{
			_filteringExpressionProcessor = filteringExpressionProcessor;
			_databaseConnectionFactory = databaseConnectionFactory;
			_unqualifiedMetadataTableName = metadataTableName;
		}

		public void DeleteMetadata(long metadataId, Action onMetadataDeleting)
		{
			using (var executer = _databaseConnectionFactory.CreateDatabaseExecuter())
			{
				// The callback runs after the executer is created and before the DELETE, so its
				// work happens while that executer is open; an exception from it stops the delete.
				onMetadataDeleting();
				executer.ExecuteNonQuery("DELETE FROM " + MetadataTableName + " WHERE MetadataId = @p_MetadataId", new SqlParameterData("@p_MetadataId", metadataId));
			}
		}

		public void DeleteFilteredMetadata(MetadataFilteringExpression metadataFilteringExpression)
		{
			// Expressions the processor reports it cannot handle are rejected before any
			// connection is opened.
			if (!_filteringExpressionProcessor.CanHandle(metadataFilteringExpression))
			{
				throw new ApplicationException("Invalid filtering expression");
			}

			// The filter is generated against the bracketed table name without the schema prefix,
			// while the DELETE itself targets the dbo-qualified name.
			var sqlFilter = _filteringExpressionProcessor.GenerateSqlFilter(metadataFilteringExpression, new SqlGenerationContext("[" + _unqualifiedMetadataTableName + "]"));

			using (var executer = _databaseConnectionFactory.CreateDatabaseExecuter())
			{
				executer.ExecuteNonQuery("DELETE FROM " + MetadataTableName + " WHERE " + sqlFilter.SqlExpression, sqlFilter.ExpressionParameters.ToArray());
			}
		}

		/// <summary>
		/// For a table name of Metadata this yields [dbo].[Metadata].
		/// </summary>
		private string MetadataTableName
		{
			get { return "[dbo].[" + _unqualifiedMetadataTableName + "]"; }
		}
	}
}
