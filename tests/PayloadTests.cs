/*
 * Checks the payload validator and the two XPath evaluators against the payload schema from the
 * example's BackupSchemaDefinitions. Each test uses one sample Backup document, or a variant made
 * by string replacement. Each test builds and compiles its own schema set. The indexed fields are
 * looked up by name in the database schema definition, so the XPath queries come from the same
 * definitions the store uses.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;
using Enterprise.Backup.MetadataStore.Example;
using Enterprise.Backup.MetadataStore.Internal.Helpers;
using Enterprise.Backup.MetadataStore.Internal.MetadataValidation;
using Xunit;

namespace Enterprise.Backup.MetadataStore.Tests
{
    /// <summary>
    /// The payload check and the two XPath evaluators, over the example's schemas.
    /// </summary>
    public sealed class PayloadTests
    {
        /// <summary>
        /// The text "777" occurs only in Size, and "+02:00" only in Created. Replacing them yields
        /// a payload with a non-numeric size and one with a date that has no offset.
        /// </summary>
        private const string Payload = "<Backup><Name>nightly</Name><Size>777</Size>"
            + "<Created>2026-12-01T12:00:00+02:00</Created><ObjectGuid>3f2504e0-4f89-11d3-9a0c-0305e82c3301</ObjectGuid></Backup>";

        /// <summary>
        /// Shared by all tests. It supplies both the payload schema text and the indexed fields.
        /// </summary>
        private static readonly BackupSchemaDefinitions Definitions = new BackupSchemaDefinitions(new DotNetXmlSerializerProvider());

        [Fact]
        public void Validator_accepts_a_valid_payload_and_reports_schema_errors_and_dates_without_time_zone()
        {
            var validator = new MetadataValidator(CreatePayloadSchemaSet());

            Assert.Empty(validator.ValidateMetadata(new Metadata { Xml = Payload }));
            // A non-numeric Size must give exactly one message.
            Assert.Single(validator.ValidateMetadata(new Metadata { Xml = Payload.Replace("777", "big") }));
            // With the offset removed, there must be exactly one message, and it must mention the
            // unspecified time zone.
            Assert.Contains("unspecified time zone", validator.ValidateMetadata(new Metadata { Xml = Payload.Replace("+02:00", "") }).Single());
        }

        [Fact]
        public void Schema_aware_evaluator_types_values_by_the_schema_and_gives_dates_in_utc()
        {
            var evaluator = new SchemaTypeAwareXpathEvaluator(Payload, CreatePayloadSchemaSet());

            // The expected value is a long, so the evaluator must return Int64 for Size; a boxed
            // int would not be equal.
            Assert.Equal(777L, evaluator.EvaluateXpath(Field("Size")));
            // 12:00 at +02:00 becomes 10:00 UTC.
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), evaluator.EvaluateXpath(Field("Created")));
            // DateTime equality compares ticks only and ignores Kind, so Kind needs its own check.
            Assert.Equal(DateTimeKind.Utc, ((DateTime) evaluator.EvaluateXpath(Field("Created"))).Kind);
            // A query that matches no node gives null rather than throwing.
            Assert.Null(evaluator.EvaluateXpath(new IndexedField { XPathSelectQuery = "/Backup/Missing" }));
            // Validation happens in the constructor, so an invalid payload fails before any query
            // is run.
            Assert.Throws<ApplicationException>(() => new SchemaTypeAwareXpathEvaluator(Payload.Replace("777", "big"), CreatePayloadSchemaSet()));
        }

        [Fact]
        public void Schema_aware_evaluator_reads_decimals_and_booleans_in_their_schema_form_whatever_the_culture()
        {
            var schemaSet = new XmlSchemaSet();
            schemaSet.Add(XmlSchema.Read(new StringReader("<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='R'>"
                + "<xs:complexType><xs:sequence><xs:element name='D' type='xs:decimal'/><xs:element name='B' type='xs:boolean'/>"
                + "</xs:sequence></xs:complexType></xs:element></xs:schema>"), null));
            // InvariantCulture is read-only, so it is cloned before its separators are changed.
            // With "," as the decimal separator and "." as the group separator, a
            // culture-sensitive parse of "1.5" would not give 1.5.
            var commaCulture = (CultureInfo) CultureInfo.InvariantCulture.Clone();
            commaCulture.NumberFormat.NumberDecimalSeparator = ",";
            commaCulture.NumberFormat.NumberGroupSeparator = ".";
            var previousCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = commaCulture;
            try
            {
                // "1" is a valid lexical form of xs:boolean and must become true.
                var evaluator = new SchemaTypeAwareXpathEvaluator("<R><D>1.5</D><B>1</B></R>", schemaSet);

                Assert.Equal(1.5m, evaluator.EvaluateXpath(new IndexedField { XPathSelectQuery = "/R/D" }));
                Assert.Equal(true, evaluator.EvaluateXpath(new IndexedField { XPathSelectQuery = "/R/B" }));
            }
            finally
            {
                // Restores the culture so that later code on this thread is not affected.
                CultureInfo.CurrentCulture = previousCulture;
            }
        }

        [Fact]
        public void Typed_evaluator_gives_strings_but_for_datetime_fields_in_utc()
        {
            var evaluator = new TypedXpathEvaluator(Payload);

            // Values that are not datetimes come back as their element text, even when they look
            // numeric.
            Assert.Equal("777", evaluator.EvaluateXpath(Field("Size")));
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), evaluator.EvaluateXpath(Field("Created")));
            // When there is no offset, the time is taken as UTC. 12:00 stays 12:00 UTC instead of
            // being shifted.
            Assert.Equal(new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc),
                new TypedXpathEvaluator(Payload.Replace("+02:00", "")).EvaluateXpath(Field("Created")));
            Assert.Null(evaluator.EvaluateXpath(new IndexedField { XPathSelectQuery = "/Backup/Missing" }));
        }

        private static IndexedField Field(string name)
        {
            // Single throws if no field, or more than one field, has the name.
            return Definitions.DatabaseSchemaDefinition.IndexedFields.Single(field => field.Name == name);
        }

        private static XmlSchemaSet CreatePayloadSchemaSet()
        {
            var schemaSet = new XmlSchemaSet();
            schemaSet.Add(XmlSchema.Read(new StringReader(Definitions.PayloadSchemaDefinition), null));
            // The set is compiled before it is handed to the validator or evaluator.
            schemaSet.Compile();
            return schemaSet;
        }
    }
}
