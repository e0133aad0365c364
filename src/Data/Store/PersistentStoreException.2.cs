using System;

namespace Dalvinia.Data.Store
{
    /// <summary>
    /// Base of the store's error types, so one handler can catch every store failure.
    /// </summary>
    public class PersistentStoreException : Exception
    {
        public PersistentStoreException()
        {
        }

        public PersistentStoreException(string message) : base(message)
        {
        }

        public PersistentStoreException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
