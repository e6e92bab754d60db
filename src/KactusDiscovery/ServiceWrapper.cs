/*
 * Builds a WCF client channel for contract T over NetTcpBinding. Before the channel is created,
 * each operation's serializer behavior is replaced so its serializers also know the types listed
 * on that operation. The server calls the same UseKnownTypes on its endpoint contract, so both
 * ends use the same type list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(), "net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            UseKnownTypes(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        // Each operation's serializer gets the operation's own KnownTypes, which Mono's formatter leaves out.
        public static void UseKnownTypes(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }

        private class KnownTypesBehavior : DataContractSerializerOperationBehavior
        {
            private readonly OperationDescription operation;

            public KnownTypesBehavior(OperationDescription operation) : base(operation)
            {
                this.operation = operation;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                // Union drops duplicates, so a type in both lists is passed once; both overloads
                // do this, so either serializer path gets the operation's types.
                return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
            }

            public override XmlObjectSerializer CreateSerializer(Type type, System.Xml.XmlDictionaryString name, System.Xml.XmlDictionaryString ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
            }
        }
    }
}
