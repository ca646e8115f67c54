/*
 * Base for operations that write one metadata record together with values pulled out of its XML
 * into indexed columns. PerformOperation opens a database executer and obtains the metadata from a
 * callback. It evaluates each indexed field's XPath against that XML and asks the subclass
 * callback for SQL text built from those parameters. It runs that SQL with the field values plus
 * @p_RawXml and @p_Id, then hands the affected row count to a final step while the executer is
 * still open.
 */
using System;
using System.Linq;
using System.Xml.Schema;
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;
using Enterprise.Backup.MetadataStore.Internal.Helpers;
using Enterprise.Common;
using Enterprise.Common.DatabaseAccess;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode
{
	internal abstract class SqlServerMetadataOperator
	{
		private readonly XmlSchemaSet _payloadSchemaSet;
		private readonly bool _useSchemaAwareEvaluator;
		private readonly DatabaseSchemaDescription _databaseSchemaDescription;

		protected SqlServerMetadataOperator(
			DatabaseSchemaDescription databaseSchemaDescription,
			IDatabaseConnectionFactory databaseConnectionFactory,
			XmlSchemaSet payloadSchemaSet,
			bool useSchemaAwareEvaluator = true)
		{
			_databaseSchemaDescription = databaseSchemaDescription;
			DatabaseConnectionFactory = databaseConnectionFactory;
			_payloadSchemaSet = payloadSchemaSet;
			_useSchemaAwareEvaluator = useSchemaAwareEvaluator;
		}

		protected IDatabaseConnectionFactory DatabaseConnectionFactory { get; private set; }

		/// <summary>
		/// The metadata factory is called only after the executer exists, so it runs inside
		/// whatever scope the executer sets up; the post step gets the same executer so it can
		/// issue further statements on it.
		/// </summary>
		protected void PerformOperation(Func<ParameterValue[], string> getSqlRequest,
			Func<Metadata> createMetadataInTransactionScope, Action<IDatabaseExecuter, Metadata, int> postOperationStep)
		{
			using (var databaseExecuter = DatabaseConnectionFactory.CreateDatabaseExecuter())
			{
				var metadata = createMetadataInTransactionScope();
				
				// The schema-aware evaluator validates the XML against the payload schemas and
				// returns values typed by the XSD, while the other returns strings except for
				// datetime fields.
				IXpathEvaluator xpathEvaluator = _useSchemaAwareEvaluator ? 
					new SchemaTypeAwareXpathEvaluator(metadata.Xml, _payloadSchemaSet) :
					new TypedXpathEvaluator(metadata.Xml);

				var insertedParameterValues = GetIndexedFieldsValues(xpathEvaluator);

				// The SQL builder gets the same values that are later turned into parameters, so
				// every parameter name it writes has a matching value.
				var requestText = getSqlRequest(insertedParameterValues.ToArray());

				var affectedRecords = databaseExecuter.ExecuteNonQuery(requestText,
					insertedParameterValues.Select(insertingValue => new SqlParameterData(insertingValue.ParameterName, insertingValue.Value)).
						Concat(new[]
				       	{
				       		new SqlParameterData("@p_RawXml", metadata.Xml),
							new SqlParameterData("@p_Id", metadata.MetadataId)
				       	}).ToArray());

				// The count from ExecuteNonQuery is passed on unchanged; this base class does not
				// check it.
				postOperationStep(databaseExecuter, metadata, affectedRecords);
			}
		}

		[NullIsOkForMembers]
		protected sealed class ParameterValue
		{
			public string FieldName { get; set; }
			public string ParameterName { get; set; }
			public object Value { get; set; }
		}

		/// <summary>
		/// One ParameterValue per configured indexed field, in the schema description's order; a
		/// field whose XPath finds nothing gets a null Value.
		/// </summary>
		protected ParameterValue[] GetIndexedFieldsValues(IXpathEvaluator xpathEvaluator)
		{
			return _databaseSchemaDescription.IndexedFields
				.Select(field => new ParameterValue
				                 	{
				                 		FieldName = field.Name,
				                 		ParameterName = "@p_" + field.Name,
				                 		Value = ExtractFieldValue(field, xpathEvaluator)
				                 	}).ToArray();
		}

		private static object ExtractFieldValue(IndexedField field, IXpathEvaluator xpathEvaluator)
		{
			var value = xpathEvaluator.EvaluateXpath(field);
			if (value is string)
			{
				// Strings are cut to MaxLength characters only when MaxLength is positive; zero or
				// less keeps the whole string. For example, MaxLength 5 turns "backupset" into
				// "backu".
				if (field.MaxLength > 0)
				{
					var stringValue = value.ToString();
					return (stringValue.Length > field.MaxLength) ? stringValue.Substring(0, field.MaxLength) : stringValue;
				}
			}
			if (value is DateTime)
			{
				// We need explicit type conversion to UTC time, because DataReader will use
				// local time zone during DB value extraction
				return ((DateTime) value).ToUniversalTime();
			}
			// Other values, including null, pass through unchanged.
			return value;
		}
	}
}
