using System;
namespace MobileDeviceLibrary
{
    /// <summary>
    /// Event arguments to be used by FileChunkReceived event handlers.
    /// <seealso cref="MobileDeviceLibrary.FileReceivedEventArgs"/> 
    /// </summary>
    public class FileChunkReceivedEventArgs : EventArgs
    {
        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MobileDeviceLibrary.FileChunkReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="receivedLength">Length of the received chunk in bytes.</param>
        /// <param name="totalReceivedLength">Total received length in bytes.</param>
        /// <param name="totalLength">Length in bytes of the files being received.</param>
        public FileChunkReceivedEventArgs(uint receivedLength, uint totalReceivedLength, uint totalLength)
        {
            // Example for a 2500-byte request received in 1024-byte chunks: the second chunk gives
            // 1024, 2048 and 2500.
            ReceivedLength = receivedLength;
            TotalReceivedLength = totalReceivedLength;
            // TotalLength is the expected length passed by the caller, not a measured one.
            // TotalReceivedLength stops at it: a 2000-byte request ends at 2000.
            TotalLength = totalLength;
        }

        // Public members

        /// <summary>
        /// Gets the received length in bytes of the received chunk.
        /// </summary>
        /// <value>The received length in bytes.</value>
        public uint ReceivedLength { get; private set; }

        /// <summary>
        /// Gets the total received length in bytes of the files being received.
        /// </summary>
        /// <value>The total received length in bytes.</value>
        public uint TotalReceivedLength { get; private set; }

        /// <summary>
        /// Gets the length in bytes of the files being received.
        /// </summary>
        /// <value>The length in bytes.</value>
        public uint TotalLength { get; private set; }
    }
}
