using System;

namespace SocketLibrary
{
    /// <summary>
    /// The ReceiveErrorEventArgs class.
    /// </summary>
    public class ReceiveErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ReceiveErrorEventArgs class.
        /// </summary>
        /// <param name="message">The error message.</param>
        public ReceiveErrorEventArgs(string message)
        {
            // Holds either the caught exception's message or the fixed not-started text, never the
            // exception itself.
            Message = message;
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <returns>The error message.</returns>
        public string Message { get; private set; }
    }
}
