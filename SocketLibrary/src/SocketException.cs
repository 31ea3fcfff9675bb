using System;
using System.Linq;

namespace SocketLibrary
{
    /// <summary>
    /// The socket exception class.
    /// </summary>
    public class SocketException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the SocketException class.
        /// </summary>
        public SocketException() : base() { }

        /// <summary>
        /// Initializes a new instance of the SocketException class with the specified error message.
        /// </summary>
        /// <param name="message">The message.</param>
        public SocketException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the SocketException class with the specified error message and the inner exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public SocketException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Creates an instance of the SocketException class from an exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <returns>An instance of the SocketException class.</returns>
        public static SocketException FromException(Exception e)
        {
            // Keeps the original message and sets e as InnerException, so the original type and
            // stack trace survive. This type shares its name with
            // System.Net.Sockets.SocketException, so files importing both namespaces must qualify
            // it.
            return new SocketException(e.Message, e);
        }
    }
}
