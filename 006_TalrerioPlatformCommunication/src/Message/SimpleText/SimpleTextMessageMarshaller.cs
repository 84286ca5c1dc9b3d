/*
 * Delegates marshalling to the marshaller registered for the message's exact runtime type. An
 * unregistered type makes the dictionary lookup throw KeyNotFoundException, and a later
 * registration for the same type replaces the earlier one.
 */
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Communication.Message.SimpleText
{
    public class SimpleTextMessageMarshaller: IMessageMarshaller
    {
        private Dictionary<Type, IMessageMarshaller> _marshallers = new Dictionary<Type,IMessageMarshaller>();

        public void Register(Type messageType, IMessageMarshaller marshaller)
        {
            _marshallers[messageType] = marshaller;
        }

        public byte[] Marshall(IMessage message)
        {
            return _marshallers[message.GetType()].Marshall(message);
        }
    }
}
