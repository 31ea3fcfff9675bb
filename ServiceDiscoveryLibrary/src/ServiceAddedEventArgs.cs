/*
 * Event data that carries the Service newly found by browsing.
 */
using System;

namespace ServiceDiscoveryLibrary
{
    public class ServiceAddedEventArgs : EventArgs
    {
        public ServiceAddedEventArgs(Service service)
        {
            Service = service;
        }
        public Service Service { get; private set; }
    }
}
