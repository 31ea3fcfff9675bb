using System;

namespace SocketLibrary
{
    /// <summary>
    /// Interface for the ISocketFacade.
    /// </summary>
    public interface ISocketFacade : IDisposable
    {
    #region Events

        /// <summary>
        /// Event disconnected client.
        /// </summary>
        event ClientClosedHandler ClientClosed;

        /// <summary>
        /// Event connected client.
        /// </summary>
        event ClientConnectedHandler ClientConnected;

        /// <summary>
        /// Event connection error.
        /// </summary>
        event ConnectErrorHandler ConnectError;

        /// <summary>
        /// Event file received.
        /// </summary>
        event FileReceivedHandler FileReceived;

        /// <summary>
        /// Event file chunk received.
        /// </summary>
        event FileChunkReceivedHandler FileChunkReceived;

        /// <summary>
        /// Event message received.
        /// </summary>
        event MessageReceivedHandler MessageReceived;

        /// <summary>
        /// Event receive socket error.
        /// </summary>
        event ReceiveErrorHandler ReceiveError;

        /// <summary>
        /// Event send socket error.
        /// </summary>
        event SendErrorHandler SendError;

    #endregion

    #region Public

        /// <summary>
        /// Receives the file.
        /// </summary>
        /// <param name="localFileName">The local file name.</param>
        /// <param name="fileLength">The file length.</param>
        void ReceiveFile(string localFileName, int fileLength);

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="message">The message.</param>
        void SendMessage(string message);

        /// <summary>
        /// Starts the server.
        /// </summary>
        void StartServer(int port);

        /// <summary>
        /// Stops the server.
        /// </summary>
        void StopServer();

    #endregion
    }
}
