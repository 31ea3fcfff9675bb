namespace SocketLibrary
{
    /// <summary>
    /// The message received event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void MessageReceivedHandler(MessageReceivedEventArgs args);
}
