using System;

namespace SocketLibrary
{
    /// <summary>
    /// The ClientClosedEventArgs class.
    /// </summary>
    public class ClientClosedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ClientClosedEventArgs class.
        /// </summary>
        /// <param name="remoteEndPoint">The client remote endpoint.</param>
        public ClientClosedEventArgs(string remoteEndPoint)
        {
            // The value is stored exactly as passed, with no check, so a null or empty endpoint
            // reaches subscribers unchanged.
            RemoteEndPoint = remoteEndPoint;
        }

        /// <summary>
        /// Gets the client remote endpoint.
        /// </summary>
        /// <returns>The client remote endpoint.</returns>
        public string RemoteEndPoint { get; private set; }
    }
}
