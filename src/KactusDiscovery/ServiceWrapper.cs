/*
 * Creates a WCF client channel for contract T over net.tcp with transport security and maximum
 * quotas, addressed as host:port followed by T's name without its first letter (IKSoIamenWCF gives
 * KSoIamenWCF).
 */
namespace KactusDiscovery
{
    using System.ServiceModel;
    using System.Xml;

    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            string service = typeof(T).Name.Substring(1);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + host + ":" + port + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
