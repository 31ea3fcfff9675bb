using System;
namespace MobileDeviceLibrary
{
    /// <summary>
    /// Interface of the mobile device facade.
    /// </summary>
    public interface IMobileDeviceFacade : IDisposable
    {
        // Events

        /// <summary>
        /// Occurs when a device is connected.
        /// </summary>
        event DeviceConnectedHandler DeviceConnected;

        /// <summary>
        /// Occurs when device connection occurs an error.
        /// </summary>
        event DeviceConnectionErrorHandler DeviceConnectionError;

        /// <summary>
        /// Occurs when a device is disconnected.
        /// </summary>
        event DeviceDisconnectedHandler DeviceDisconnected;

        /// <summary>
        /// Occurs when ReceiveFile() finished.
        /// </summary>
        event FileReceivedHandler FileReceived;

        /// <summary>
        /// Occurs when a file chunk is received.
        /// </summary>
        event FileChunkReceivedHandler FileChunkReceived;

        /// <summary>
        /// Occurs when receive a message error.
        /// </summary>
        event MessageReceiveErrorHandler MessageReceiveError;

        /// <summary>
        /// Occurs when sending a message is erroring.
        /// </summary>
        event MessageSendErrorHandler MessageSendError;

        /// <summary>
        /// Connects with the device with the specified identifier.
        /// </summary>
        /// <param name="udid">Device's Unique Device IDentifier.</param>
        void Connect(string udid);

        /// <summary>
        /// Disconnect this instance.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Gets a list of the UDID of the connected devices.
        /// </summary>
        /// <returns>
        /// All UDIDs of the connected devices.
        /// </returns>
        string[] GetDeviceUDIDs();

        /// <summary>
        /// Gets the name of the device with the specified identifier.
        /// </summary>
        /// <param name="udid">Device's Unique Device IDentifier.</param>
        /// <returns>
        /// The device name.
        /// </returns>
        string GetDeviceName(string udid);

        /// <summary>
        /// Checks if there is connection with a device. 
        /// </summary>
        /// <returns></returns>
        bool IsConnected();

        /// <summary>
        /// Receives an entire file.
        /// </summary>
        /// <param name="localFileName">Name of the local file.</param>
        /// <param name="fileLength">File length.</param>
        void ReceiveFile(string localFileName, uint fileLength);

        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <returns>The message.</returns>
        string ReceiveMessage();

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="message">The message.</param>
        void SendMessage(string message);
    }
}
