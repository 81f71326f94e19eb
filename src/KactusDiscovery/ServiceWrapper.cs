/*
 * Creates a WCF net.tcp channel for contract T with transport security and the object[] known-type
 * behavior, keeping only the channel and not its factory.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF con sesion hacia el servidor de aplicaciones: net.tcp://host:puerto/contrato
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel;

        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding,
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
