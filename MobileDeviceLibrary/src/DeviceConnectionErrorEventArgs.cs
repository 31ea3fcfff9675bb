using System;
namespace MobileDeviceLibrary
{
    /// <summary>
    /// Event arguments to be used by DeviceConnectionError event handlers.
    /// </summary>
    public class DeviceConnectionErrorEventArgs : EventArgs
    {
        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MobileDeviceLibrary.DeviceConnectionErrorEventArgs"/> class.
        /// </summary>
        /// <param name="message">The device connection error message.</param>
        public DeviceConnectionErrorEventArgs(string message)
        {
            // Holds a native error code name, an exception message, or "Already connected." when a
            // connection is already open.
            Message = message;
        }

        // Public members

        /// <summary>
        /// Gets the device connection error message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; private set; }
    }
}
