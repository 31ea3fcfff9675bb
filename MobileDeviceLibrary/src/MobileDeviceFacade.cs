using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using iMobileDevice;
using iMobileDevice.iDevice;
using iMobileDevice.Lockdown;

namespace MobileDeviceLibrary
{
    /// <summary>
    /// Mobile device proxy facade that provides basic interaction with .NET users and their iOS devices.<br />
    /// <br />
    /// There can be only one instance of this class. Whenever it is not needed it has to be disposed, because it uses 
    /// inmanaged resources and there is a risk of a memory leak otherwise. It is possible to consume events and the 
    /// disposable interface with an "using" statement:<br />
    /// E.g. <br />
    /// <code>
    /// using(MobileDeviceFacade instance = MobileDeviceFacade.CreateInstance(1234))<br />
    /// {<br />
    ///     instance.DeviceConnected += MobileDeviceFacade_OnDeviceConnected;<br />
    ///     instance.DeviceConnectionError += MobileDeviceFacade_OnDeviceConnectionError;<br />
    ///     instance.DeviceDisconnected += MobileDeviceFacade_OnDeviceDisconnected;<br />
    ///     <br />
    ///     Console.Write("Waiting for devices ... Press any key to exit");<br />
    ///     Console.ReadKey(true);<br />
    /// }<br />
    /// </code>
    /// </summary>
    public class MobileDeviceFacade : IMobileDeviceFacade
    {
        // Constants

        /// <summary>
        /// Maximum message length to be received.
        /// </summary>
        public const uint MaximumLengthMessage = 1024;

        // Constants

        private const int ConnectAttempts = 3;
        private const int ConnectRetryDelay = 1000;
        private const string ErrorConnectionDoesNotExist = "Not connected.";
        private const string ErrorConnectionExists = "Already connected.";
        private const string ErrorInstanceDoesNotExist = "An instance does not exist.";
        private const string ErrorInstanceExists = "An instance already exists.";
        private const string ErrorReceive = "Could not receive: {0}";
        private const string ErrorSend = "Could not send: {0}";

        // Singleton instance

        private static MobileDeviceFacade instance;
        /// <summary>
        /// The native library keeps calling this delegate after subscription, so it is held in a
        /// field to stay reachable and avoid garbage collection.
        /// </summary>
        private iDeviceEventCallBack eventCallback;
        private ushort port;

        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MobileDeviceLibrary.MobileDeviceFacade"/> class.
        /// </summary>
        protected MobileDeviceFacade() { }

        // Destructor

        /// <summary>
        /// Release all managed and unmanaged resources.
        /// </summary>
        ~MobileDeviceFacade()
        {
            // Both paths do the same work, so finalization does the same as Dispose.
            Dispose(false);
        }

        // Events

        /// <summary>
        /// Occurs when a device is connected.
        /// </summary>
        public event DeviceConnectedHandler DeviceConnected =
            delegate (DeviceConnectedEventArgs e) { };

        /// <summary>
        /// Occurs when device connection occurs an error.
        /// </summary>
        public event DeviceConnectionErrorHandler DeviceConnectionError =
            delegate (DeviceConnectionErrorEventArgs e) { };

        /// <summary>
        /// Occurs when a device is disconnected.
        /// </summary>
        public event DeviceDisconnectedHandler DeviceDisconnected =
            delegate (DeviceDisconnectedEventArgs e) { };

        /// <summary>
        /// Occurs when ReceiveFile() finished.
        /// </summary>
        public event FileReceivedHandler FileReceived =
            delegate (FileReceivedEventArgs e) { };

        /// <summary>
        /// Occurs when a file chunk is received.
        /// </summary>
        public event FileChunkReceivedHandler FileChunkReceived =
            delegate (FileChunkReceivedEventArgs e) { };

        /// <summary>
        /// Occurs when receive a message error.
        /// </summary>
        public event MessageReceiveErrorHandler MessageReceiveError =
            delegate (MessageReceiveErrorEventArgs e) { };

        /// <summary>
        /// Occurs when sending a message is erroring.
        /// </summary>
        public event MessageSendErrorHandler MessageSendError =
            delegate (MessageSendErrorEventArgs e) { };

        // Singleton instance

        /// <summary>
        /// Gets the instance of the Mobile device facade.
        /// </summary>
        /// <value>The instance.</value>
        public static MobileDeviceFacade Instance
        {
            get
            {
                // CreateInstance must be called first; this getter never creates the instance.
                if (instance == null)
                {
                    throw new MobileDeviceException(ErrorInstanceDoesNotExist);
                }
                return instance;
            }
        }

        // Public methods

        /// <summary>
        /// Releases all unmanaged resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The connection is already closed, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Connects with the device with the specified identifier.
        /// </summary>
        /// <param name="udid">Device's Unique Device Identifier.</param>
        public void Connect(string udid)
        {
            // Only one connection is kept at a time. A second Connect raises DeviceConnectionError
            // instead of throwing.
            if (connection == null)
            {
                try
                {
                    deviceHandle?.Dispose();
                    deviceApi.idevice_new(out deviceHandle, udid).ThrowOnError();
                    iDeviceError error;
                    int attempts = 0;
                    // Tries ConnectAttempts times, ConnectRetryDelay milliseconds apart, and raises
                    // DeviceConnectionError once for each failed attempt.
                    do
                    {
                        error = deviceApi.idevice_connect(deviceHandle, port, out connection);
                        if (error != iDeviceError.Success)
                        {
                            DeviceConnectionError(new DeviceConnectionErrorEventArgs(error.ToString()));
                            if (++attempts < ConnectAttempts)
                                Thread.Sleep(ConnectRetryDelay);
                        }
                    } while (error != iDeviceError.Success && attempts < ConnectAttempts);
                    if (error != iDeviceError.Success)
                        connection = null;
                }
                catch (Exception e)
                {
                    // Failures are reported through the event, not thrown, because this also runs
                    // from the native event callback.
                    connection = null;
                    DeviceConnectionError(new DeviceConnectionErrorEventArgs(e.Message));
                }
            }
            else
            {
                DeviceConnectionError(new DeviceConnectionErrorEventArgs(ErrorConnectionExists));
            }
        }

        /// <summary>
        /// Creats an instance of the mobile device facade.
        /// </summary>
        /// <returns>The instance.</returns>
        /// <param name="port">The network port to be used.</param>
        public static MobileDeviceFacade CreateInstance(ushort port)
        {
            // Only one instance may exist. A second call throws until the static field is null
            // again.
            if (instance == null)
            {
                // Load native libraries.
                try
                {
                    NativeLibraries.Load();
                    instance = new MobileDeviceFacade();
                    instance.deviceApi = LibiMobileDevice.Instance.iDevice;
                    instance.lockdownApi = LibiMobileDevice.Instance.Lockdown;
                    instance.deviceApi.idevice_set_debug_level(2);
                    // The port is set before subscribing, because a device already attached is
                    // connected from the first event.
                    instance.port = port;
                    // The delegate is stored before subscribing so that native code never holds a
                    // delegate only it references.
                    instance.eventCallback = new iDeviceEventCallBack(instance.EventCallback);
                    instance.deviceApi.idevice_event_subscribe(instance.eventCallback, IntPtr.Zero);
                }
                catch (Exception e)
                {
                    // Resetting the field lets a later CreateInstance retry after a failed setup.
                    instance = null;
                    throw MobileDeviceException.FromException(e);
                }
            }
            else
            {
                throw new MobileDeviceException(ErrorInstanceExists);
            }

            return instance;
        }

        /// <summary>
        /// Disconnect this instance.
        /// </summary>
        public void Disconnect()
        {
            CloseConnection();
        }

        /// <summary>
        /// Gets a list of the UDID of the connected devices.
        /// </summary>
        /// <returns>
        /// All UDIDs of the connected devices.
        /// </returns>
        public string[] GetDeviceUDIDs()
        {
            ReadOnlyCollection<string> udidsList;
            int count = 0;

            try
            {
                // On failure the native exception is wrapped, so callers only need to catch
                // MobileDeviceException.
                if ((deviceApi.idevice_get_device_list(out udidsList, ref count) == iDeviceError.NoDevice) ||
                    (count == 0))
                {
                    return new string[0];
                }
                return udidsList.ToArray();
            }
            catch (Exception e)
            {
                throw MobileDeviceException.FromException(e);
            }
        }

        /// <summary>
        /// Gets the name of the device with the specified identifier.
        /// </summary>
        /// <param name="udid">Device's Unique Device Identifier.</param>
        /// <returns>
        /// The device name.
        /// </returns>
        public string GetDeviceName(string udid)
        {
            string deviceName;
            iDeviceHandle iDeviceHandle = null;
            LockdownClientHandle lockdownClientHandle = null;

            try
            {
                deviceApi.idevice_new(out iDeviceHandle, udid).ThrowOnError();
                lockdownApi.lockdownd_client_new_with_handshake(iDeviceHandle, out lockdownClientHandle, "").ThrowOnError();
                lockdownApi.lockdownd_get_device_name(lockdownClientHandle, out deviceName).ThrowOnError();
            }
            catch (Exception e)
            {
                throw MobileDeviceException.FromException(e);
            }
            finally
            {
                // Both handles are released even when the handshake or name lookup fails. Either
                // may still be null if an earlier step threw.
                if (iDeviceHandle != null)
                {
                    iDeviceHandle.Dispose();
                    iDeviceHandle = null;
                }
                if (lockdownClientHandle != null)
                {
                    lockdownClientHandle.Dispose();
                    lockdownClientHandle = null;
                }
            }

            // Reached only when all three calls succeeded, because the catch always rethrows.
            return deviceName;
        }

        /// <summary>
        /// Checks if there is connection with a device. 
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            return connection != null;
        }

        /// <summary>
        /// Receives an entire file.
        /// </summary>
        /// <param name="localFileName">Name of the local file.</param>
        /// <param name="fileLength">File length.</param>
        public void ReceiveFile(string localFileName, uint fileLength)
        {
            // Each receive reads at most MaximumLengthMessage bytes, so a file arrives in chunks
            // of up to 1024 bytes.
            byte[] buffer = new byte[MaximumLengthMessage];
            uint receivedLength = 0;
            uint totalReceivedLength = 0;

            // A missing connection throws; every later failure is reported through
            // MessageReceiveError instead.
            CheckConnected();
            try
            {
                // FileMode.Create truncates any existing file at this path.
                using (FileStream fileStream = new FileStream(localFileName, FileMode.Create, FileAccess.Write))
                {
                    // A zero-length request performs no receive and leaves an empty file.
                    while (totalReceivedLength < fileLength)
                    {
                        // No more than the rest of the file is asked for, so what the device sends
                        // after it is left for the next receive.
                        iDeviceError error = deviceApi.idevice_connection_receive(connection, buffer, Math.Min(MaximumLengthMessage, fileLength - totalReceivedLength), ref receivedLength);
                        // A failed receive is reported and ends the receive without FileReceived.
                        if (error != (iDeviceError.Success))
                        {
                            MessageReceiveError(new MessageReceiveErrorEventArgs(string.Format(ErrorReceive, error.ToString())));
                            return;
                        }
                        // Only bytes actually received are written and counted. A receive that
                        // returns nothing raises no chunk event.
                        if (receivedLength > 0)
                        {
                            fileStream.Write(buffer, 0, (int)receivedLength);
                            totalReceivedLength += receivedLength;
                            // Example for fileLength 2500: totals of 1024, 2048 and 2500 are
                            // reported.
                            FileChunkReceived(new FileChunkReceivedEventArgs(receivedLength, totalReceivedLength, fileLength));
                        }
                    }
                    // Raised only after the loop completes without an error, when the received
                    // total is the requested length.
                    FileReceived(new FileReceivedEventArgs(totalReceivedLength));
                }
            }
            catch (Exception e)
            {
                MessageReceiveError(new MessageReceiveErrorEventArgs(string.Format(ErrorReceive, e.Message)));
            }
        }

        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <returns>The message.</returns>
        public string ReceiveMessage()
        {
            // A single receive of up to 1024 bytes is made. A longer message is returned in parts
            // across several calls.
            byte[] buffer = new byte[MaximumLengthMessage];
            uint receivedLength = 0;
            iDeviceError error;
            StringBuilder messageBuilder = new StringBuilder();

            CheckConnected();
            try
            {
                error = deviceApi.idevice_connection_receive(connection, buffer, MaximumLengthMessage, ref receivedLength);
                if (error != (iDeviceError.Success))
                {
                    MessageReceiveError(new MessageReceiveErrorEventArgs(string.Format(ErrorReceive, error.ToString())));
                }
                else
                {
                    if (receivedLength > 0)
                    {
                        // Only the received bytes are copied, so stale buffer content never
                        // reaches the decoder.
                        byte[] readBytes = new byte[receivedLength];
                        Array.Copy(buffer, readBytes, receivedLength);
                        messageBuilder.Append(Encoding.UTF8.GetString(readBytes));
                    }
                }
            }
            catch (Exception e)
            {
                MessageReceiveError(new MessageReceiveErrorEventArgs(string.Format(ErrorReceive, e.Message)));
            }

            // Returns an empty string when the receive fails or nothing arrives, so an empty
            // result does not by itself mean an error.
            return messageBuilder.ToString();
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SendMessage(string message)
        {
            uint sentLength = 0;

            // Only a missing connection throws; send failures are reported through
            // MessageSendError.
            CheckConnected();
            try
            {
                // Encoded as ASCII, so characters outside that range are replaced before sending.
                byte[] data = Encoding.ASCII.GetBytes(message);
                iDeviceError error = deviceApi.idevice_connection_send(connection, data, (uint)data.Length, ref sentLength);
                if (error != (iDeviceError.Success))
                {
                    MessageSendError(new MessageSendErrorEventArgs(string.Format(ErrorSend, error.ToString())));
                }
            }
            catch (Exception e)
            {
                MessageSendError(new MessageSendErrorEventArgs(string.Format(ErrorSend, e.Message)));
            }
        }

        // Protected methods

        protected void Dispose(bool disposing)
        {
            try
            {
                // Exceptions are swallowed here because this also runs from the finalizer, where a
                // throw would end the process.
                CloseConnection();
                // No more device events come, and a new instance may be created.
                deviceApi.idevice_event_unsubscribe();
                instance = null;
            }
            catch (Exception) { }
        }

        // Private Methods

        private void CheckConnected()
        {
            if (connection == null)
            {
                throw new MobileDeviceException(ErrorConnectionDoesNotExist);
            }
        }

        private void CloseConnection()
        {
            if (connection != null)
            {
                try
                {
                    // The field is cleared only after Close and Dispose both succeed. After a
                    // failure it stays set and IsConnected still returns true.
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
                catch (Exception e)
                {
                    throw MobileDeviceException.FromException(e);
                }
            }
            if (deviceHandle != null)
            {
                deviceHandle.Dispose();
                deviceHandle = null;
            }
        }

        private void EventCallback(ref iDeviceEvent devEvent, IntPtr data)
        {
            switch (devEvent.@event)
            {
                // Each added device triggers an automatic Connect before DeviceConnected is
                // raised. Handlers therefore see a connection already open, or an error already
                // reported.
                case iDeviceEventType.DeviceAdd:
                    Connect(devEvent.udidString);
                    DeviceConnected(new DeviceConnectedEventArgs(devEvent.udidString));
                    break;
                case iDeviceEventType.DeviceRemove:
                    // Any removal event closes the single connection, whichever device was
                    // removed.
                    CloseConnection();
                    DeviceDisconnected(new DeviceDisconnectedEventArgs(devEvent.udidString));
                    break;
                default:
                    break;
            }
        }

        // Native Objects

        iDeviceHandle deviceHandle;
        IiDeviceApi deviceApi;
        ILockdownApi lockdownApi;
        iDeviceConnectionHandle connection;
    }
}
