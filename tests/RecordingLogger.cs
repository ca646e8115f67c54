/*
 * A logger that records every metadata inserter event, in call order, in a public list so tests
 * can assert which events were raised. Plain information messages are discarded.
 */
using System.Collections.Generic;
using Enterprise.Backup.MetadataStore.Internal.AsynchronousMetadataInserter;
using Enterprise.Common.Logging;

namespace Enterprise.Backup.MetadataStore.Tests
{
    internal sealed class RecordingLogger : IComponentLogger<MetadataInserterEvents>
    {
        public readonly List<MetadataInserterEvents> Events = new List<MetadataInserterEvents>();

        public void Write(MetadataInserterEvents componentEvent)
        {
            Events.Add(componentEvent);
        }

        public void WriteInformation(string message)
        {
        }
    }
}
