using System;
using System.Globalization;
using System.Text;
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;
using System.Xml;
using System.Xml.Schema;

namespace Enterprise.Backup.MetadataStore.Internal.Helpers
{
	/// <summary>
	/// Converts each XPath match to the .NET type its XSD datatype maps to, after validating the
	/// whole document on load.
	/// </summary>
	class SchemaTypeAwareXpathEvaluator : IXpathEvaluator
	{
		private readonly XmlDocument _xmlDocument;

		public SchemaTypeAwareXpathEvaluator(string xml, XmlSchemaSet payloadSchemaSet)
		{
			// Resolver is null so loading never fetches external DTDs or entities; the schema set
			// attached here is what Validate checks against.
			_xmlDocument = new XmlDocument
			               {
			               	XmlResolver = null,
			               	Schemas = payloadSchemaSet,
			               };

			_xmlDocument.LoadXml(xml);

			var metadataErrors = new StringBuilder();
			// Validation errors are collected rather than thrown, so every message can go into a
			// single exception.
			_xmlDocument.Validate((s, args) => metadataErrors.AppendLine(args.Message));

			if (_xmlDocument.SchemaInfo.Validity == XmlSchemaValidity.Invalid)
			{
				throw new ApplicationException("XML document doesn't match to the xml schema. Errors: " + metadataErrors);
			}
		}

		public object EvaluateXpath(IndexedField field)
		{
			var foundNode = _xmlDocument.SelectSingleNode(field.XPathSelectQuery);
			if (foundNode == null)
			{
				return null;
			}

			var xsdType = foundNode.SchemaInfo.SchemaType;

			// Nodes with no simple XSD datatype, such as complex or unvalidated elements, yield
			// null instead of a guessed value.
			if (xsdType == null || xsdType.Datatype == null)
			{
				return null;
			}

			// Attributes carry their text in Value; for elements InnerText joins all descendant
			// text.
			var inputStringValue = (foundNode is XmlAttribute) ? foundNode.Value : foundNode.InnerText;
			var dotNetType = xsdType.Datatype.ValueType;

			// DateTime is parsed here rather than by the XSD datatype, which leaves a value with no time
			// zone to be read as local time. Such a value is taken as universal time, because we don't
			// need to store time zone information
			return dotNetType == typeof(DateTime)
				? DateTime.Parse(inputStringValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToUniversalTime() 
				: xsdType.Datatype.ParseValue(inputStringValue, null, null);
		}
	}
}
