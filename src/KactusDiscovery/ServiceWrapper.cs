using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server at host and port.
    /// The contract requires a session, which net.tcp carries.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> factory;

        public ServiceWrapper(String host, String port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name)));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
