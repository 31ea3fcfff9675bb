// A stand-in for iMobileDevice-net, the .NET bindings of the native libimobiledevice that reaches
// an iPhone on USB through usbmuxd; NuGet does not serve it here and there is no device. Written
// from MobileDeviceLibrary's calls, with only the members that it uses. AttachedDevices plays the
// USB side: whoever plays the phone attaches and detaches devices and listens on the loopback
// address, where a device's service port is reached over TCP.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using iMobileDevice.iDevice;
using iMobileDevice.Lockdown;

namespace iMobileDevice
{
    /// <summary>
    /// Nothing native to load.
    /// </summary>
    public static class NativeLibraries
    {
        public static void Load()
        {
        }
    }

    public class LibiMobileDevice
    {
        public static LibiMobileDevice Instance { get; } = new LibiMobileDevice();

        public IiDeviceApi iDevice { get; } = new iDeviceApi();

        public ILockdownApi Lockdown { get; } = new LockdownApi();
    }

    /// <summary>
    /// The devices on the USB side, by UDID with their names. Attaching or detaching one calls the
    /// subscribed callback on the calling thread.
    /// </summary>
    public static class AttachedDevices
    {
        private static readonly Dictionary<string, string> names = new Dictionary<string, string>();
        private static iDeviceEventCallBack callback;
        private static IntPtr userData;

        public static void Attach(string udid, string name)
        {
            lock (names)
                names[udid] = name;
            Raise(iDeviceEventType.DeviceAdd, udid);
        }

        public static void Detach(string udid)
        {
            bool attached;
            lock (names)
                attached = names.Remove(udid);
            if (attached)
                Raise(iDeviceEventType.DeviceRemove, udid);
        }

        /// <summary>
        /// Reports the devices attached already, then those that come later.
        /// </summary>
        internal static void Subscribe(iDeviceEventCallBack eventCallback, IntPtr eventUserData)
        {
            callback = eventCallback;
            userData = eventUserData;
            foreach (var udid in Udids())
                Raise(iDeviceEventType.DeviceAdd, udid);
        }

        internal static void Unsubscribe()
        {
            callback = null;
        }

        internal static string[] Udids()
        {
            lock (names)
                return names.Keys.ToArray();
        }

        /// <summary>
        /// Null when the device is not attached.
        /// </summary>
        internal static string NameOf(string udid)
        {
            lock (names)
                return names.TryGetValue(udid, out var name) ? name : null;
        }

        private static void Raise(iDeviceEventType type, string udid)
        {
            var deviceEvent = new iDeviceEvent { @event = type, udidString = udid };
            callback?.Invoke(ref deviceEvent, userData);
        }
    }
}

namespace iMobileDevice.iDevice
{
    public enum iDeviceError
    {
        Success,
        UnknownError,
        NoDevice,
        ConnectionRefused
    }

    public enum iDeviceEventType
    {
        DeviceAdd,
        DeviceRemove
    }

    public struct iDeviceEvent
    {
        public iDeviceEventType @event;
        public string udidString;
    }

    public delegate void iDeviceEventCallBack(ref iDeviceEvent e, IntPtr userData);

    public static class iDeviceErrorExtensions
    {
        public static void ThrowOnError(this iDeviceError error)
        {
            if (error != iDeviceError.Success)
                throw new InvalidOperationException("iDevice error: " + error);
        }
    }

    public class iDeviceHandle : IDisposable
    {
        internal iDeviceHandle(string udid)
        {
            Udid = udid;
        }

        internal string Udid { get; private set; }

        /// <summary>
        /// An empty body here. In iMobileDevice-net, disposing a device handle frees the native
        /// device.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A TCP connection to the device's service port.
    /// </summary>
    public class iDeviceConnectionHandle : IDisposable
    {
        internal iDeviceConnectionHandle(TcpClient client)
        {
            Client = client;
        }

        internal TcpClient Client { get; private set; }

        public void Close()
        {
            Client.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public interface IiDeviceApi
    {
        void idevice_set_debug_level(int level);

        iDeviceError idevice_event_subscribe(iDeviceEventCallBack callback, IntPtr userData);

        iDeviceError idevice_event_unsubscribe();

        iDeviceError idevice_new(out iDeviceHandle device, string udid);

        iDeviceError idevice_connect(iDeviceHandle device, ushort port, out iDeviceConnectionHandle connection);

        iDeviceError idevice_get_device_list(out ReadOnlyCollection<string> devices, ref int count);

        iDeviceError idevice_connection_receive(iDeviceConnectionHandle connection, byte[] data, uint length, ref uint received);

        iDeviceError idevice_connection_send(iDeviceConnectionHandle connection, byte[] data, uint length, ref uint sent);
    }

    internal class iDeviceApi : IiDeviceApi
    {
        /// <summary>
        /// An empty body: the level is ignored, whereas libimobiledevice sets its debug output
        /// level.
        /// </summary>
        public void idevice_set_debug_level(int level)
        {
        }

        /// <summary>
        /// The callback runs at once on this thread for the devices already attached, and later on
        /// whichever thread attaches or detaches. libimobiledevice delivers these events from its
        /// own event thread.
        /// </summary>
        public iDeviceError idevice_event_subscribe(iDeviceEventCallBack callback, IntPtr userData)
        {
            AttachedDevices.Subscribe(callback, userData);
            return iDeviceError.Success;
        }

        public iDeviceError idevice_event_unsubscribe()
        {
            AttachedDevices.Unsubscribe();
            return iDeviceError.Success;
        }

        public iDeviceError idevice_new(out iDeviceHandle device, string udid)
        {
            device = AttachedDevices.NameOf(udid) == null ? null : new iDeviceHandle(udid);
            return device == null ? iDeviceError.NoDevice : iDeviceError.Success;
        }

        /// <summary>
        /// The device handle is ignored and the port is reached on the loopback address.
        /// libimobiledevice opens that port on the given device through usbmuxd.
        /// </summary>
        public iDeviceError idevice_connect(iDeviceHandle device, ushort port, out iDeviceConnectionHandle connection)
        {
            connection = null;
            var client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, port);
            }
            catch (SocketException)
            {
                client.Close();
                return iDeviceError.ConnectionRefused;
            }
            connection = new iDeviceConnectionHandle(client);
            return iDeviceError.Success;
        }

        /// <summary>
        /// With no device attached there is no list, and the answer is NoDevice.
        /// </summary>
        public iDeviceError idevice_get_device_list(out ReadOnlyCollection<string> devices, ref int count)
        {
            var udids = AttachedDevices.Udids();
            devices = udids.Length == 0 ? null : new ReadOnlyCollection<string>(udids);
            count = udids.Length;
            return udids.Length == 0 ? iDeviceError.NoDevice : iDeviceError.Success;
        }

        /// <summary>
        /// Waits for bytes and takes up to length of them; a closed peer gives none and an error.
        /// </summary>
        public iDeviceError idevice_connection_receive(iDeviceConnectionHandle connection, byte[] data, uint length, ref uint received)
        {
            try
            {
                received = (uint)connection.Client.GetStream().Read(data, 0, (int)length);
            }
            catch (Exception)
            {
                received = 0;
            }
            return received > 0 ? iDeviceError.Success : iDeviceError.UnknownError;
        }

        public iDeviceError idevice_connection_send(iDeviceConnectionHandle connection, byte[] data, uint length, ref uint sent)
        {
            try
            {
                connection.Client.GetStream().Write(data, 0, (int)length);
                sent = length;
                return iDeviceError.Success;
            }
            catch (Exception)
            {
                sent = 0;
                return iDeviceError.UnknownError;
            }
        }
    }
}

namespace iMobileDevice.Lockdown
{
    public enum LockdownError
    {
        Success,
        NoDevice
    }

    public static class LockdownErrorExtensions
    {
        public static void ThrowOnError(this LockdownError error)
        {
            if (error != LockdownError.Success)
                throw new InvalidOperationException("Lockdown error: " + error);
        }
    }

    public class LockdownClientHandle : IDisposable
    {
        internal LockdownClientHandle(string udid)
        {
            Udid = udid;
        }

        internal string Udid { get; private set; }

        public void Dispose()
        {
        }
    }

    public interface ILockdownApi
    {
        LockdownError lockdownd_client_new_with_handshake(iDeviceHandle device, out LockdownClientHandle client, string label);

        LockdownError lockdownd_get_device_name(LockdownClientHandle client, out string deviceName);
    }

    /// <summary>
    /// Answers NoDevice once the device is detached.
    /// </summary>
    internal class LockdownApi : ILockdownApi
    {
        /// <summary>
        /// Only checks that the device is attached and ignores the label. libimobiledevice talks to
        /// lockdownd on the device and performs a handshake.
        /// </summary>
        public LockdownError lockdownd_client_new_with_handshake(iDeviceHandle device, out LockdownClientHandle client, string label)
        {
            client = AttachedDevices.NameOf(device.Udid) == null ? null : new LockdownClientHandle(device.Udid);
            return client == null ? LockdownError.NoDevice : LockdownError.Success;
        }

        public LockdownError lockdownd_get_device_name(LockdownClientHandle client, out string deviceName)
        {
            deviceName = AttachedDevices.NameOf(client.Udid);
            return deviceName == null ? LockdownError.NoDevice : LockdownError.Success;
        }
    }
}
