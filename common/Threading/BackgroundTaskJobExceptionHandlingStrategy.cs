using System;
using System.Diagnostics;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// Writes a background job's exception to the trace and swallows it.
    /// </summary>
    public sealed class BackgroundTaskJobExceptionHandlingStrategy
    {
        public void HandleException(Exception exception)
        {
            Trace.TraceError("Background job failed: " + exception.ConvertToString());
        }
    }
}
