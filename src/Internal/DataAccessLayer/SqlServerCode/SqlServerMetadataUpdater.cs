/*
 * Rewrites the stored XML and the indexed columns of an existing metadata row. The Id-based
 * overload reads the record through the metadata provider, lets the caller change it, then writes
 * it back through the shared PerformOperation path. All of this runs inside one ReadCommitted
 * transaction-scoped executer, so the read and the write commit together.
 */
using System;
using System.Linq;
using System.Transactions;
using System.Xml.Schema;
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;
using Enterprise.Backup.MetadataStore.Internal.Helpers;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.DatabaseAccess;
using Enterprise.Common.FileStorageRemoteInterfaces;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode
{
	internal sealed class SqlServerMetadataUpdater : SqlServerMetadataOperator, IMetadataUpdater
	{
		private readonly IMetadataProvider _metadataProvider;
		private readonly string _metadataTableName;

		public SqlServerMetadataUpdater(IMetadataProvider metadataProvider,
			IDatabaseConnectionFactory databaseConnectionFactory,
			DatabaseSchemaDescription databaseSchemaDescription,
			XmlSchemaSet payloadSchemaSet, string metadataTableName,
			bool useSchemaAwareEvaluator = true)
			: base(databaseSchemaDescription, databaseConnectionFactory, payloadSchemaSet, useSchemaAwareEvaluator)
		{
			_metadataProvider = metadataProvider;
			_metadataTableName = metadataTableName;
		}

		public void UpdateMetadata(int metadataId, Action<Metadata> updateMetadata)
		{
			using (var transaction = DatabaseConnectionFactory.CreateTransactionScopedDatabaseExecuter(IsolationLevel.ReadCommitted))
			{
				// A missing Id raises MetadataNotFoundException before the caller's callback runs.
				var metadata = Guard.GetNotNull(_metadataProvider.GetMetadataById(metadataId), () => new MetadataNotFoundException(string.Format("Can't find metadata with Id {0}", metadataId)));
				updateMetadata(metadata);
				UpdateMetadata(metadata);
				// Without Complete the scope is disposed uncommitted, so an exception from the
				// callback or the update leaves the work uncommitted.
				transaction.Complete();
			}
		}

		public void UpdateMetadata(Metadata metadata)
		{
			// The affected row count is ignored, so no error is raised here when no row matches
			// the Id.
			PerformOperation(GetUpdateQueryText, () => metadata, Actions.DoNothing);
		}

		private string GetUpdateQueryText(ParameterValue[] updatedFields)
		{
			return "UPDATE [dbo].[" + _metadataTableName + "] SET RawXml = @p_RawXml, " +
				updatedFields.Select(field => field.FieldName + " = " + field.ParameterName).JoinToString(",") +
				" WHERE MetadataId = @p_Id";
		}
	}
}
