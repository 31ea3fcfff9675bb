using System;
namespace MobileDeviceLibrary
{
    /// <summary>
    /// Event arguments to be used by MessageReceivedError event handlers.
    /// </summary>
    public class MessageReceiveErrorEventArgs : EventArgs
    {
        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MobileDeviceLibrary.MessageReceiveErrorEventArgs"/> class.
        /// </summary>
        /// <param name="message">The receive error messages.</param>
        public MessageReceiveErrorEventArgs(string message)
        {
            // Text is formatted as "Could not receive: " followed by the native error code name or
            // the exception message.
            Message = message;
        }

        // Public members

        /// <summary>
        /// Gets the receive error messages.
        /// </summary>
        /// <value>The messages.</value>
        public string Message { get; private set; }
    }
}
