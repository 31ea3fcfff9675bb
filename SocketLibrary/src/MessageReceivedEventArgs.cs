using System;

namespace SocketLibrary
{
    /// <summary>
    /// The MessageReceivedEventArgs class.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the MessageReceivedEventArgs class.
        /// </summary>
        /// <param name="message">The message.</param>
        public MessageReceivedEventArgs(string message)
        {
            // Holds the payload as decoded to text by the library. It is passed on without
            // trimming or splitting.
            Message = message;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <returns>The message.</returns>
        public string Message { get; private set; }
    }
}
