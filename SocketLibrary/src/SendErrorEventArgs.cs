using System;

namespace SocketLibrary
{
    /// <summary>
    /// The SendErrorEventArgs class.
    /// </summary>
    public class SendErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the SendErrorEventArgs class.
        /// </summary>
        /// <param name="message">The error message.</param>
        public SendErrorEventArgs(string message)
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
