using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the net.tcp channel to the application server. valueA is the server's host name and
    /// valueB its TCP port; the service is published under the name of the contract T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
