using System;

namespace SocketLibrary
{
    /// <summary>
    /// The ConnectErrorEventArgs class.
    /// </summary>
    public class ConnectErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ConnectErrorEventArgs class.
        /// </summary>
        /// <param name="message">The error message.</param>
        public ConnectErrorEventArgs(string message)
        {
            // Stored as passed, without a null check, so subscribers must accept a null or empty
            // message.
            Message = message;
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <returns>The error message.</returns>
        public string Message { get; private set; }
    }
}
