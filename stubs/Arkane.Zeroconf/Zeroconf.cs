// A stand-in for Arkane.Zeroconf, the client of the system's mDNS daemon (Bonjour, Avahi), which
// NuGet does not serve here. Written from ServiceDiscoveryLibrary's calls, with only the members
// that it uses. Registrations live in this process and nothing goes on the network: a browser
// sees the services registered in the same process, and each resolves to this machine's
// loopback address. Responses and events come on the calling thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ArkaneSystems.Arkane.Zeroconf
{
    public enum ServiceErrorCode
    {
        NoError,
        NameConflict
    }

    public enum AddressProtocol
    {
        Any,
        IPv4,
        IPv6
    }

    public delegate void ServiceBrowseEventHandler(object o, ServiceBrowseEventArgs args);

    public delegate void RegisterServiceEventHandler(object o, RegisterServiceEventArgs args);

    public delegate void ServiceResolvedEventHandler(object o, ServiceResolvedEventArgs args);

    public class ServiceBrowseEventArgs : EventArgs
    {
        public IResolvableService Service { get; internal set; }
    }

    public class RegisterServiceEventArgs : EventArgs
    {
        public ServiceErrorCode ServiceError { get; internal set; }
    }

    public class ServiceResolvedEventArgs : EventArgs
    {
        public IResolvableService Service { get; internal set; }
    }

    public interface IResolvableService
    {
        string Name { get; }
        string RegType { get; }
        string ReplyDomain { get; }
        string FullName { get; }
        IPHostEntry HostEntry { get; }
        uint NetworkInterface { get; }
        AddressProtocol AddressProtocol { get; }
        short Port { get; }

        event ServiceResolvedEventHandler Resolved;

        void Resolve();
    }

    /// <summary>
    /// The registrations and browsers of this process.
    /// </summary>
    internal static class Registry
    {
        internal static readonly List<RegisterService> Services = new List<RegisterService>();
        internal static readonly List<ServiceBrowser> Browsers = new List<ServiceBrowser>();

        /// <summary>
        /// Names match without case and with or without the final dot: "local" is "local.".
        /// </summary>
        internal static bool Same(string name, string other)
        {
            return string.Equals(name?.TrimEnd('.'), other?.TrimEnd('.'), StringComparison.OrdinalIgnoreCase);
        }

        internal static List<ServiceBrowser> BrowsersOf(RegisterService service)
        {
            return Browsers.Where(browser => browser.Matches(service)).ToList();
        }
    }

    public class RegisterService : IDisposable
    {
        public string Name { get; set; }
        public short Port { get; set; }
        public string RegType { get; set; }
        public string ReplyDomain { get; set; }

        public event RegisterServiceEventHandler Response;

        /// <summary>
        /// Answers NameConflict when the name, type and domain are registered already; else adds
        /// the service and reports it to the browsers that match.
        /// </summary>
        public void Register()
        {
            var error = ServiceErrorCode.NoError;
            var browsers = new List<ServiceBrowser>();
            lock (Registry.Services)
            {
                if (Registry.Services.Any(service => Registry.Same(service.Name, Name)
                    && Registry.Same(service.RegType, RegType) && Registry.Same(service.ReplyDomain, ReplyDomain)))
                    error = ServiceErrorCode.NameConflict;
                else
                {
                    Registry.Services.Add(this);
                    browsers = Registry.BrowsersOf(this);
                }
            }
            Response?.Invoke(this, new RegisterServiceEventArgs { ServiceError = error });
            foreach (var browser in browsers)
                browser.OnServiceAdded(this);
        }

        /// <summary>
        /// Removes the service and reports it gone to the browsers that match.
        /// </summary>
        public void Dispose()
        {
            var browsers = new List<ServiceBrowser>();
            lock (Registry.Services)
            {
                if (Registry.Services.Remove(this))
                    browsers = Registry.BrowsersOf(this);
            }
            foreach (var browser in browsers)
                browser.OnServiceRemoved(this);
        }
    }

    public class ServiceBrowser : IDisposable
    {
        private string regType;
        private string domain;

        public event ServiceBrowseEventHandler ServiceAdded;
        public event ServiceBrowseEventHandler ServiceRemoved;

        /// <summary>
        /// Reports the services registered already, then those that come later. The interface and
        /// protocol make no difference inside one process.
        /// </summary>
        public void Browse(uint interfaceIndex, AddressProtocol addressProtocol, string regType, string domain)
        {
            List<RegisterService> services;
            lock (Registry.Services)
            {
                this.regType = regType;
                this.domain = domain;
                Registry.Browsers.Add(this);
                services = Registry.Services.Where(Matches).ToList();
            }
            foreach (var service in services)
                OnServiceAdded(service);
        }

        public void Dispose()
        {
            lock (Registry.Services)
                Registry.Browsers.Remove(this);
        }

        internal bool Matches(RegisterService service)
        {
            return Registry.Same(service.RegType, regType) && Registry.Same(service.ReplyDomain, domain);
        }

        internal void OnServiceAdded(RegisterService service)
        {
            ServiceAdded?.Invoke(this, new ServiceBrowseEventArgs { Service = new ResolvableService(service) });
        }

        internal void OnServiceRemoved(RegisterService service)
        {
            ServiceRemoved?.Invoke(this, new ServiceBrowseEventArgs { Service = new ResolvableService(service) });
        }
    }

    /// <summary>
    /// A registered service as one browser sees it.
    /// </summary>
    internal class ResolvableService : IResolvableService
    {
        private readonly RegisterService service;

        internal ResolvableService(RegisterService service)
        {
            this.service = service;
        }

        public string Name => service.Name;
        public string RegType => service.RegType;
        public string ReplyDomain => service.ReplyDomain;
        public string FullName => $"{Name}.{RegType.TrimEnd('.')}.{ReplyDomain.TrimEnd('.')}.";
        public IPHostEntry HostEntry { get; private set; }
        public uint NetworkInterface => 0;
        public AddressProtocol AddressProtocol => AddressProtocol.IPv4;
        public short Port => service.Port;

        public event ServiceResolvedEventHandler Resolved;

        /// <summary>
        /// The service runs on this machine: its host name, reached on the loopback address.
        /// </summary>
        public void Resolve()
        {
            HostEntry = new IPHostEntry { HostName = Dns.GetHostName(), AddressList = new[] { IPAddress.Loopback } };
            Resolved?.Invoke(this, new ServiceResolvedEventArgs { Service = this });
        }
    }
}
