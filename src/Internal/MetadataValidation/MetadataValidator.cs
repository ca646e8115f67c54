/*
 * Checks a metadata XML payload against a configured schema set and returns each problem found as
 * text; an empty list means the payload passed. The document is loaded with the schema set
 * attached and validated as a whole. It is then walked node by node to reject date-time values
 * that lack a time zone. The walk reads the type information that the first pass attaches to
 * nodes, so the two passes must run in this order.
 */
using System.Collections.Generic;
using Enterprise.Common;
using System.Xml;
using System.Xml.Schema;

namespace Enterprise.Backup.MetadataStore.Internal.MetadataValidation
{
    internal sealed class MetadataValidator : IMetadataValidator
    {
        private readonly XmlSchemaSet _payloadSchemaSet;

        public MetadataValidator(XmlSchemaSet payloadSchemaSet)
        {
            _payloadSchemaSet = payloadSchemaSet;
        }

        public IList<string> ValidateMetadata(Metadata metadata)
        {
            var errors = new List<string>();
            // Setting XmlResolver to null keeps the load from fetching external resources, and
            // Schemas is what Validate checks against.
            var doc = new XmlDocument {XmlResolver = null, Schemas = _payloadSchemaSet};
            // Malformed XML throws here instead of being added to the list.
            doc.LoadXml(metadata.Xml);

            ValidateBySchema(doc, errors);
            ValidateDateTimeFields(doc, errors);

            return errors;
        }

        private static void ValidateBySchema(XmlDocument xmlDocument, List<string> errors)
        {
            var validationErrors = new List<string>();
            // The handler collects messages, so Validate does not throw on the first error.
            xmlDocument.Validate((s, args) => validationErrors.Add(args.Message));

            // Collected messages are passed on only when the document as a whole is judged
            // invalid.
            if (xmlDocument.SchemaInfo.Validity == XmlSchemaValidity.Invalid)
            {
                errors.AddRange(validationErrors);
            }
        }

        private static void ValidateDateTimeFields([NullIsOk] XmlNode node, ICollection<string> errors)
        {
            if (node == null)
            {
                return;
            }

            // Only nodes whose schema type maps to DateTime are checked; a node without schema
            // type information is passed over.
            if (node.SchemaInfo.SchemaType != null && node.SchemaInfo.SchemaType.Datatype != null
                && node.SchemaInfo.SchemaType.Datatype.ValueType == typeof (System.DateTime))
            {
                var strValue = node is XmlAttribute ? node.Value : node.InnerText;

                System.DateTime parsedValue;
                // RoundtripKind keeps the zone information: a trailing Z yields Utc, an offset
                // yields Local, and a value with neither yields Unspecified, which is rejected
                // below.
                if (System.DateTime.TryParse(strValue, System.Globalization.CultureInfo.InvariantCulture,
                                             System.Globalization.DateTimeStyles.RoundtripKind, out parsedValue))
                {
                    //Currently payload validator expects DateTime in specific format: ends with "Z" or has Timezone offset
                    //Other formats are prohibited
                    if (parsedValue.Kind == System.DateTimeKind.Unspecified)
                    {
                        errors.Add("Payload contains datetime values with unspecified time zone. Value: " + parsedValue);
                    }
                }
                else
                {
                    // Text that cannot be parsed as a date-time at all is reported with its raw
                    // value.
                    errors.Add("Invalid DateTime format. Value: " + strValue);
                }
            }

            // Recurses depth first through the child nodes, so nested elements are checked too; a
            // null node ends that branch.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                ValidateDateTimeFields(childNode, errors);
            }
        }
    }
}
