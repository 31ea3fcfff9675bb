namespace SocketLibrary
{
    /// <summary>
    /// The client closed event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void ClientClosedHandler(ClientClosedEventArgs args);
}
