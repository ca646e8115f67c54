/*
 * Writes both component events and plain messages to standard output with a "[log] " prefix; an
 * event is printed through its ToString.
 */
using System;
using Enterprise.Common.Logging;

namespace Enterprise.Backup.MetadataStore.Example
{
    /// <summary>
    /// Writes a component's log to the console.
    /// </summary>
    public sealed class ConsoleComponentLogger<TEvent> : IComponentLogger<TEvent>
    {
        public void Write(TEvent componentEvent)
        {
            Console.WriteLine("[log] " + componentEvent);
        }

        public void WriteInformation(string message)
        {
            Console.WriteLine("[log] " + message);
        }
    }
}
