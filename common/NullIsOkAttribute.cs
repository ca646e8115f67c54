using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Marks a parameter that may be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NullIsOkAttribute : Attribute
    {
    }
}
