using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Thrown when data breaks a rule that must always hold.
    /// </summary>
    public class InvariantViolationException : Exception
    {
        public InvariantViolationException(string message)
            : base(message)
        {
        }
    }
}
