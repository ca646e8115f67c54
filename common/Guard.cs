using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Argument and result checks that throw when a condition does not hold.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Throws an ArgumentException with the message when the condition is false.
        /// </summary>
        public static void CheckTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// Returns the value, or throws the exception that the factory makes when it is null.
        /// </summary>
        public static T GetNotNull<T>([NullIsOk] T value, Func<Exception> createException) where T : class
        {
            if (value == null)
            {
                throw createException();
            }

            return value;
        }
    }
}
