using System;
namespace MobileDeviceLibrary
{
    /// <summary>
    /// Event arguments to be used by MessageSendError event handlers.
    /// </summary>
    public class MessageSendErrorEventArgs : EventArgs
    {
        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MobileDeviceLibrary.MessageSendErrorEventArgs"/> class.
        /// </summary>
        /// <param name="message">The send error messages.</param>
        public MessageSendErrorEventArgs(string message)
        {
            // Text is formatted as "Could not send: " followed by the native error code name or
            // the exception message.
            Message = message;
        }

        // Public members

        /// <summary>
        /// Gets the send error messages.
        /// </summary>
        /// <value>The messages.</value>
        public string Message { get; private set; }
    }
}
