/*
 * Contract for evaluating an indexed field's XPath to an untyped value.
 */
using Enterprise.Backup.MetadataStore.Configuration.XmlDataObjects.DatabaseSchema;

namespace Enterprise.Backup.MetadataStore.Internal.Helpers
{
    internal interface IXpathEvaluator
    {
        object EvaluateXpath(IndexedField field);
    }
}
