using System.ServiceModel;
using System.Xml;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        #region "Canal"
        public T Channel { get; private set; }
        #endregion

        public ServiceWrapper(string servidor, string servicio)
        {
            // Sin las cuotas de lectura por omisión (arreglos de 16 KB, mensajes de 64 KB): los paquetes de datos son de cualquier tamaño.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            ChannelFactory<T> fabrica = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            Channel = fabrica.CreateChannel();
        }
    }
}
