/*
 * Event data that carries the Service browsing reported as gone, fixed at construction.
 */
using System;

namespace ServiceDiscoveryLibrary
{
    public class ServiceRemovedEventArgs : EventArgs
    {
        public ServiceRemovedEventArgs(Service service)
        {
            Service = service;
        }
        public Service Service { get; private set; }
    }
}
