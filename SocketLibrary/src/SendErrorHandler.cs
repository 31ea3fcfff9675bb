namespace SocketLibrary
{
    /// <summary>
    /// The sending error event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void SendErrorHandler(SendErrorEventArgs args);
}
