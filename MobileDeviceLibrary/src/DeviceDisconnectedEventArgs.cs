using System;
namespace MobileDeviceLibrary
{
    /// <summary>
    /// Event arguments to be used by DeviceDisconnected event handlers.
    /// </summary>
    public class DeviceDisconnectedEventArgs : EventArgs
    {
        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MobileDeviceLibrary.DeviceDisconnectedEventArgs"/> class.
        /// </summary>
        /// <param name="udid">The Unique Device IDentifier (UDID) of a disconnected device.</param>
        public DeviceDisconnectedEventArgs(string udid)
        {
            // Raised after the single open connection is closed. The identifier comes from the
            // removal event, not necessarily from the connected device.
            Udid = udid;
        }

        // Public members

        /// <summary>
        /// Gets the Unique Device IDentifier (UDID) of a disconnected device.
        /// </summary>
        /// <value>The Unique Device IDentifier.</value>
        public string Udid { get; private set; }
    }
}
