using System;

namespace Enterprise.Common
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Disposes the object when it implements IDisposable; does nothing otherwise.
        /// </summary>
        public static void DisposeIfDisposable(this object value)
        {
            var disposable = value as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
