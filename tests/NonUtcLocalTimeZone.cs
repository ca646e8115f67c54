using System;
using System.Runtime.CompilerServices;

namespace Enterprise.Backup.MetadataStore.Tests
{
    /// <summary>
    /// Runs the tests with a local time zone other than UTC, so that a date read as local time shows.
    /// </summary>
    internal static class NonUtcLocalTimeZone
    {
        [ModuleInitializer]
        internal static void Set()
        {
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
        }
    }
}
