using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Runs actions with their non-critical exceptions handed to a handler.
    /// </summary>
    public static class ExceptionHandling
    {
        /// <summary>
        /// Out of memory, stack overflow and access violation are critical and pass through
        /// unhandled; any other exception goes to the handler.
        /// </summary>
        public static void CriticalExceptionSafeHandle(Action action, Action<Exception> handleException)
        {
            try
            {
                action();
            }
            catch (Exception exception) when (!(exception is OutOfMemoryException
                || exception is StackOverflowException || exception is AccessViolationException))
            {
                handleException(exception);
            }
        }
    }
}
