using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server: valueA is its host and valueB its port.
    /// The contract requires a session, which net.tcp carries.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> factory;

        public ServiceWrapper(String valueA, String valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name)));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
