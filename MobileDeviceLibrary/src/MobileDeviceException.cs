/*
 * Exception the facade throws for its own instance and connection errors, and, through
 * FromException, for other failures it wraps.
 */
using System;
namespace MobileDeviceLibrary
{
    public class MobileDeviceException : Exception
    {
        // Constructor
        public MobileDeviceException() : base() { }

        public MobileDeviceException(string message) : base(message) { }

        public MobileDeviceException(string message, Exception innerException) : base(message, innerException) { }

        // Public members
        public static MobileDeviceException FromException(Exception e)
        {
            // Keeps the wrapped exception's message and passes that exception as the inner one, so
            // its type and stack trace stay reachable.
            return new MobileDeviceException(e.Message, e);
        }
    }
}
