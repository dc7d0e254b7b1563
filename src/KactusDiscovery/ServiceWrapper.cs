/*
 * Builds WCF client channels to the KNmTaralWCF service over net.tcp with transport security. The
 * constructor makes one ChannelFactory for contract T and applies TiposConocidos to its endpoint
 * before any channel exists, since WCF reads operation behaviors when the factory opens on the
 * first CreateChannel.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> g_factory;

        public ServiceWrapper(string pStHost, string pStPuerto)
        {
            g_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + pStHost + ":" + pStPuerto + "/KNmTaralWCF");
            TiposConocidos.Aplicar(g_factory.Endpoint);
        }

        public T Channel
        {
            // Each read makes a new channel from the one shared factory.
            get { return g_factory.CreateChannel(); }
        }
    }

    // Mono's formatter hands an operation's known types to the serializer only for async operations:
    // this behavior hands them for the sync ones too, so object[] travels in object-typed slots.
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        private OperationDescription g_operacion;

        public TiposConocidos(OperationDescription pOperacion) : base(pOperacion)
        {
            g_operacion = pOperacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes argument is ignored, and the operation's own KnownTypes list goes to
            // the serializer instead.
            return base.CreateSerializer(type, name, ns, g_operacion.KnownTypes);
        }

        public static void Aplicar(ServiceEndpoint pEndpoint)
        {
            foreach (OperationDescription operacion in pEndpoint.Contract.Operations)
            {
                // Removing the stock behavior first leaves TiposConocidos as the operation's only
                // serializer behavior.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
        }
    }
}
