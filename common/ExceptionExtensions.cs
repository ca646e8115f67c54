using System;

namespace Enterprise.Common
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The full text: type, message, inner exceptions and stack trace.
        /// </summary>
        public static string ConvertToString(this Exception exception)
        {
            return exception.ToString();
        }
    }
}
