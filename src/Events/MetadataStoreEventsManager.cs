/*
 * Relays exceptions to whoever subscribes to a single event.
 */
using System;
using Enterprise.Common;

namespace Enterprise.Backup.MetadataStore.Events
{
    public class MetadataStoreEventsManager : IMetadataStoreEventGenerator
    {
        /// <summary>
        /// Starting with a do-nothing handler means raising the event with no subscribers never
        /// meets a null delegate.
        /// </summary>
        public event Action<Exception> ExceptionHappened = Actions.DoNothing;

        public void OnExceptionHappened(Exception exception)
        {
            ExceptionHappened(exception);
        }
    }
}
