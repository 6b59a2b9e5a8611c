using System.ServiceModel;

namespace KNmPlinpBD.KactusDiscovery
{
   /// <summary>
   /// Builds the session channel to the application server at net.tcp://{host}:{port}/{contract
   /// name}. Channel is the proxy that CreateChannel returns, so it can be cast to IClientChannel.
   /// </summary>
   public class ServiceWrapper<T>
   {
       public T Channel { get; private set; }

       public ServiceWrapper(string host, string port)
       {
           var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                               new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
           Channel = factory.CreateChannel();
       }
   }
}
