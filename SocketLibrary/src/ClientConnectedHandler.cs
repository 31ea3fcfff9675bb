namespace SocketLibrary
{
    /// <summary>
    /// The client connected event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void ClientConnectedHandler(ClientConnectedEventArgs args);
}
