namespace SocketLibrary
{
    /// <summary>
    /// The file chunk received event handler.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    public delegate void FileChunkReceivedHandler(FileChunkReceivedEventArgs args);
}
