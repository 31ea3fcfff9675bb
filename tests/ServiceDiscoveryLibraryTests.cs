using System.Collections.Generic;
using System.Linq;
using ArkaneSystems.Arkane.Zeroconf;
using ServiceDiscoveryLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Registrations are process-wide and a browser reports those made earlier too, so each test
    /// uses its own names and looks only for them.
    /// </summary>
    public class ServiceDiscoveryLibraryTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so these lists start empty every
        /// time.
        /// </summary>
        private readonly List<Service> added = new List<Service>();
        private readonly List<Service> removed = new List<Service>();
        private readonly List<ResolvedService> resolved = new List<ResolvedService>();

        /// <summary>
        /// Handlers are attached before the caller can call Listen or RegisterService, so events
        /// raised inside those calls still reach the lists.
        /// </summary>
        private ServiceDiscoveryFacade Facade()
        {
            var facade = new ServiceDiscoveryFacade();
            facade.ServiceAdded += e => added.Add(e.Service);
            facade.ServiceRemoved += e => removed.Add(e.Service);
            facade.ServiceResolved += e => resolved.Add(e.ResolvedService);
            return facade;
        }

        [Fact]
        public void RegisteredServiceIsAddedAndResolved()
        {
            using (var facade = Facade())
            {
                facade.Listen();
                facade.RegisterService("web", 8080);
            }

            // The lists are read after the facade is disposed, so the added and resolved events
            // must have been raised before the using block ended.
            var service = added.Single(s => s.Name == "web");
            Assert.Equal("_http._tcp", service.ServiceType);
            Assert.Equal("local.", service.ReplyDomain);
            var resolvedService = resolved.Single(s => s.FullName == "web._http._tcp.local.");
            Assert.Equal("127.0.0.1", resolvedService.IPAddress);
            Assert.Equal(8080, resolvedService.Port);
        }

        [Fact]
        public void ServiceRegisteredBeforeListenIsReported()
        {
            using (var facade = Facade())
            {
                facade.RegisterService("early", 8081);
                // The name is absent before Listen and present straight after it, so Listen itself
                // must report registrations made earlier.
                Assert.DoesNotContain(added, s => s.Name == "early");

                facade.Listen();
                Assert.Contains(added, s => s.Name == "early");
            }
        }

        [Fact]
        public void SameNameTwiceIsANameConflict()
        {
            using (var facade = Facade())
            {
                facade.RegisterService("twice", 8082);

                // The second call throws even though the port differs, so the conflict depends on
                // the name alone.
                var exception = Assert.Throws<ServiceDiscoveryException>(() => facade.RegisterService("twice", 8083));
                Assert.Equal("Could not register service: NameConflict", exception.Message);
            }
        }

        [Fact]
        public void ServiceThatLeavesIsRemoved()
        {
            using (var facade = Facade())
            {
                facade.Listen();
                var service = new RegisterService { Name = "leaving", Port = 8084, RegType = "_http._tcp", ReplyDomain = "local." };
                service.Register();
                Assert.Contains(added, s => s.Name == "leaving");

                service.Dispose();
                // Assert.Single requires that disposing this one registration produces exactly one
                // removal in this test.
                Assert.Equal("leaving", Assert.Single(removed).Name);
            }
        }
    }
}
