namespace SocketLibrary
{
    /// <summary>
    /// The file received event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void FileReceivedHandler(FileReceivedEventArgs args);
}
