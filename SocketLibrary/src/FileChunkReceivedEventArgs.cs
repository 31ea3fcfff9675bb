using System;

namespace SocketLibrary
{
    /// <summary>
    /// The FileChunkReceivedEventArgs class.
    /// </summary>
    public class FileChunkReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the FileChunkReceivedEventArgs class.
        /// </summary>
        /// <param name="receivedLength">The chunk received length.</param>
        /// <param name="totalReceivedLength">The total already received length.</param>
        /// <param name="totalLength">The file total length.</param>
        public FileChunkReceivedEventArgs(int receivedLength, int totalReceivedLength, int totalLength)
        {
            // ReceivedLength is this chunk alone. TotalReceivedLength already includes it. For a
            // 1000-byte file received as 600 then 500 bytes, the values are (600, 600, 1000) then
            // (400, 1000, 1000).
            ReceivedLength = receivedLength;
            TotalReceivedLength = totalReceivedLength;
            TotalLength = totalLength;
        }

        /// <summary>
        /// Gets the received length.
        /// </summary>
        /// <returns>The received length.</returns>
        public int ReceivedLength { get; private set; }

        /// <summary>
        /// Gets the already received length.
        /// </summary>
        /// <returns>The already received length.</returns>
        public int TotalReceivedLength { get; private set; }

        /// <summary>
        /// Gets the file total length.
        /// </summary>
        /// <returns>The file total length.</returns>
        public int TotalLength { get; private set; }
    }
}
