/*
 * Reads indexed field values from metadata XML without a schema. The first node matched by the
 * field's XPath yields its attribute value or inner text, and only fields declared as datetime are
 * converted.
 */
using System;
using System.Globalization;
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;
using System.Xml;

namespace Enterprise.Backup.MetadataStore.Internal.Helpers
{
	class TypedXpathEvaluator : IXpathEvaluator
	{
		private readonly XmlDocument _xmlDocument;

		public TypedXpathEvaluator(string xml)
		{
			// A null resolver keeps the document from fetching external resources while it is
			// parsed.
			_xmlDocument = new XmlDocument { XmlResolver = null };
			_xmlDocument.LoadXml(xml);
		}

		public object EvaluateXpath(IndexedField field)
		{
			var foundNode = _xmlDocument.SelectSingleNode(field.XPathSelectQuery);
			if (foundNode == null)
			{
				return null;
			}
			var inputStringValue = (foundNode is XmlAttribute) ? foundNode.Value : foundNode.InnerText;

			// Text with no zone is taken as UTC, so 10:00 stays 10:00 UTC, while text with an
			// offset is converted to UTC. The comparison is case-sensitive, so a type written as
			// DateTime is returned as a string.
			if (field.DatabaseFieldType == "datetime")
			{
				return DateTime.Parse(inputStringValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToUniversalTime();
			}
			else
			{
				return inputStringValue;
			}
		}
	}
}
