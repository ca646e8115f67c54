using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Marks a class whose members may hold null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NullIsOkForMembersAttribute : Attribute
    {
    }
}
