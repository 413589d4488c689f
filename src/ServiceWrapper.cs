using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel to the application server at host and port. The address ends in the
    /// contract's name, e.g. net.tcp://localhost:8731/IKGnCcostWCF.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String host, String port)
        {
            // SecurityMode.None still gives the transport session that SessionMode.Required needs.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Mono's WCF ignores [ServiceKnownType] and its formatter drops the operation's KnownTypes, so
    /// an object[] inside an object would not serialize. This behavior hands them to the serializer;
    /// the client and the server's host both apply it to the contract.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, String name, String ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                foreach (ServiceKnownTypeAttribute known in operation.SyncMethod.GetCustomAttributes(typeof(ServiceKnownTypeAttribute), false))
                {
                    operation.KnownTypes.Add(known.Type);
                }
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
