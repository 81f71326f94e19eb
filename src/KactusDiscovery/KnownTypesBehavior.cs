/*
 * Replaces the data-contract serializer behavior on each operation of an endpoint's contract with
 * this subclass, whose two CreateSerializer overloads pass the base class the given known types
 * plus object[]. ServiceWrapper and AppService.Start call Apply before the channel is created or
 * the host is opened.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;

namespace KactusDiscovery
{
    /// <summary>
    /// Da object[] como tipo conocido al serializador de cada operacion (Mono ignora ServiceKnownType).
    /// El cliente y el servidor lo aplican a su endpoint.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                // Removing the default first leaves this subclass as the operation's only
                // data-contract serializer behavior.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The list is copied, so the caller's knownTypes collection is not changed.
            return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
        }
    }
}
