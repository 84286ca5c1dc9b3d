/*
 * Routes received messages to handlers keyed by exact runtime type, and forwards outgoing messages
 * to a publisher until a message event clears it.
 */
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Communication.Message.SimpleText
{
    public class SimpleTextMessageDispatcher : IMessageDispatcher, IMessagePublisher, IMessageEventHandler
    {
        public IMessagePublisher MessagePublisher { private get; set; }

        private Dictionary<Type, IMessageHandler> _messageHandlersMap = new Dictionary<Type, IMessageHandler>();

        public Dictionary<Type, IMessageHandler> MessageHandlersMap
        {
            get
            {
                return _messageHandlersMap;
            }
        }

        /// <summary>
        /// Nulls are ignored, and registering a type again replaces its handler.
        /// </summary>
        public void Register(Type type, IMessageHandler messageHandler)
        {
            if (type != null && messageHandler != null)
            {
                _messageHandlersMap[type] = messageHandler;
            }
        }

        public void Dispatch(IMessage message)
        {
            if (message == null)
            {
                return;
            }
            // The lookup uses the exact type, so a subclass of a registered type is not matched
            // and unregistered messages are dropped silently.
            if (_messageHandlersMap.ContainsKey(message.GetType()))
            {
                _messageHandlersMap[message.GetType()].MessageArrived(message);
            }
        }

        public void Send(IMessage message)
        {
            if(message == null)
            {
                return;
            }
            if (MessagePublisher != null)
            {
                MessagePublisher.Send(message);
            }
        }

        /// <summary>
        /// Each map entry is notified, so a handler registered under two types hears the event
        /// twice. The publisher is then dropped, which makes later Send calls do nothing.
        /// </summary>
        public void MessageEventOccurred(MessageEvent messageEvent)
        {
            foreach(var handleEntrypair in _messageHandlersMap)
            {
                handleEntrypair.Value.MessageEventOccurred(messageEvent);
            }
            MessagePublisher = null;
        }
    }
}
