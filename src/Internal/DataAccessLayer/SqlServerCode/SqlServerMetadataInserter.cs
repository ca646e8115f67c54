/*
 * Inserts one metadata row into the named table through the base class's PerformOperation. It
 * supplies the INSERT text builder, a delegate that creates and validates the Metadata, and a
 * callback that reads the new identity and reports the inserted item. A unique-constraint
 * violation becomes a false result when the caller says it expects one.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Schema;
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;
using Enterprise.Backup.MetadataStore.Internal.Helpers;
using Enterprise.Backup.MetadataStore.Internal.MetadataValidation;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.DatabaseAccess;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode
{
	internal sealed class SqlServerMetadataInserter : SqlServerMetadataOperator, IMetadataInserter
	{
		private readonly IMetadataValidator _metadataValidator;
		private readonly String _metadataTableName;

		public SqlServerMetadataInserter( IDatabaseConnectionFactory databaseConnectionFactory,
		                                  DatabaseSchemaDescription databaseSchemaDescription, XmlSchemaSet payloadSchemaSet, IMetadataValidator metadataValidator,
		                                  string metadataTableName, bool useSchemaAwareEvaluator )
			: base( databaseSchemaDescription, databaseConnectionFactory, payloadSchemaSet, useSchemaAwareEvaluator )
		{
			_metadataTableName = metadataTableName;
			_metadataValidator = metadataValidator;
		}

		public bool TryInsertMetadata( Func<Metadata> createMetadataInTransactionScope,
		                               Action<Metadata> onMetadataInserted, bool isUniqueConstraintViolationExpected )
		{
			try
			{
				// Validation runs inside the creation delegate, so a Metadata that fails it is
				// never returned to PerformOperation. The InvariantViolationException is not a
				// SqlException, so it passes through the catch below.
				PerformOperation( GenerateInsertQueryText,
				                  () =>
				                  	{
				                  		var metadata = createMetadataInTransactionScope();
				                  		ValidateMetadata( metadata );
				                  		return metadata;
				                  	}, ( databaseExecuter, metadata, executionResult ) =>
				                  	   	{
				                  	   		// The identity is read and the callback run only when
				                  	   		// the statement reported affected rows; true is
				                  	   		// returned even when it did not.
				                  	   		if( executionResult > 0 )
				                  	   		{
				                  	   			metadata.MetadataId = databaseExecuter.ExecuteScalar<int>( "SELECT @@IDENTITY" );
				                  	   			onMetadataInserted( metadata );
				                  	   		}
				                  	   	} );
				return true;
			}
			catch( SqlException exception )
			{
				// Other SQL errors, and violations the caller did not expect, are rethrown with
				// their stack intact.
				if( exception.IsUniqueElementException() && isUniqueConstraintViolationExpected )
					return false;
				
				throw;
			}
		}

		private string GenerateInsertQueryText( ParameterValue[] insertingValues )
		{
			// RawXml is always the first column, with @p_RawXml as its value. Field and parameter
			// names come from the same array in the same order, so columns and values stay
			// aligned. Example: (Size, @a) and (Name, @b) give "(RawXml, Size,Name)
			// VALUES(@p_RawXml, @a,@b)".
			return "INSERT INTO [dbo].[" + _metadataTableName + "] (RawXml, " +
			       insertingValues.Select( insertingValue => insertingValue.FieldName ).JoinToString( "," ) +
			       ") VALUES(@p_RawXml, " +
			       insertingValues.Select( insertingValue => insertingValue.ParameterName ).JoinToString( "," ) + ")";
		}

		private void ValidateMetadata( Metadata metadata )
		{
			var validationErrors = _metadataValidator.ValidateMetadata( metadata );
			// All errors are reported together, followed by the payload XML.
			if( validationErrors.Count > 0 )
				throw new InvariantViolationException(
					"Invalid metadata payload. Errors: "
					+ Environment.NewLine + validationErrors.JoinToString( Environment.NewLine )
					+ Environment.NewLine + " Payload: " + Environment.NewLine + metadata.Xml + Environment.NewLine );
		}
	}
}
