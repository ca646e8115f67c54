/*
 * Checks a metadata object and returns a list of message strings.
 */
using System.Collections.Generic;

namespace Enterprise.Backup.MetadataStore.Internal.MetadataValidation
{
    internal interface IMetadataValidator
    {
        IList<string> ValidateMetadata(Metadata metadata);
    }
}
