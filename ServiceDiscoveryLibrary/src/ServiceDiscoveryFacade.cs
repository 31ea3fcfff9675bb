/*
 * Uses the Zeroconf library to browse for and register HTTP-over-TCP services in the local domain,
 * and turns its callbacks into this library's own events. The constructor wires a ServiceBrowser
 * to private handlers, and Listen starts browsing. Each service found raises ServiceAdded and is
 * then resolved, which raises ServiceResolved with its host and address. Removed services raise
 * ServiceRemoved. Failures in Listen and RegisterService surface as ServiceDiscoveryException.
 */
using System;
using System.Linq;
using ArkaneSystems.Arkane.Zeroconf;

namespace ServiceDiscoveryLibrary
{
    /// <summary>
    /// Unlike the library's handlers, these delegates take no sender, only the event data.
    /// </summary>
    public delegate void ServiceAddedHandler (ServiceAddedEventArgs args);
    public delegate void ServiceRemovedHandler (ServiceRemovedEventArgs args);
    public delegate void ServiceResolvedHandler (ServiceResolvedEventArgs args);

    public class ServiceDiscoveryFacade : IServiceDiscoveryFacade, IDisposable
    {
        /// <summary>
        /// Each event starts with an empty handler, so the private callbacks can raise it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event ServiceAddedHandler ServiceAdded = delegate { };
        public event ServiceRemovedHandler ServiceRemoved = delegate { };
        public event ServiceResolvedHandler ServiceResolved = delegate { };

        public const string DomainLocal = "local.";
        public const string ServiceTypeHttpTcp = "_http._tcp";

        private const string ErrorListen = "Could not listen: {0}";
        private const string ErrorRegistration = "Could not register service: {0}";

        /// <summary>
        /// Created in the constructor and set to null by Dispose; all browsing goes through this
        /// one instance.
        /// </summary>
        private ServiceBrowser serviceBrowser;

        public ServiceDiscoveryFacade()
        {
            // zeroconf listener for service discovery
            serviceBrowser = new ServiceBrowser();
            serviceBrowser.ServiceAdded += new ServiceBrowseEventHandler(OnServiceAdded);
            serviceBrowser.ServiceRemoved += new ServiceBrowseEventHandler(OnServiceRemoved);
        }

        /// <summary>
        /// Runs only if Dispose was never called, and passes false, so nothing is released here.
        /// </summary>
        ~ServiceDiscoveryFacade()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        public void Listen()
        {
            try
            {
                // Browses for _http._tcp services over any address protocol, and results arrive
                // through OnServiceAdded and OnServiceRemoved.
                serviceBrowser.Browse(0, AddressProtocol.Any, ServiceTypeHttpTcp, "local");
            }
            catch (Exception e)
            {
                // Any failure is wrapped with the original as the inner exception, and its message
                // becomes "Could not listen: " followed by the library's text.
                throw new ServiceDiscoveryException(
                    string.Format(ErrorListen, e.Message), e
                );
            }
        }

        public void RegisterService(string name, short port)
        {
            try
            {
                var serviceRegister = new RegisterService()
                {
                    Name = name,
                    Port = port,
                    RegType = ServiceTypeHttpTcp,
                    ReplyDomain = DomainLocal
                };

                // The outcome arrives through the response callback, which throws when the library
                // reports an error code.
                serviceRegister.Response += new RegisterServiceEventHandler(OnRegisterServiceResponse);
                serviceRegister.Register();
            }
            catch (ServiceDiscoveryException)
            {
                // A ServiceDiscoveryException passes through unchanged, so one raised by the
                // response handler during Register is not wrapped twice.
                throw;
            }
            catch (Exception e)
            {
                throw new ServiceDiscoveryException(
                    string.Format(ErrorRegistration, e.Message), e
                );
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null check and the reset make a second Dispose call do nothing.
                if (serviceBrowser != null)
                {
                    serviceBrowser.Dispose();
                    serviceBrowser = null;
                }
            }
        }

        private void OnServiceAdded(object o, ServiceBrowseEventArgs args)
        {
            // The bare service is reported first and resolution is requested afterwards, so any
            // ServiceResolved for it comes after ServiceAdded.
            ServiceAdded(new ServiceAddedEventArgs(
                new Service()
                {
                    Name = args.Service.Name,
                    ReplyDomain = args.Service.ReplyDomain,
                    ServiceType = args.Service.RegType
                }
            ));
            args.Service.Resolved += OnServiceResolved;
            args.Service.Resolve();
        }

        private void OnServiceRemoved(object o, ServiceBrowseEventArgs args)
        {
            ServiceRemoved(new ServiceRemovedEventArgs(
                new Service()
                {
                    Name = args.Service.Name,
                    ReplyDomain = args.Service.ReplyDomain,
                    ServiceType = args.Service.RegType
                }
            ));
        }

        /// <summary>
        /// The sender is the resolved service, read as IResolvableService for its host, port and
        /// interface.
        /// </summary>
        private void OnServiceResolved(object o, ArkaneSystems.Arkane.Zeroconf.ServiceResolvedEventArgs args)
        {
            var service = o as IResolvableService;
            // Only the first entry of the host's address list is reported as IPAddress.
            ServiceResolved(new ServiceResolvedEventArgs(
                new ResolvedService()
                {
                    AddressProtocol = service.AddressProtocol.ToString(),
                    FullName = service.FullName,
                    HostName = service.HostEntry.HostName,
                    IPAddress = service.HostEntry.AddressList[0].ToString(),
                    NetworkInterface = service.NetworkInterface.ToString(),
                    Port = service.Port
                }
            ));
        }

        private void OnRegisterServiceResponse(object o, RegisterServiceEventArgs args)
        {
            // Any code other than NoError becomes "Could not register service: " followed by the
            // code's name.
            if (args.ServiceError != ServiceErrorCode.NoError)
            {
                throw new ServiceDiscoveryException(
                    string.Format(ErrorRegistration, args.ServiceError.ToString())
                );
            }
        }
    }
}
