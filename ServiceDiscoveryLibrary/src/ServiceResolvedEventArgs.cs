/*
 * Event data that carries the ResolvedService with its address details, fixed at construction.
 */
using System;

namespace ServiceDiscoveryLibrary
{
    public class ServiceResolvedEventArgs : EventArgs
    {
        public ServiceResolvedEventArgs(ResolvedService service)
        {
            ResolvedService = service;
        }
        public ResolvedService ResolvedService { get; private set; }
    }
}
