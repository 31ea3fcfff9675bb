/*
 * Identifies a discovered service by name, reply domain and type only.
 */
namespace ServiceDiscoveryLibrary
{
    public class Service
    {
        public string Name { get; internal set; }
        public string ReplyDomain { get; internal set; }
        public string ServiceType { get; internal set; }
    }
}
