using System;

namespace MobileDeviceLibrary
{
    // Event arguments to be used by DeviceConnected event handlers
    public class DeviceConnectedEventArgs : EventArgs
    {
        // Constructor
        public DeviceConnectedEventArgs(string udid)
        {
            // Set only here; the private setter keeps the arguments read-only for handlers.
            Udid = udid;
        }

        // Public members
        public string Udid { get; private set; }
    }
}
