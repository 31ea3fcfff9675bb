using System;

namespace SocketLibrary
{
    /// <summary>
    /// The FileReceivedEventArgs class.
    /// </summary>
    public class FileReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the FileReceivedEventArgs class.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="length">The file length.</param>
        public FileReceivedEventArgs(string fileName, int length)
        {
            // FileName is the local path written to disk. Length is the byte count actually
            // appended, which is the requested length.
            FileName = fileName;
            Length = length;
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        /// <returns>The file name.</returns>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets the file length.
        /// </summary>
        /// <returns>The file length.</returns>
        public int Length { get; private set; }
    }
}
