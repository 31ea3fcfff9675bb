/*
 * Defines the contract for listening for and registering services, with changes reported through
 * three events, and is disposable.
 */
namespace ServiceDiscoveryLibrary
{
    public interface IServiceDiscoveryFacade : System.IDisposable
    {
        event ServiceAddedHandler ServiceAdded;
        event ServiceRemovedHandler ServiceRemoved;
        event ServiceResolvedHandler ServiceResolved;

        void Listen();
        void RegisterService(string name, short port);
    }
}
