namespace MobileDeviceLibrary
{
    /// <summary>
    /// Handles the DeviceConnected event.
    /// </summary>
    public delegate void DeviceConnectedHandler(DeviceConnectedEventArgs args);

    /// <summary>
    /// Handles the DeviceConnectionError event.
    /// </summary>
    public delegate void DeviceConnectionErrorHandler(DeviceConnectionErrorEventArgs args);

    /// <summary>
    /// Handles the DeviceDisconnected event.
    /// </summary>
    public delegate void DeviceDisconnectedHandler(DeviceDisconnectedEventArgs args);

    /// <summary>
    /// Handles the FileChunkReceived event.
    /// </summary>
    public delegate void FileChunkReceivedHandler(FileChunkReceivedEventArgs args);

    /// <summary>
    /// Handles the FileReceived event.
    /// </summary>
    public delegate void FileReceivedHandler(FileReceivedEventArgs args);

    /// <summary>
    /// Handles the MessageReceiveError event.
    /// </summary>
    public delegate void MessageReceiveErrorHandler(MessageReceiveErrorEventArgs args);

    /// <summary>
    /// Handles the MessageSendError event.
    /// </summary>
    public delegate void MessageSendErrorHandler(MessageSendErrorEventArgs args);
}
