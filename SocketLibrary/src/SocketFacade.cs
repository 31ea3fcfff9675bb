using SimpleTCP;
using System;
using System.IO;
using System.Text;

namespace SocketLibrary
{
    /// <summary>
    /// Represents the SocketFacade class.
    /// </summary>
    public class SocketFacade : ISocketFacade, IDisposable
    {
        /// <summary>
        /// Constant representing the server not started error.
        /// </summary>
        private const string ErrorServerNotStarted = "The server is not started.";

        /// <summary>
        /// Constant representing the server started error.
        /// </summary>
        private const string ErrorServerStarted = "The server is already started.";

        /// <summary>
        /// The TCP server.
        /// </summary>
        private SimpleTcpServer socketServer;

        /// <summary>
        /// The server listener port.
        /// </summary>
        private int port;

        /// <summary>
        /// The real received file local name.
        /// </summary>
        private string receiveLocalFileName;

        /// <summary>
        /// The file length already received.
        /// </summary>
        private int receiveFileLengthReceived;

        /// <summary>
        /// The file length to receive in its entirety.
        /// </summary>
        private int receiveFileLengthTotal;

        #region Events

        /// <summary>
        /// Event disconnected client.
        /// </summary>
        public event ClientClosedHandler ClientClosed = delegate { };

        /// <summary>
        /// Event connected client.
        /// </summary>
        public event ClientConnectedHandler ClientConnected = delegate { };

        /// <summary>
        /// Event connection error.
        /// </summary>
        public event ConnectErrorHandler ConnectError = delegate { };

        /// <summary>
        /// Event file received.
        /// </summary>
        public event FileReceivedHandler FileReceived = delegate { };

        /// <summary>
        /// Event file chunk received.
        /// </summary>
        public event FileChunkReceivedHandler FileChunkReceived = delegate { };

        /// <summary>
        /// Event message received.
        /// </summary>
        public event MessageReceivedHandler MessageReceived = delegate { };

        /// <summary>
        /// Event receive socket error.
        /// </summary>
        public event ReceiveErrorHandler ReceiveError = delegate { };

        /// <summary>
        /// Event send socket error.
        /// </summary>
        public event SendErrorHandler SendError = delegate { };

        #endregion

        #region Destructor and finalizer

        /// <summary>
        /// Destructor.
        /// </summary>
        ~SocketFacade()
        {
            // Runs only when Dispose was not called, because Dispose suppresses finalization.
            Dispose(false);
        }

        #endregion

        #region Public

        /// <summary>
        /// Disposes the current instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already stopped the server, so the finalizer must not run again.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Receives the file.
        /// </summary>
        /// <param name="localFileName">The local file name.</param>
        /// <param name="fileLength">The file length.</param>
        public void ReceiveFile(string localFileName, int fileLength)
        {
            // Unlike StartServer and StopServer, this method reports a missing server through
            // ReceiveError instead of throwing.
            if (socketServer != null)
            {
                // A zero or negative length is ignored silently, with no event and no state
                // change. A total of zero is what marks text mode.
                if (fileLength > 0)
                {
                    try
                    {
                        // Set the file name to receive and initialize the receiver status.
                        receiveLocalFileName = localFileName;

                        // Create the file and close it.
                        using (FileStream fileStream = new FileStream(receiveLocalFileName, FileMode.Create, FileAccess.Write))
                        {
                            // FileMode.Create truncates any existing file, so the appended chunks
                            // start from an empty file.
                            fileStream.Flush();
                            fileStream.Close();
                        }

                        // A nonzero total switches SocketServer_DataReceived into file mode. From
                        // then on, data from every client is appended to this file, which now
                        // exists, so no early chunk is truncated away.
                        receiveFileLengthReceived = 0;
                        receiveFileLengthTotal = fileLength;
                    }
                    catch (Exception e)
                    {
                        // Advertise the subscribers an error is succeding.
                        receiveLocalFileName = null;
                        // Resetting the total to zero returns incoming data to text mode after the
                        // failure.
                        receiveFileLengthReceived = 0;
                        receiveFileLengthTotal = 0;

                        // Every event starts with an empty delegate, so it can be raised without a
                        // null check.
                        ReceiveError(new ReceiveErrorEventArgs(e.Message));
                    }
                }
            }
            else
            {
                // Advertise the subscribers an error is occurred because the socet is null.
                ReceiveError(new ReceiveErrorEventArgs(ErrorServerNotStarted));
            }
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SendMessage(string message)
        {
            if (socketServer != null)
            {
                // A null or empty message is skipped without raising SendError.
                if (!String.IsNullOrEmpty(message))
                {
                    try
                    {
                        // Sends to all connected clients, not to a single one.
                        socketServer.Broadcast(message);
                    }
                    catch (Exception e)
                    {
                        // Advertise the subscribers an error is occurred.
                        SendError(new SendErrorEventArgs(e.Message));
                    }
                }
            }
            else
            {
                // Advertise the subscribers an error is occurred because the socet is null.
                SendError(new SendErrorEventArgs(ErrorServerNotStarted));
            }
        }

        /// <summary>
        /// Starts the server.
        /// </summary>
        private void StartServer()
        {
            // Propagates the exceptions to the caller.
            StartServer(port);
        }

        /// <summary>
        /// Starts the server.
        /// </summary>
        public void StartServer(int port)
        {
            // Save the server listener port.
            this.port = port;

            // Start only if not started.
            if (socketServer == null)
            {
                try
                {
                    // Create the server instance.
                    socketServer = new SimpleTcpServer();
                    // The handlers are attached before Start, so no early connection or data goes
                    // unobserved. The port field was set above even when the server is already
                    // running.
                    socketServer.ClientConnected += SocketServer_ClientConnected;
                    socketServer.ClientDisconnected += SocketServer_ClientDisconnected;
                    socketServer.DataReceived += SocketServer_DataReceived;

                    // Start the server.
                    socketServer.Start(this.port, true);
                }
                catch (Exception e)
                {
                    // The unstarted instance is dropped, so a later StartServer can try again.
                    socketServer = null;
                    // Library exceptions are rewrapped so that callers only need to catch one
                    // exception type.
                    throw SocketException.FromException(e);
                }
            }
            else
            {
                // The server is already started.
                throw new SocketException(ErrorServerStarted);
            }
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        public void StopServer()
        {
            // Stopping a server that is not running throws, unlike SendMessage and ReceiveFile.
            if (socketServer != null)
            {
                // The finally block clears the reference even when Stop throws, so a later
                // StartServer builds a fresh instance.
                try
                {
                    // Stop the active server instance.
                    if (socketServer.IsStarted)
                    {
                        socketServer.Stop();
                    }
                }
                catch (Exception e)
                {
                    throw SocketException.FromException(e);
                }
                finally
                {
                    // Remove the server instance.
                    socketServer = null;
                }
            }
            else
            {
                // The server is already stopped.
                throw new SocketException(ErrorServerNotStarted);
            }
        }

        /// <summary>
        /// Dispose implementation.
        /// </summary>
        /// <param name="disposing">The disposing flag.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Hide all exceptions.
            if (socketServer != null)
            {
                // Every exception is swallowed here, and the reference is cleared, so repeated
                // Dispose calls do nothing.
                try
                {
                    // Stop the active server instance.
                    socketServer.Stop();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Remove the server instance.
                    socketServer = null;
                }
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Receives the data.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void SocketServer_DataReceived(object sender, Message e)
        {
            // A total of zero means text mode. Any other value means every incoming message is
            // treated as file bytes.
            if (receiveFileLengthTotal == 0)
            {
                // Convert the message to string.
                string message = e.MessageString;

                // Advertise event subscribers.
                MessageReceived(new MessageReceivedEventArgs(message));
            }
            else
            {
                // Read the data.
                byte[] data = e.Data;
                int length = Math.Min(data.Length, receiveFileLengthTotal - receiveFileLengthReceived);

                // Write the received data and close the file.
                try
                {
                    // The file is opened and closed for each chunk, so it is not held open between
                    // events.
                    using (FileStream fileStream = new FileStream(receiveLocalFileName, FileMode.Append, FileAccess.Write))
                    {
                        // FileMode.Append already positions at the end, and seeking anywhere
                        // earlier would throw.
                        fileStream.Seek(fileStream.Length, SeekOrigin.Begin);
                        // Only the bytes that remain of the total are written. For example, with
                        // 1000 expected, 800 received and a 300-byte chunk, 200 bytes are written
                        // and the last 100 are the next text message.
                        fileStream.Write(data, 0, length);
                        fileStream.Flush();
                        fileStream.Close();
                    }

                    // Update the receiver status.
                    receiveFileLengthReceived += length;

                    // Advertise event subscribers.
                    FileChunkReceived(new FileChunkReceivedEventArgs(length, receiveFileLengthReceived, receiveFileLengthTotal));

                    // Check the file is received entirely.
                    if (receiveFileLengthReceived >= receiveFileLengthTotal)
                    {
                        // Store the last file name to advertise aubscribers.
                        string localFileName = receiveLocalFileName;
                        // The values are copied before the reset below clears them. The reset
                        // happens before FileReceived, so a handler can call ReceiveFile to start
                        // the next file.
                        int receivedLength = receiveFileLengthReceived;

                        // Re-initilize the receiver status.
                        receiveLocalFileName = null;
                        receiveFileLengthReceived = 0;
                        receiveFileLengthTotal = 0;

                        // Advertise event subscribers.
                        FileReceived(new FileReceivedEventArgs(localFileName, receivedLength));

                        // Bytes past the end of the file are text again.
                        if (length < data.Length)
                            MessageReceived(new MessageReceivedEventArgs(Encoding.UTF8.GetString(data, length, data.Length - length)));
                    }
                }
                catch (Exception ex)
                {
                    // Re-initilize the receiver status.
                    receiveLocalFileName = null;
                    // Any failure abandons the transfer and returns to text mode. This includes an
                    // exception thrown by a FileChunkReceived or FileReceived handler.
                    receiveFileLengthReceived = 0;
                    receiveFileLengthTotal = 0;

                    // Advertise the subscribers an error is occurred.
                    ReceiveError(new ReceiveErrorEventArgs(ex.Message));
                }
            }
        }

        /// <summary>
        /// Disconnects the client.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void SocketServer_ClientDisconnected(object sender, System.Net.Sockets.TcpClient e)
        {
            // Advertise event subscribers.
            ClientClosed(new ClientClosedEventArgs(e.Client.RemoteEndPoint.ToString()));
        }

        /// <summary>
        /// Connects the client.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void SocketServer_ClientConnected(object sender, System.Net.Sockets.TcpClient e)
        {
            // Advertise event subscribers.
            ClientConnected(new ClientConnectedEventArgs(e.Client.RemoteEndPoint.ToString()));
        }

        #endregion
    }
}
