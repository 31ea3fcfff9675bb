namespace SocketLibrary
{
    /// <summary>
    /// The connection error event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void ConnectErrorHandler(ConnectErrorEventArgs args);
}
