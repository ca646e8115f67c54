using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Thrown when an enum value has no handling, naming the type and the value.
    /// </summary>
    public class InvalidEnumValueException : Exception
    {
        public InvalidEnumValueException(Enum value)
            : base(string.Format("Invalid {0} value: {1}", value.GetType().Name, value))
        {
        }
    }
}
