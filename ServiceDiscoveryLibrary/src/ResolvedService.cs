/*
 * Holds the address details of a resolved service, which only this library can set; IPAddress
 * carries a single address.
 */
namespace ServiceDiscoveryLibrary
{
    public class ResolvedService
    {
        public string AddressProtocol { get; internal set; }
        public string FullName { get; internal set; }
        public string HostName { get; internal set; }
        public string IPAddress { get; internal set; }
        public string NetworkInterface { get; internal set; }
        public short Port { get; internal set; }
    }
}
