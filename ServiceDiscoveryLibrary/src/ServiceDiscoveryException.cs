/*
 * Exception used for discovery and registration failures, with the three usual constructors.
 */
using System;

namespace ServiceDiscoveryLibrary
{
    public class ServiceDiscoveryException : Exception
    {
        public ServiceDiscoveryException() : base() { }
        public ServiceDiscoveryException(string message) : base(message) { }
        public ServiceDiscoveryException(string message, Exception innerException)
            : base(message, innerException) { }
        /// <summary>
        /// Wraps any exception, reusing its message and keeping it as the inner exception.
        /// </summary>
        public static ServiceDiscoveryException FromException(Exception e)
        {
            return new ServiceDiscoveryException(e.Message, e);
        }
    }
}
