using System;

namespace Enterprise.Common.FileStorageRemoteInterfaces
{
    /// <summary>
    /// Thrown when no metadata record has the requested id.
    /// </summary>
    public class MetadataNotFoundException : Exception
    {
        public MetadataNotFoundException(string message)
            : base(message)
        {
        }
    }
}
