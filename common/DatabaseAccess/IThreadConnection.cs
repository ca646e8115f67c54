using System;

namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// A connection bound to the current thread until it is disposed.
    /// </summary>
    public interface IThreadConnection : IDisposable
    {
    }
}
