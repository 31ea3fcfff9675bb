namespace SocketLibrary
{
    /// <summary>
    /// The receiving error event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void ReceiveErrorHandler(ReceiveErrorEventArgs args);
}
