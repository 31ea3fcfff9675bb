using System;
namespace MobileDeviceLibrary
{
    /// <summary>
    /// Event arguments to be used by ReceiveFileCompleted event handlers.
    /// </summary>
    public class FileReceivedEventArgs : EventArgs
    {
        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MobileDeviceLibrary.FileReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="length">Length in bytes of the received file.</param>
        public FileReceivedEventArgs(uint length)
        {
            // Holds the bytes actually received, which is the requested length, because the last
            // receive asks only for what remains.
            Length = length;
        }

        // Public members

        /// <summary>
        /// Gets the length in bytes of the received file.
        /// </summary>
        /// <value>The length in bytes.</value>
        public uint Length { get; private set; }
    }
}
