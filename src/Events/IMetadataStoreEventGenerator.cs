using System;

namespace Enterprise.Backup.MetadataStore.Events
{
    /// <summary>
    /// Gets every error seen by the store, including those that are retried.
    /// </summary>
    public interface IMetadataStoreEventGenerator
    {
        /// <summary>
        /// Called if a service's exception is happened.
        /// </summary>
        void OnExceptionHappened(Exception exception);
    }
}
